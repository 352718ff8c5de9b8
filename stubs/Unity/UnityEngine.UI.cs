// Stand-in for Unity's UI packages (UnityEngine.Events, UnityEngine.UI, UnityEngine.EventSystems, TMPro):
// events, selectables, texts and the event system, with only the members SchoolApp calls.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        protected static void Run(Action call)
        {
            try { call(); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) { if (call != null) calls.Add(call); }
        public void RemoveAllListeners() => calls.Clear();
        public void Invoke() { foreach (UnityAction call in calls.ToList()) Run(() => call()); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { if (call != null) calls.Add(call); }
        public void RemoveAllListeners() => calls.Clear();
        public void Invoke(T0 arg) { foreach (UnityAction<T0> call in calls.ToList()) Run(() => call(arg)); }
    }
}

namespace UnityEngine.UI
{
    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor, selectedColor, disabledColor;
        public float colorMultiplier, fadeDuration;
    }

    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Selectable : MonoBehaviour
    {
        public ColorBlock colors;
        public bool interactable = true;
        /// <summary>
        /// Adds an Image when the object has none. In Unity, image is the selectable's target
        /// graphic cast to Image and can be null.
        /// </summary>
        public Image image => GetComponent<Image>() ?? gameObject.AddComponent<Image>();
    }

    public class Button : Selectable
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class Toggle : Selectable
    {
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
        public ToggleGroup group;
        bool on;

        public bool isOn
        {
            get => on;
            set
            {
                if (group != null && !value && !group.allowSwitchOff && group.ActiveToggles().All(t => t == this)) value = true;
                if (on == value) return;
                on = value;
                if (on && group != null)
                    foreach (Toggle other in group.ActiveToggles().Where(t => t != this).ToList()) other.isOn = false;
                onValueChanged.Invoke(on);
            }
        }
    }

    public class ToggleGroup : MonoBehaviour
    {
        public bool allowSwitchOff;
        public IEnumerable<Toggle> ActiveToggles() => Resources.FindObjectsOfTypeAll<Toggle>().Where(t => t.group == this && t.isOn);
        public Toggle GetFirstActiveToggle() => ActiveToggles().FirstOrDefault();
    }

    public class Slider : Selectable
    {
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();
        float current;

        public float value
        {
            get => current;
            set
            {
                // Nothing is clamped here. Unity's Slider clamps the value to minValue..maxValue
                // (0 to 1 by default) and rounds it when wholeNumbers is set.
                if (current == value) return;
                current = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Scrollbar : Selectable { }

    public class ScrollRect : MonoBehaviour
    {
        public RectTransform content;
    }

    public class VerticalLayoutGroup : MonoBehaviour { }

    public class AspectRatioFitter : MonoBehaviour
    {
        public float aspectRatio = 1f;
    }

    public class CanvasScaler : MonoBehaviour
    {
        /// <summary>
        /// Defaults to 1920×1080 here; Unity's CanvasScaler defaults to 800×600.
        /// </summary>
        public Vector2 referenceResolution = new Vector2(1920f, 1080f);
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position;
        public Vector2 scrollDelta;
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }

    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current;
        public GameObject currentSelectedGameObject;
        /// <summary>Host: the objects under the pointer, topmost first.</summary>
        public List<GameObject> pointerHits = new List<GameObject>();

        /// <summary>
        /// Returns the host's pointerHits in order instead of running the scene's raycasters, and
        /// fills only gameObject in each result.
        /// </summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            raycastResults.AddRange(pointerHits.Where(g => g != null).Select(g => new RaycastResult { gameObject = g }));
        }
    }
}

namespace TMPro
{
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    public class TMP_Text : Graphic
    {
        public virtual string text { get; set; } = "";
        public float fontSize = 36f;
        public void SetText(string sourceText) => text = sourceText;
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_InputField : Selectable
    {
        public UnityEvent<string> onValueChanged = new UnityEvent<string>();
        public bool readOnly;
        string current = "";
        int caret;

        public string text
        {
            get => current;
            set
            {
                value = value ?? "";
                if (current == value) return;
                current = value;
                caret = Math.Min(caret, current.Length);
                onValueChanged.Invoke(current);
            }
        }

        public void SetTextWithoutNotify(string value)
        {
            current = value ?? "";
            caret = Math.Min(caret, current.Length);
        }

        public int caretPosition
        {
            get => caret;
            set => caret = Math.Max(0, Math.Min(value, current.Length));
        }

        public bool isFocused => EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject;

        public void ActivateInputField()
        {
            if (EventSystem.current != null) EventSystem.current.currentSelectedGameObject = gameObject;
        }

        /// <summary>
        /// Empty here; in TextMeshPro it regenerates the displayed text immediately.
        /// </summary>
        public void ForceLabelUpdate() { }

        /// <summary>Host: a character typed at the caret, as the keyboard does.</summary>
        public void Type(char c)
        {
            current = current.Insert(caret, c.ToString());
            caret++;
            onValueChanged.Invoke(current);
        }
    }

    public class TMP_Dropdown : Selectable
    {
        public class OptionData
        {
            public string text;
        }

        public UnityEvent<int> onValueChanged = new UnityEvent<int>();
        public List<OptionData> options = new List<OptionData>();
        int current;

        public int value
        {
            get => current;
            set
            {
                value = Math.Max(0, Math.Min(value, options.Count - 1));
                if (current == value) return;
                current = value;
                onValueChanged.Invoke(value);
            }
        }

        public void ClearOptions()
        {
            options.Clear();
            current = 0;
        }

        public void AddOptions(List<OptionData> newOptions) => options.AddRange(newOptions);
    }
}
