// The start's scene (what the Unity scene and the player do for SchoolApp): builds the Canvas with the scripts,
// an object for each serialized reference, the prefabs and toggle arrays by hand, the scene's listeners, and
// carries out the typed commands. Tests build their scene with the same code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace SchoolApp
{
    /// <summary>
    /// Holds one built scene. The constructor creates every object and reference up front. Find,
    /// Execute and Screen then work on that fixed graph, looking objects up either by serialized
    /// field name through named or by hierarchy path through Engine.Objects.
    /// </summary>
    public class Scene
    {
        /// <summary>
        /// Every type here is added to the canvas once, and the same list drives the reflection
        /// pass in the constructor, so a script missing from it gets neither a component nor its
        /// references.
        /// </summary>
        static readonly Type[] scripts = { typeof(MainManager), typeof(AccountManager), typeof(AppearanceManager), typeof(LanguageManager),
            typeof(SettingsManager), typeof(CalculationManager), typeof(VertretungsplanManager), typeof(CreditsManager),
            typeof(ExceptionHandler), typeof(UiAnimationManager), typeof(PDFManager), typeof(OberstufenManager) };

        /// <summary>
        /// Parent of every object made through Get and holder of all scripts and the EventSystem,
        /// so a reference whose type is one of those scripts resolves to this object's component.
        /// </summary>
        public readonly GameObject canvas;
        /// <summary>
        /// Keys compare case-insensitively, so two fields whose names differ only in case would
        /// receive the same object.
        /// </summary>
        readonly Dictionary<string, GameObject> named = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);

        public Scene()
        {
            Engine.Reset();
            canvas = new GameObject("Canvas");
            canvas.AddComponent<Canvas>();
            canvas.AddComponent<CanvasScaler>();
            // EventSystem.current is set here once, so the select, scroll and point commands all
            // act on this one instance.
            EventSystem.current = canvas.AddComponent<EventSystem>();
            // Both names lead to the canvas, so a serialized GameObject field called canvas or
            // eventSystem resolves there instead of getting a fresh object.
            named["canvas"] = named["eventSystem"] = canvas;
            // Components are added before any field is filled, because the reflection pass below
            // relies on canvas.GetComponent finding each of them.
            foreach (Type script in scripts) canvas.AddComponent(script);

            // Prefab registers each template in named under its own name, so a script field with
            // that name receives the template rather than a new scene object.
            GameObject popUp = PopUpPrefab("popUpScreen");
            named["informationPopUp"] = PopUpPrefab("informationPopUp");
            named["descriptionScreen"] = Prefab("descriptionScreen", typeof(GameobjectDescriptionDestroyHandler));
            Child(named["descriptionScreen"], "txt_description", typeof(TextMeshProUGUI));
            GameObject row = Prefab("field_Änderungen");
            // Columns are added in this order, so child index 0 is klasse and child 5 is info.
            foreach (string column in new[] { "klasse", "stunde", "fach", "lehrer", "raum", "info" }) Child(row, column, typeof(TextMeshProUGUI));
            named["scrollviewLayoutGroupPrefab_vertretungsplan"] = Prefab("scrollviewLayoutGroupPrefab_vertretungsplan", typeof(VerticalLayoutGroup));
            Child(Prefab("calculationInputPrefab", typeof(TMP_InputField)), "label", typeof(TextMeshProUGUI));
            GameObject hypotenuse = Prefab("toggleGroupPrefab_Dreieck_Hypothenuse", typeof(ToggleGroup));
            // All three toggles share the prefab's ToggleGroup.
            foreach (string side in new[] { "a", "b", "c" })
                Child(hypotenuse, "Toggle_Hypotenuse_" + side, typeof(Toggle)).GetComponent<Toggle>().group = hypotenuse.GetComponent<ToggleGroup>();
            // Child 2 is Toggle_Hypotenuse_c, since the sides were added as a, b, c, so c starts
            // selected.
            hypotenuse.transform.GetChild(2).GetComponent<Toggle>().isOn = true;

            SettingsManager settings = canvas.GetComponent<SettingsManager>();
            // The counts match the enums in AccountManager: two Languages, four AppearanceModes
            // and three PermissionStates. Wire passes each toggle's array index to the matching
            // setter.
            settings.toggles_language = ToggleArray("toggles_language", 2);
            settings.toggles_appearance = ToggleArray("toggles_appearance", 4);
            settings.toggles_permission = ToggleArray("toggles_permission", 3);
            CreditsManager credits = canvas.GetComponent<CreditsManager>();
            // Set before the reflection pass, which fills only null fields, so this array and its
            // text are kept.
            credits.txt_Credits_Replacements = new[] { Get("txt_Credits_Version").AddComponent<TextMeshProUGUI>() };
            credits.txt_Credits_Replacements[0].text = "SchoolApp {version}";

            // Fills each public or [SerializeField] field that is still null, on every script,
            // with an object keyed by the field's name. Value-type fields are never null and are
            // skipped. Fields of types Reference does not handle, such as strings or arrays, stay
            // null.
            foreach (Component script in scripts.Select(canvas.GetComponent))
                foreach (FieldInfo field in script.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if ((field.IsPublic || field.IsDefined(typeof(SerializeField))) && field.GetValue(script) == null)
                        field.SetValue(script, Reference(field.Name, field.FieldType));

            // Only possible after the pass above, which created this text component.
            canvas.GetComponent<VertretungsplanManager>().txt_vertretungsplan_keineänderungen.text = "Keine Änderungen";
            Get("bt_schoolcalendar").tag = "AvailableSoon";
            Get("test_img").AddComponent<global::UI>();
            // Runs last because every toggle, slider, field and dropdown it subscribes to was
            // created by the reflection pass.
            Wire(canvas.GetComponent<MainManager>(), settings, canvas.GetComponent<CalculationManager>());
        }

        /// <summary>
        /// For a Component type it looks for a component of that type on the canvas first, then one
        /// on the object named after the field, then adds a new one there. Example: a
        /// TMP_InputField field named IF_Klasse finds none on the canvas, so Get creates an
        /// IF_Klasse object under the canvas and the input field is added to it.
        /// </summary>
        object Reference(string name, Type type)
        {
            // Each Sprite field gets its own new sprite carrying the field's name.
            if (type == typeof(Sprite)) return new Sprite { name = name };
            if (type == typeof(GameObject)) return Get(name);
            if (!typeof(Component).IsAssignableFrom(type)) return null;
            if (type == typeof(Transform)) return Get(name).transform;
            return canvas.GetComponent(type) ?? Get(name).GetComponent(type) ?? Get(name).AddComponent(type);
        }

        /// <summary>
        /// Creates the object on first request and reuses it afterwards, so two scripts with a
        /// field of the same name share one object.
        /// </summary>
        GameObject Get(string name)
        {
            if (!named.TryGetValue(name, out GameObject go))
            {
                named[name] = go = new GameObject(name);
                go.transform.SetParent(canvas.transform);
            }
            return go;
        }

        /// <summary>
        /// Always makes a new object and overwrites any named entry with it. The object is not
        /// parented to the canvas, and Engine.Prefab marks it so that Find skips it.
        /// </summary>
        GameObject Prefab(string name, params Type[] components)
        {
            GameObject go = named[name] = new GameObject(name);
            foreach (Type type in components) go.AddComponent(type);
            Engine.Prefab(go);
            return go;
        }

        /// <summary>
        /// Children of a prefab are marked as prefabs too, so Find never returns a part of a
        /// template.
        /// </summary>
        static GameObject Child(GameObject parent, string name, params Type[] components)
        {
            var go = new GameObject(name);
            foreach (Type type in components) go.AddComponent(type);
            go.transform.SetParent(parent.transform);
            if (Engine.IsPrefab(parent)) Engine.Prefab(go);
            return go;
        }

        /// <summary>
        /// Each button's label is a child of that button rather than of the pop-up, so paths to the
        /// labels run through the button.
        /// </summary>
        GameObject PopUpPrefab(string name)
        {
            GameObject go = Prefab(name, typeof(PopUp), typeof(Animator));
            PopUp popUp = go.GetComponent<PopUp>();
            popUp.frame = go.AddComponent<Image>();
            popUp.trigger = Child(go, "trigger", typeof(Button)).GetComponent<Button>();
            popUp.txt_infoTitle = Child(go, "txt_infoTitle", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            popUp.txt_infoMessage = Child(go, "txt_infoMessage", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            popUp.txt_exceptionMessage = Child(go, "txt_exceptionMessage", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            popUp.bt_actionLeft = Child(go, "bt_actionLeft", typeof(Button)).GetComponent<Button>();
            popUp.txt_buttonLeft = Child(popUp.bt_actionLeft.gameObject, "txt_buttonLeft", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            popUp.bt_actionRight = Child(go, "bt_actionRight", typeof(Button)).GetComponent<Button>();
            popUp.txt_buttonRight = Child(popUp.bt_actionRight.gameObject, "txt_buttonRight", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            return go;
        }

        /// <summary>
        /// Children are named NAME_0, NAME_1 and so on, and each array index equals the child
        /// index, so the paths toggles_language/1 and toggles_language_1 reach the same toggle.
        /// </summary>
        Toggle[] ToggleArray(string name, int count)
        {
            ToggleGroup group = Get(name).AddComponent<ToggleGroup>();
            return Enumerable.Range(0, count).Select(i =>
            {
                Toggle toggle = Child(group.gameObject, name + "_" + i, typeof(Toggle)).GetComponent<Toggle>();
                toggle.group = group;
                return toggle;
            }).ToArray();
        }

        /// <summary>
        /// Subscribes the handlers in code; without these listeners, changing a toggle, slider,
        /// input or dropdown would change only its own value.
        /// </summary>
        static void Wire(MainManager main, SettingsManager settings, CalculationManager calculation)
        {
            main.toggle_autostart.onValueChanged.AddListener(settings.SaveAutostart);
            main.toggle_showyesterday.onValueChanged.AddListener(settings.SaveShowYesterday);
            main.toggle_showtoday.onValueChanged.AddListener(settings.SaveShowToday);
            main.toggle_compactMode.onValueChanged.AddListener(settings.SaveCompactMode);
            main.toggle_fullVersion.onValueChanged.AddListener(settings.SaveFullVersion);
            main.toggle_fullScreen.onValueChanged.AddListener(settings.SaveFullScreen);
            main.toggle_autoCompletion.onValueChanged.AddListener(settings.SaveCalculator_AutoCompletion);
            main.toggle_insertVariables.onValueChanged.AddListener(settings.SaveCalculator_InsertVariables);
            settings.toggle_advancedInformation.onValueChanged.AddListener(settings.SetAdvancedInformation);
            main.slider_maxDays.onValueChanged.AddListener(settings.SaveMaxDays);
            main.slider_maxEvents.onValueChanged.AddListener(settings.SaveMaxEvents);
            main.slider_refreshTime.onValueChanged.AddListener(settings.SaveRefreshTime);
            main.slider_decimals.onValueChanged.AddListener(settings.SaveCalculator_Decimals);
            main.slider_zoom.onValueChanged.AddListener(settings.Screen_SetZoom);
            settings.IF_Username.onValueChanged.AddListener(settings.SetUsername);
            settings.IF_Klasse.onValueChanged.AddListener(settings.SetKlasse);
            // index is copied on each pass because the lambda captures the variable itself.
            // Capturing i would hand every toggle the final value, which is the array's length.
            for (int i = 0; i < settings.toggles_language.Length; i++) { int index = i; settings.toggles_language[i].onValueChanged.AddListener(_ => settings.SetLanguage(index)); }
            for (int i = 0; i < settings.toggles_appearance.Length; i++) { int index = i; settings.toggles_appearance[i].onValueChanged.AddListener(_ => settings.SetAppearanceMode(index)); }
            for (int i = 0; i < settings.toggles_permission.Length; i++) { int index = i; settings.toggles_permission[i].onValueChanged.AddListener(_ => settings.SetPermissionsState(index)); }

            calculation.IF_CalculatorInput.onValueChanged.AddListener(calculation.CalculatorInput_OnValueChanged);
            // true marks the left unit field and false the right one.
            calculation.IF_Einheiten_links.onValueChanged.AddListener(_ => calculation.IF_OnValueChanged(true));
            calculation.IF_Einheiten_rechts.onValueChanged.AddListener(_ => calculation.IF_OnValueChanged(false));
            calculation.drop_Einheiten_Kategorien.onValueChanged.AddListener(calculation.switchUnitTypeCategory);
            // The chosen unit number is stored first, so SwitchUnit works with the new selection.
            calculation.drop_Einheit_links.onValueChanged.AddListener(value => { calculation.setFrom_Number(value); calculation.SwitchUnit(); });
            calculation.drop_Einheit_rechts.onValueChanged.AddListener(value => { calculation.setTo_Number(value); calculation.SwitchUnit(); });
            calculation.slider_digits.onValueChanged.AddListener(calculation.SliderDigits_OnValueChanged);
            // A change in any of the four point coordinates recomputes the linear function; the
            // quadratic one below uses six fields.
            foreach (TMP_InputField field in new[] { calculation.IF_x1LinF, calculation.IF_y1LinF, calculation.IF_x2LinF, calculation.IF_y2LinF })
                field.onValueChanged.AddListener(_ => calculation.CalculateKoordinateLineareFunktion());
            foreach (TMP_InputField field in new[] { calculation.IF_x1QuadrF, calculation.IF_y1QuadrF, calculation.IF_x2QuadrF, calculation.IF_y2QuadrF, calculation.IF_x3QuadrF, calculation.IF_y3QuadrF })
                field.onValueChanged.AddListener(_ => calculation.CalculateKoordinateQuadratischeFunktion());
        }

        /// <summary>The newest scene object at PATH (names joined by '/'; a number is the child at that index).</summary>
        public GameObject Find(string path)
        {
            // Path segments are matched from the last one upward through the parents, so a path
            // needs only the object and as many ancestors as wanted. Names compare
            // case-sensitively, unlike the named dictionary.
            string[] names = path.Split('/');
            return Engine.Objects.Where(g => !Engine.IsPrefab(g)).LastOrDefault(g =>
            {
                Transform t = g.transform;
                for (int i = names.Length - 1; i >= 0; i--, t = t.parent)
                    if (t == null || t.gameObject.name != names[i] && !(int.TryParse(names[i], out int n) && t.parent != null && n < t.parent.childCount && t.parent.GetChild(n) == t)) return false;
                return true;
            }) ?? throw new ArgumentException("no object " + path);
        }

        public T Find<T>(string path) => Find(path).GetComponent<T>();

        public T Script<T>() => canvas.GetComponent<T>();

        /// <summary>Carries out one typed command; what it shows goes to standard output.</summary>
        public void Execute(string line)
        {
            // Splits into at most three parts: the command, the target, and the rest, which keeps
            // its spaces. Example: type IF_Klasse 10 a gives target IF_Klasse and text 10 a.
            string[] parts = line.Trim().Split(new[] { ' ' }, 3);
            string arg = parts.Length > 2 ? parts[2] : "";
            switch (parts[0])
            {
                // Blank lines do nothing.
                case "": break;
                case "click": Click(Find(parts[1])); break;
                case "type":
                    TMP_InputField typed = Find<TMP_InputField>(parts[1]);
                    // Focusing once and moving the caret to the end makes the typed characters
                    // append to existing text; a field that is already focused keeps its caret.
                    if (!typed.isFocused) { typed.ActivateInputField(); typed.caretPosition = typed.text.Length; }
                    foreach (char c in arg) typed.Type(c);
                    break;
                case "set": Set(Find(parts[1]), arg); break;
                case "select": EventSystem.current.currentSelectedGameObject = Find(parts[1]); break;
                // The argument is null when the line has no third part, which selects a method
                // with no parameters.
                case "call": Call(parts[1], line.Trim().Split(new[] { ' ' }, 3).Skip(2).FirstOrDefault()); break;
                case "point": Point(Find(parts[1])); break;
                // Every word after the command is a KeyCode name, matched case-insensitively, and
                // all of them are pressed together. The extra frame lets per-frame code see them.
                // An unknown name throws, and Main prints the message.
                case "key": Input.Press(parts.Skip(1).SelectMany(p => p.Split(' ')).Select(k => (KeyCode)Enum.Parse(typeof(KeyCode), k, true))); Engine.Frame(); break;
                case "scroll":
                    GameObject scrolled = Find(parts[1]);
                    // Only the nearest IScrollHandler on the object or its ancestors gets the
                    // event; the argument is the vertical scroll delta in invariant-culture
                    // notation.
                    Handlers<IScrollHandler>(scrolled).FirstOrDefault()?.OnScroll(new PointerEventData(EventSystem.current) { scrollDelta = new Vector2(0, float.Parse(arg, CultureInfo.InvariantCulture)) });
                    break;
                case "screen": Console.Write(Screen(parts.Length > 1 ? Find(parts[1]) : canvas)); break;
                case "wait": Engine.Run(double.Parse(parts[1], CultureInfo.InvariantCulture)); break;
                case "quit": Application.Quit(); break;
                default: Console.WriteLine("unknown command: " + parts[0]); break;
            }
        }

        /// <summary>
        /// Yields matches on the object first, then on each parent up to the root, nearest first.
        /// </summary>
        static IEnumerable<T> Handlers<T>(GameObject go)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
                foreach (T handler in t.gameObject.GetComponents<T>()) yield return handler;
        }

        /// <summary>
        /// Mimics a tap: pointer-down handlers, then click handlers, then the Button, then the
        /// Toggle. A hidden object only prints a message, and a disabled or non-interactable Button
        /// or Toggle is left alone.
        /// </summary>
        static void Click(GameObject go)
        {
            if (!go.activeInHierarchy) { Console.WriteLine(go.name + " is not shown"); return; }
            var data = new PointerEventData(EventSystem.current) { position = Input.mousePosition };
            foreach (IPointerDownHandler handler in go.GetComponents<IPointerDownHandler>()) handler.OnPointerDown(data);
            foreach (IPointerClickHandler handler in go.GetComponents<IPointerClickHandler>()) handler.OnPointerClick(data);
            Button button = go.GetComponent<Button>();
            if (button != null && button.enabled && button.interactable) button.onClick.Invoke();
            Toggle toggle = go.GetComponent<Toggle>();
            if (toggle != null && toggle.enabled && toggle.interactable) toggle.isOn = !toggle.isOn;
        }

        /// <summary>
        /// Uses the first of Toggle, Slider, TMP_Dropdown and TMP_InputField found on the object,
        /// in that order, and does nothing for objects with none of them. Toggles need true or
        /// false, and slider values use the invariant culture, so 0.5 rather than 0,5.
        /// </summary>
        static void Set(GameObject go, string value)
        {
            if (go.TryGetComponent(out Toggle toggle)) toggle.isOn = bool.Parse(value);
            else if (go.TryGetComponent(out Slider slider)) slider.value = float.Parse(value, CultureInfo.InvariantCulture);
            else if (go.TryGetComponent(out TMP_Dropdown dropdown)) dropdown.value = int.Parse(value);
            else if (go.TryGetComponent(out TMP_InputField field)) field.text = value;
        }

        /// <summary>
        /// The script is the last component in Engine.Objects whose simple type name matches. The
        /// method is the first public one with that name that takes one parameter when an argument
        /// was given, or none otherwise. The argument text is converted to that parameter's type.
        /// </summary>
        void Call(string target, string arg)
        {
            string[] names = target.Split('.');
            Component script = Engine.Objects.SelectMany(g => g.GetComponents<Component>()).LastOrDefault(c => c.GetType().Name == names[0])
                ?? throw new ArgumentException("no script " + names[0]);
            MethodInfo method = script.GetType().GetMethods().First(m => m.Name == names[1] && m.GetParameters().Length == (arg == null ? 0 : 1));
            object[] args = arg == null ? new object[0] : new[] { Convert.ChangeType(arg, method.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) };
            // Exceptions from inside the called method are logged through Debug.LogException,
            // while lookup failures propagate to Main, which prints them.
            try { method.Invoke(method.IsStatic ? null : script, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        /// <summary>
        /// Sets the hit list to the object and all its ancestors, then sends pointer-enter only to
        /// objects that were not hit before, so pointing at a sibling enters just the objects that
        /// differ.
        /// </summary>
        static void Point(GameObject go)
        {
            List<GameObject> before = EventSystem.current.pointerHits;
            EventSystem.current.pointerHits = Handlers<Transform>(go).Select(t => t.gameObject).ToList();
            // Every point puts the mouse at a quarter of the screen size, so handlers that read
            // the position see the same spot for any target.
            Input.mousePosition = new Vector3(UnityEngine.Screen.width / 4f, UnityEngine.Screen.height / 4f, 0);
            var data = new PointerEventData(EventSystem.current) { position = Input.mousePosition };
            foreach (GameObject entered in EventSystem.current.pointerHits.Where(g => !before.Contains(g)).ToList())
                foreach (IPointerEnterHandler handler in entered.GetComponents<IPointerEnterHandler>()) handler.OnPointerEnter(data);
        }

        /// <summary>The active objects under ROOT with their texts, field values and toggle states.</summary>
        public string Screen(GameObject root)
        {
            var text = new StringBuilder();
            Describe(root, 0, text);
            return text.ToString();
        }

        /// <summary>
        /// Skips an inactive object together with its whole subtree. Each shown object gives one
        /// line, indented two spaces per level, with newlines inside texts escaped so the line
        /// stays whole. Example: a toggle at depth 1 that is off prints as two spaces, its name and
        /// (off).
        /// </summary>
        static void Describe(GameObject go, int depth, StringBuilder text)
        {
            if (!go.activeInHierarchy) return;
            var line = new StringBuilder(new string(' ', depth * 2) + go.name);
            foreach (Component c in go.GetComponents<Component>())
            {
                if (c is TMP_Text t && t.enabled && t.text.Length > 0) line.Append(" \"" + t.text.Replace("\n", "\\n") + "\"");
                if (c is TMP_InputField f) line.Append(" [" + f.text + "]" + (f.interactable ? "" : " (locked)"));
                if (c is Toggle o) line.Append(o.isOn ? " (on)" : " (off)");
                if (c is Slider s) line.Append(" = " + s.value);
                // Shows the text of the selected option; an empty option list adds nothing.
                if (c is TMP_Dropdown d && d.options.Count > 0) line.Append(" <" + d.options[d.value].text + ">");
                if (c is Button b && !b.enabled) line.Append(" (disabled)");
            }
            text.AppendLine(line.ToString());
            for (int i = 0; i < go.transform.childCount; i++) Describe(go.transform.GetChild(i).gameObject, depth + 1, text);
        }
    }
}
