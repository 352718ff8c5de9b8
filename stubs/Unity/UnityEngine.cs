// Stand-in for the Unity engine (namespace UnityEngine): objects, components, lifecycle, frame loop and
// the main-thread SynchronizationContext, with only the members SchoolApp calls. The host (example/) builds
// the scene, then calls Engine.StartScene and Engine.Frame / Engine.Run.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        static bool Dead(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b) => Dead(a) ? Dead(b) : !Dead(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Dead(o);
        public override bool Equals(object o) => o is Object u ? this == u : o == null && destroyed;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;

        /// <summary>
        /// Destroys at once: the object reads as null and leaves its parent immediately. Unity
        /// delays the actual destruction until after the current Update loop.
        /// </summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (Dead(obj)) return;
            if (t > 0f) { Engine.DestroyLater(obj, t); return; }
            if (obj is GameObject go) go.DestroyTree();
            else if (obj is Component c) { c.gameObject.components.Remove(c); c.destroyed = true; }
            else obj.destroyed = true;
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            T clone = Instantiate(original, parent, false);
            (clone is GameObject g ? g.transform : ((Component)(Object)clone).transform).position = position;
            return clone;
        }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            GameObject source = original is GameObject g ? g : ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = GameObject.CloneTree(source, map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)).ToList())
                CopyFields(pair.Key, pair.Value, map);
            copy.transform.SetParent(parent, worldPositionStays);
            Engine.Activated(copy);
            return (T)map[original];
        }

        /// <summary>
        /// Copies every instance field, private ones included. Unity's Instantiate copies only
        /// serialized fields and leaves the rest at their defaults. Event fields get a fresh empty
        /// event, so no listener reaches the clone; Unity copies listeners set in the Inspector.
        /// </summary>
        static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(from);
                    if (v is Object o && map.TryGetValue(o, out Object mapped)) v = mapped;
                    else if (v is Events.UnityEventBase) v = Activator.CreateInstance(v.GetType());
                    else if (v is Object[] array && f.FieldType.IsArray)
                    {
                        var copy = Array.CreateInstance(f.FieldType.GetElementType(), array.Length);
                        for (int i = 0; i < array.Length; i++) copy.SetValue(array[i] != null && map.TryGetValue(array[i], out Object m) ? m : array[i], i);
                        v = copy;
                    }
                    f.SetValue(to, v);
                }
            ((Behaviour)to).enabled = ((Behaviour)from).enabled;
        }

        public static T FindObjectOfType<T>() where T : Object => Engine.All<T>(true).FirstOrDefault();
    }

    public class Sprite : Object { }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isPrefab;
        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }
        public GameObject gameObject => this;

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            transform = new RectTransform();
            Attach(transform);
            Engine.objects.Add(this);
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            activeSelf = value;
            if (value) Engine.Activated(this);
        }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            c.name = name;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.type) == null) AddComponent(r.type);
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (c is Behaviour b) Engine.Activated(this);
            return c;
        }

        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            Descendants().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();

        internal IEnumerable<GameObject> Descendants()
        {
            yield return this;
            foreach (Transform child in transform.children.ToList())
                foreach (GameObject g in child.gameObject.Descendants()) yield return g;
        }

        internal static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { tag = source.tag, activeSelf = source.activeSelf };
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localScale = source.transform.localScale;
            copy.transform.position = source.transform.position;
            ((RectTransform)copy.transform).pivot = ((RectTransform)source.transform).pivot;
            foreach (Component c in source.components.Where(c => !(c is Transform)))
            {
                var clone = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(clone);
                map[c] = clone;
            }
            foreach (Transform child in source.transform.children)
                CloneTree(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }

        internal void DestroyTree()
        {
            foreach (GameObject g in Descendants().ToList())
            {
                g.destroyed = true;
                foreach (Component c in g.components) { c.destroyed = true; if (c is Behaviour b && b.awoken) Engine.Call(b, "OnDestroy"); }
                Engine.objects.Remove(g);
            }
            transform.SetParent(null, false);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
        internal bool awoken, started;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine { routine = routine, owner = this };
            if (Engine.Step(c)) Engine.coroutines.Add(c);
            return c;
        }

        public static void print(object message) => Debug.Log(message);
    }

    public class Coroutine
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
    }

    public class WaitUntil
    {
        internal readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }
        public Vector3 localScale = Vector3.one;
        public Vector3 position;
        /// <summary>
        /// The local position is only the offset from the parent's world position. Unity also
        /// applies the parent's rotation and scale.
        /// </summary>
        public Vector3 localPosition { get => parent ? position + parent.position * -1f : position; set => position = parent ? parent.position + value : value; }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        /// <summary>
        /// worldPositionStays is ignored. Because position holds the world position, re-parenting
        /// always keeps it; in Unity, false keeps the local position instead.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
    }

    public class Canvas : Behaviour { }

    public class Animator : Behaviour
    {
        public float speed = 1f;
        public readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public string state;
        public void SetTrigger(string name) { state = name; }
        public void SetBool(string name, bool value) { bools[name] = value; }
        public void Play(string stateName) { state = stateName; }
    }

    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type type;
        public RequireComponent(Type type) { this.type = type; }
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0f);
        public override string ToString() => $"({x}, {y})";
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 one => new Vector3(1f, 1f, 1f);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 Max(Vector3 a, Vector3 b) => new Vector3(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z));
        public static Vector3 Min(Vector3 a, Vector3 b) => new Vector3(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Min(a.z, b.z));
        public override string ToString() => $"({x}, {y}, {z})";
    }

    public struct Quaternion
    {
        public static Quaternion identity => new Quaternion();
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color black => new Color(0f, 0f, 0f);
        public static Color white => new Color(1f, 1f, 1f);
        public static Color red => new Color(1f, 0f, 0f);
        public override string ToString() => $"RGBA({r}, {g}, {b}, {a})";
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public static float Round(float f) => (float)Math.Round(f);
    }

    public enum KeyCode { None, Return, Delete, C, V, LeftControl }

    public static class Input
    {
        internal static HashSet<KeyCode> held = new HashSet<KeyCode>();
        public static Vector3 mousePosition;
        public static bool GetKey(KeyCode key) => held.Contains(key);
        /// <summary>
        /// Same test as GetKey. Unity reports GetKeyDown only on the frame the key went down, not
        /// while it stays held.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) => held.Contains(key);
        public static bool anyKeyDown => held.Count > 0;
        /// <summary>Host: holds these keys for the next frame.</summary>
        public static void Press(IEnumerable<KeyCode> keys) { held = new HashSet<KeyCode>(keys); }
    }

    public static class Screen
    {
        public static int width = 1920, height = 1080;
        public static bool fullScreen;
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum RuntimePlatform { WindowsPlayer, LinuxPlayer }
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event Action quitting;
        public static string dataPath, version, productName;
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static bool isEditor => false;
        public static RuntimePlatform platform => Environment.OSVersion.Platform == PlatformID.Unix ? RuntimePlatform.LinuxPlayer : RuntimePlatform.WindowsPlayer;

        /// <summary>
        /// Only sets the quit flag and raises quitting; the process goes on until the host stops
        /// calling frames. Unity's player exits.
        /// </summary>
        public static void Quit()
        {
            Engine.quitRequested = true;
            quitting?.Invoke();
        }

        /// <summary>
        /// Only prints the URL; Unity opens it with the system's default handler.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);

        internal static void Log(string condition, string stackTrace, LogType type)
        {
            Console.WriteLine((type == LogType.Log ? "" : type + ": ") + condition);
            if (Thread.CurrentThread != Engine.mainThread && Engine.context != null) Engine.context.Post(_ => logMessageReceived?.Invoke(condition, stackTrace, type), null);
            else logMessageReceived?.Invoke(condition, stackTrace, type);
        }

        internal static void Reset() { logMessageReceived = null; quitting = null; }
    }

    public static class Debug
    {
        public static void Log(object message) => Application.Log(message?.ToString(), Environment.StackTrace, LogType.Log);
        public static void LogError(object message) => Application.Log(message?.ToString(), Environment.StackTrace, LogType.Error);
        public static void LogException(Exception e) => Application.Log(e.GetType().Name + ": " + e.Message, e.StackTrace, LogType.Exception);
    }

    public static class Resources
    {
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Engine.All<T>(false).ToArray();
    }

    public static class JsonUtility
    {
        class PublicFields : DefaultContractResolver
        {
            /// <summary>
            /// Only public fields are serialized. Unity's JsonUtility also writes private fields
            /// marked [SerializeField].
            /// </summary>
            protected override List<MemberInfo> GetSerializableMembers(Type type) =>
                type.GetFields(BindingFlags.Instance | BindingFlags.Public).Cast<MemberInfo>().ToList();
        }
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new PublicFields() };
        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj, settings);
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json, settings);
    }

    /// <summary>What the Unity player does around the scripts: lifecycle, frames, main thread.</summary>
    public static class Engine
    {
        class MainThreadContext : SynchronizationContext
        {
            internal readonly ConcurrentQueue<(SendOrPostCallback, object)> queue = new ConcurrentQueue<(SendOrPostCallback, object)>();
            public override void Post(SendOrPostCallback d, object state) => queue.Enqueue((d, state));
            public override void Send(SendOrPostCallback d, object state) => d(state);
            public override SynchronizationContext CreateCopy() => this;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object, double)> destroyLater = new List<(Object, double)>();
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static MainThreadContext mainContext;
        internal static SynchronizationContext context => mainContext;
        internal static Thread mainThread;
        internal static bool quitRequested;
        /// <summary>True while the host builds the scene: no Awake until StartScene.</summary>
        public static bool loading = true;
        public static bool QuitRequested => quitRequested;
        public static IEnumerable<GameObject> Objects => objects;

        internal static IEnumerable<T> All<T>(bool sceneOnly) where T : Object =>
            objects.ToList().Where(g => !sceneOnly || (!g.isPrefab && g.activeInHierarchy))
                .SelectMany(g => typeof(T) == typeof(GameObject) ? new Object[] { g } : g.components.ToArray()).OfType<T>();

        /// <summary>Host: takes this object and its children out of the scene (a prefab).</summary>
        public static void Prefab(GameObject root)
        {
            foreach (GameObject g in root.Descendants()) g.isPrefab = true;
        }

        public static bool IsPrefab(GameObject go) => go.isPrefab;

        /// <summary>Host: starts with no objects, a new main thread context and no listeners (a fresh scene).</summary>
        public static void Reset()
        {
            foreach (GameObject g in objects.ToList()) g.DestroyTree();
            objects.Clear();
            coroutines.Clear();
            destroyLater.Clear();
            Application.Reset();
            Input.held.Clear();
            quitRequested = false;
            loading = true;
            mainThread = Thread.CurrentThread;
            mainContext = new MainThreadContext();
            SynchronizationContext.SetSynchronizationContext(mainContext);
        }

        /// <summary>Host: Awake on every active script of the scene, then Start on all.</summary>
        public static void StartScene()
        {
            loading = false;
            foreach (GameObject g in objects.ToList().Where(g => g.transform.parent == null)) Activated(g);
            Frame();
        }

        internal static void Activated(GameObject root)
        {
            if (loading || root.isPrefab || !root.activeInHierarchy) return;
            foreach (Behaviour b in root.GetComponentsInChildren<Behaviour>())
                if (!b.awoken) { b.awoken = true; Call(b, "Awake"); }
        }

        internal static void DestroyLater(Object obj, float seconds) => destroyLater.Add((obj, clock.Elapsed.TotalSeconds + seconds));

        internal static void Call(Behaviour b, string method)
        {
            MethodInfo m = null;
            for (Type t = b.GetType(); m == null && t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
                m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            try { m?.Invoke(b, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        internal static bool Step(Coroutine c)
        {
            if (c.routine.Current is WaitUntil w && !w.predicate()) return true;
            try { return c.routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); return false; }
        }

        /// <summary>Host: one frame: the main thread's continuations, Start, Update, coroutines, timed destroys.</summary>
        public static void Frame()
        {
            for (int n = mainContext.queue.Count; n > 0 && mainContext.queue.TryDequeue(out var item); n--)
            {
                try { item.Item1(item.Item2); }
                catch (Exception e) { Debug.LogException(e); }
            }
            List<Behaviour> active = All<Behaviour>(true).Where(b => b.enabled && b.awoken).ToList();
            foreach (Behaviour b in active.Where(b => !b.started)) { b.started = true; Call(b, "Start"); }
            // Only Start and Update are called on scripts each frame. OnEnable, OnDisable,
            // FixedUpdate and LateUpdate, which Unity calls, never run here.
            foreach (Behaviour b in active.Where(b => !b.destroyed)) Call(b, "Update");
            foreach (Coroutine c in coroutines.ToList())
                if (c.owner.destroyed || !Step(c)) coroutines.Remove(c);
            foreach (var d in destroyLater.Where(d => d.Item2 <= clock.Elapsed.TotalSeconds).ToList())
            {
                destroyLater.Remove(d);
                Object.Destroy(d.Item1);
            }
            Input.held.Clear();
        }

        /// <summary>Host: frames for this many seconds of real time.</summary>
        public static void Run(double seconds)
        {
            var until = clock.Elapsed.TotalSeconds + seconds;
            do { Frame(); Thread.Sleep(5); } while (clock.Elapsed.TotalSeconds < until);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Empty here: none of SceneManager's scene loading or queries exist, unlike in Unity.
    /// </summary>
    public static class SceneManager { }
}

namespace UnityEngine.Networking
{
    /// <summary>
    /// Empty here: no web request can be created or sent, unlike with Unity's UnityWebRequest.
    /// </summary>
    public static class UnityWebRequest { }
}
