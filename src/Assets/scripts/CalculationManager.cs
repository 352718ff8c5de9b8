/*
 * Drives the app's calculation screens: a free-form calculator whose input is auto-completed and
 * evaluated on every change, geometry forms (triangle, circle, cylinder, cone) whose fields are
 * built at runtime and solved by the matching shape class, panels for linear and quadratic
 * functions, and a unit converter between two dropdowns. Field text is read through GetValue into
 * Calculator.Calculate, and results are written back through SetText, which checks the shared
 * static errorInIF flag. currentCalculationType is set when a form or panel is opened, and it
 * decides which solver Calculate and Clear reach. MarkGivenValues remembers which fields the user
 * filled, so repeated calculations recompute only the others. Left Ctrl with C, V or Delete
 * copies, pastes into or clears the input field under the mouse.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using TMPro;
using UnityEngine.EventSystems;

/// <summary>
/// Inspector fields wire up the fixed screens, the calculator, the function panels and the
/// converter. The geometry input fields are private because BuildCalculationInputGroup creates them
/// at runtime.
/// </summary>
public class CalculationManager : MonoBehaviour
{
    /// <summary>
    /// Start leaves only mainScreen active. BuildCalculationInputGroup turns calculationScreen on.
    /// </summary>
    [Header("Screens")]
    public GameObject unitConverterScreen;
    public GameObject calculatorScreen;
    public GameObject mainScreen;
    public GameObject calculationScreen;
    public GameObject linFunktionenScreen;
    public GameObject quadrFunktionScreen;

    [Header("Calculation")]
    public TMP_InputField calculationInputPrefab;
    public Transform calculationInputGroup;
    public TextMeshProUGUI calculationScreenTitle;

    [Header("Dreieck")]
    TMP_InputField /*DREIECK INPUTS*/
    IF_Dreieck_Seite_a, IF_Dreieck_Seite_b, IF_Dreieck_Seite_c,
    IF_Dreieck_Alpha, IF_Dreieck_Beta, IF_Dreieck_Gamma,
    IF_Dreieck_Höhe, IF_Dreieck_Umfang, IF_Dreieck_Flaeche, IF_Dreieck_HypAbs_q, IF_Dreieck_HypAbs_p;
    /// <summary>
    /// Picked out of the cloned toggle group by the last letter of each toggle's object name.
    /// CalculateDreieck reads them to decide which side is the hypotenuse.
    /// </summary>
    Toggle toggleDreieck_Hyp_a, toggleDreieck_Hyp_b, toggleDreieck_Hyp_c;
    /// <summary>
    /// The prefab is cloned into the form. The private group below is the live copy that the
    /// handlers query.
    /// </summary>
    public ToggleGroup toggleGroupPrefab_Dreieck_Hypothenuse;
    ToggleGroup toggleGroup_Dreieck_Hypothenuse;


    [Header("Kreis")]
    TMP_InputField IF_Kreis_Radius, IF_Kreis_Durchmesser, IF_Kreis_Umfang, IF_Kreis_Flaecheninhalt, IF_Kreis_Kreisbogen, IF_Kreis_Kreisausschnitt, IF_Kreis_Zentriwinkel, IF_Kreis_Bogenmaß;

    [Header("Kreiszylinder")]
    TMP_InputField IF_Kreiszylinder_Mantelfläche, IF_Kreiszylinder_Volumen, IF_Kreiszylinder_Höhe, IF_Kreiszylinder_Oberfläche, IF_Kreiszylinder_Grundfläche, IF_Kreiszylinder_Radius;

    [Header("Kreiskegel")]
    TMP_InputField IF_Kreiskegel_Seitenlänge, IF_Kreiskegel_Radius, IF_Kreiskegel_Höhe, IF_Kreiskegel_Oberfläche, IF_Kreiskegel_Volumen, IF_Kreiskegel_Mantelfläche, IF_Kreiskegel_Grundfläche;

    //Umrechner
    [Header("Umrechner")]
    public TMP_Dropdown drop_Einheiten_Kategorien;
    public TMP_Dropdown drop_Einheit_links;
    public TMP_Dropdown drop_Einheit_rechts;
    public TMP_InputField IF_Einheiten_links;
    public TMP_InputField IF_Einheiten_rechts;

    public TextMeshProUGUI txt_digits;
    public Slider slider_digits;
    /// <summary>
    /// Number of decimal places Math.Round uses when the converter writes a result. Within this
    /// class it changes only in SliderDigits_OnValueChanged.
    /// </summary>
    public int digits;
    /// <summary>
    /// Chooses both the converter function in ConvertUnits and the unit list in setOptionsList.
    /// </summary>
    private UnitConverter.UnitCategories current_unit_type_category = UnitConverter.UnitCategories.Strecke;
    private UnitConverter.Weg current_weg_unity = UnitConverter.Weg.Meter;

    /// <summary>
    /// Dropdown indices of the left (from) and right (to) units. ConvertUnits casts them to the
    /// category's unit enum. The pair (0, 1) matches the default dropdown selections set in
    /// setOptionsList.
    /// </summary>
    private int valueFrom = 0;
    private int valueTo = 0;

    /// <summary>
    /// GetValue resets it to false before each evaluation, and nothing in this class sets it to
    /// true. It therefore describes only the most recent GetValue call, and SetText, ConvertUnits
    /// and the calculator display all read it in that sense.
    /// </summary>
    public static bool errorInIF = false;

    /// <summary>
    /// Written into quadratic-function fields whose Result came back without a value.
    /// </summary>
    string errorText = "Error";
    /// <summary>
    /// Unrounded values of the left and right converter fields. InsertResultIntoIF and SwapUnits
    /// round copies of them for display, so changing digits or swapping never loses precision
    /// already held here.
    /// </summary>
    double UnitConverterResult1;
    double UnitConverterResult2;

    //Calculator
    [Header("Calculator")]
    public TMP_InputField IF_CalculatorInput;
    public TextMeshProUGUI txt_CalculatorResult;
    public TextMeshProUGUI txt_CalculatorMode;

    //Lin Funktion
    [Header("Lin Funktionen")]
    public TMP_InputField IF_anstieg;
    public TMP_InputField IF_achsenabschnitt;
    public TMP_InputField IF_nullstelleLinF;
    public TextMeshProUGUI txt_monotonie;
    public TMP_InputField IF_x1LinF;
    public TMP_InputField IF_y1LinF;
    public TMP_InputField IF_x2LinF;
    public TMP_InputField IF_y2LinF;

    //Quadr Funktion
    [Header("Quadratische Funktionen")]
    public TMP_InputField IF_StreckungQuadrAllg;
    public TMP_InputField IF_bQuadr;
    public TMP_InputField IF_cQuadr;
    public TMP_InputField IF_StreckungQuadrScheitelpunkt;
    public TMP_InputField IF_dQuadr;
    public TMP_InputField IF_eQuadr;
    public TMP_InputField IF_Nullstelle1Quadr;
    public TMP_InputField IF_Nullstelle2Quadr;
    public TextMeshProUGUI txt_montonieQuadr;
    public TMP_InputField IF_x1QuadrF;
    public TMP_InputField IF_y1QuadrF;
    public TMP_InputField IF_x2QuadrF;
    public TMP_InputField IF_y2QuadrF;
    public TMP_InputField IF_x3QuadrF;
    public TMP_InputField IF_y3QuadrF;

    [Header("Graph")]
    public ScrollRect test_img;
    public EventSystem eventSystem;

    /// <summary>
    /// Holds the f value from the latest evaluation of the calculator input, whether or not that
    /// evaluation set errorInIF.
    /// </summary>
    float lastValidCalculatorResult = 0;
    /// <summary>
    /// Reused buffer for UI raycast hits. EventSystem.RaycastAll clears it before adding new
    /// results, so hits from earlier frames never linger.
    /// </summary>
    List<RaycastResult> gameobjectsHit = new List<RaycastResult>();
    /// <summary>
    /// Calculator text as it stood after the previous change. CalculatorInput_OnValueChanged
    /// compares against it to find what was just typed or deleted.
    /// </summary>
    string lastInput = string.Empty;
    /// <summary>
    /// Calculation type of the previous MarkGivenValues call. When a different type arrives, the
    /// remembered given fields are discarded.
    /// </summary>
    CalculationTypes lastCalculation = CalculationTypes.None;
    /// <summary>
    /// Static, set by BuildCalculationInputGroup and by the two function-panel setup methods.
    /// Calculate and Clear dispatch on it.
    /// </summary>
    public static CalculationTypes currentCalculationType = CalculationTypes.None;
    /// <summary>
    /// Fields the user had filled when the current form was first calculated. Later calculations of
    /// the same form empty every other field so that it is recomputed from these alone.
    /// </summary>
    List<TMP_InputField> givenValues = new List<TMP_InputField>();

    /// <summary>
    /// BuildCalculationInputGroup receives these as plain ints from the UI, so the declared order
    /// fixes each value (None = 0 … Kreiskegel = 6).
    /// </summary>
    public enum CalculationTypes
    {
        None,
        Dreieck,
        Kreis,
        LinFunktionen,
        QuadrFunktion,
        Kreiszylinder,
        Kreiskegel
    }

    // Start is called before the first frame update
    void Start()
    {
        // Starts on the main screen with every other screen hidden.
        mainScreen.SetActive(true);
        unitConverterScreen.SetActive(false);
        calculatorScreen.SetActive(false);
        calculationScreen.SetActive(false);
        linFunktionenScreen.SetActive(false);
        quadrFunktionScreen.SetActive(false);

        // Fills the converter dropdowns and restores the saved decimal setting before the
        // converter screen is first shown.
        SetupUnitConverterScreen();
    }

    private void Update()
    {
        // Keys are checked with else-if, so at most one action runs per frame, with copy taking
        // precedence over paste and clear.
        if (Input.GetKey(KeyCode.LeftControl))
        {
            if (Input.GetKeyDown(KeyCode.C))
            {
                Raycast(0);
            }
            else if (Input.GetKeyDown(KeyCode.V))
            {
                Raycast(1);
            }
            else if (Input.GetKeyDown(KeyCode.Delete))
            {
                Raycast(2);
            }
        }
    }

    /// <summary>
    /// Runs a UI raycast at the mouse position and applies the action to every TMP input field it
    /// hits. Copy stores the field's text in Calculator.zwischenablage. Paste needs the field to be
    /// selected as well as interactable and not read-only. Clear needs only the last two.
    /// </summary>
    private void Raycast(int action)  //0 = copy | 1 = paste | 2 = clear
    {
        PointerEventData ped = new PointerEventData(eventSystem)
        {
            position = Input.mousePosition
        };

        EventSystem.current.RaycastAll(ped, gameobjectsHit);

        // Nothing under the cursor means nothing to copy, paste or clear.
        if (gameobjectsHit.Count < 1)
        {
            return;
        }

        foreach (var hit in gameobjectsHit)
        {
            if (hit.gameObject.TryGetComponent(out TMP_InputField inputField))
            {
                if(action == 0)
                {
                    // Every hit is visited, so when several input fields overlap at the cursor,
                    // each one overwrites the clipboard in turn and the last one in the hit list
                    // remains.
                    Calculator.zwischenablage = new Result(inputField.text);
                }
                else if(action == 1 && isIFSelected(inputField) && inputField.interactable == true && inputField.readOnly == false)
                {
                    // The selection check limits pasting to the field the user is actually
                    // editing, even when other editable fields lie under the cursor.
                    inputField.text = Calculator.zwischenablage.s;
                }
                else if (action == 2 && inputField.interactable == true && inputField.readOnly == false)
                {
                    inputField.text = string.Empty;
                }
            }          
        }
    }

    /// <summary>
    /// An empty field, or one holding the literal "Error" that SetText writes on failure, gives
    /// Result(null) without evaluation, and errorInIF stays false. Any other text is handed to
    /// Calculator.Calculate as an expression.
    /// </summary>
    private Result GetValue(TMP_InputField IF)
    {
        // Cleared first so an error from a previously read field does not carry over to this one.
        errorInIF = false;

        if (IF.text.Length == 0 || IF.text == "Error")
        {
            return new Result(null);
        }

        return Calculator.Calculate(IF.text);
    }

    /// <summary>
    /// Writes "Error" instead of the value whenever errorInIF is set. Because the flag comes from
    /// the last GetValue call, the value being written is not what decides it.
    /// </summary>
    private void SetText(TMP_InputField IF, Result value)
    {
        if (errorInIF)
        {
            IF.text = "Error";
            return;
        }

        IF.text = value.s;
    }

    /// <summary>
    /// Empties each field and makes it interactable again, undoing MarkGivenValues disabling blank
    /// fields. Clearing givenValues lets the next calculation mark the user's fields afresh. Called
    /// with no fields, the list is left as it was.
    /// </summary>
    private void ClearIF(params TMP_InputField[] IField)
    {
        foreach (TMP_InputField element in IField)
        {
            element.text = string.Empty;
            element.interactable = true;
            givenValues.Clear();
        }
    }

    /// <summary>
    /// Runs on every edit of the calculator input, including edits this method makes itself.
    /// Assigning IF_CalculatorInput.text raises onValueChanged again and re-enters this method.
    /// When the autoCompletion setting is on, it diffs the new text against lastInput to auto-close
    /// or remove brackets, and appends argument brackets after function names. It then evaluates
    /// the text and shows the result.
    /// </summary>
    public void CalculatorInput_OnValueChanged(string str)
    {
        char[] currentInputArray = str.ToCharArray();
        char[] lastInputArray = lastInput.ToCharArray();
        bool firstOccurence = false;
        string bracketsResult = string.Empty;

        if (AccountManager.settings.calculator.autoCompletion == true)
        {
            // Text grew, so something was typed or inserted. Only the first differing position is
            // inspected. A mismatch before any matching character is skipped, and the first
            // mismatch after a match ends the scan.
            if (currentInputArray.Length > lastInputArray.Length)
            {
                for (int i = 0; i < lastInputArray.Length; i++)
                {
                    if (currentInputArray[i] != lastInputArray[i])
                    {

                        // An opening bracket typed at the caret gets its closing bracket right
                        // after it.
                        if (currentInputArray[i] == '(' && IF_CalculatorInput.caretPosition == i)
                        {
                            // lastInput is updated before the assignment so that the re-entrant
                            // call sees no difference and does not insert another bracket.
                            lastInput = IF_CalculatorInput.text.Insert(i + 1, ")");
                            IF_CalculatorInput.text = IF_CalculatorInput.text.Insert(i + 1, ")");
                            break;
                        }

                        if (!firstOccurence)
                            continue;

                        break;
                    }
                    else
                    {
                        firstOccurence = true;
                    }
                }

                // Suffix checks run on the text as typed. The appended brackets end the text with
                // ")", so the re-entrant call matches none of these branches and adds nothing
                // more.
                if (str.EndsWith("pow"))
                {
                    bracketsResult = AccountManager.settings.calculator.insertVariables == true ? "(x;n)" : "()";
                    IF_CalculatorInput.text += bracketsResult;
                    // The caret lands three characters before the end. For example, "pow(x;n)" has
                    // length 8, so the caret goes to 5, right after the x.
                    IF_CalculatorInput.caretPosition = IF_CalculatorInput.text.Length - 3;
                }
                else if (str.EndsWith("log"))
                {
                    bracketsResult = AccountManager.settings.calculator.insertVariables == true ? "(base;value)" : "()";
                    IF_CalculatorInput.text += bracketsResult;
                    IF_CalculatorInput.caretPosition = IF_CalculatorInput.text.Length - 3;
                }
                else if (StringEndsWith(str, "rand", "random", "rnd", "rndm"))
                {
                    bracketsResult = AccountManager.settings.calculator.insertVariables == true ? "(min;max)" : "()";
                    IF_CalculatorInput.text += bracketsResult;
                    IF_CalculatorInput.caretPosition = IF_CalculatorInput.text.Length - 3;
                }
                else if (StringEndsWith(str, "round", "≈"))
                {
                    bracketsResult = AccountManager.settings.calculator.insertVariables == true ? "(x;decimals)" : "()";
                    IF_CalculatorInput.text += bracketsResult;
                    IF_CalculatorInput.caretPosition = IF_CalculatorInput.text.Length - 3;
                }
                else if (StringEndsWith(str, "sin", "cos", "tan", "sqrt", "rt", "wurzel", "squareroot", "root", "√", "sq", "square", "quad", "quadtrat", "^"))
                {
                    bracketsResult = AccountManager.settings.calculator.insertVariables == true ? "(x)" : "()";
                    IF_CalculatorInput.text += bracketsResult;
                    IF_CalculatorInput.caretPosition = IF_CalculatorInput.text.Length;
                }
                else if(str.EndsWith("("))
                {
                    IF_CalculatorInput.text += ")";
                }
            }
            else
            {
                // Text shrank or kept its length. Deleting an opening bracket that sat directly
                // before its closing bracket also removes the closing one. For example, "2*()"
                // becomes "2*)" and index 2 differs ("(" before, ")" now), so that ")" is removed
                // to give "2*".
                for (int i = 0; i < currentInputArray.Length; i++)
                {
                    if (currentInputArray[i] != lastInputArray[i])
                    {
                        if (lastInputArray[i] == '(' && currentInputArray[i] == ')')
                        {
                            // As with insertion, lastInput is set first so that the nested change
                            // event sees matching text.
                            lastInput = IF_CalculatorInput.text.Remove(i, 1);
                            IF_CalculatorInput.text = IF_CalculatorInput.text.Remove(i, 1);
                            break;
                        }

                        if (!firstOccurence)
                            continue;

                        break;
                    }
                    else
                    {
                        firstOccurence = true;
                    }
                }
            }
        }

        // Records the final on-screen text, after any auto-completion, as the base for the next
        // diff.
        lastInput = IF_CalculatorInput.text;

        // Evaluation also sets or clears errorInIF, which decides how the result is shown below.
        lastValidCalculatorResult = GetValue(IF_CalculatorInput).f;

        // The result divided by π is wrapped in a Result. When its i is non-zero, the text is
        // written as a multiple of π, with 1 and -1 shown as a bare π and -π.
        Result result = new Result(lastValidCalculatorResult / Mathf.PI);
        if (result.i != 0)
        {
            float value = lastValidCalculatorResult / Mathf.PI;
            print(value);
            if (value > 0)
            {
                txt_CalculatorResult.text = value == 1 ? "π" : value + "π";
            }
            else if(value < 0)
            {
                txt_CalculatorResult.text = value == -1 ? "-π" : value + "π";
            }
        }

        // On success, the plain number is written in the theme colour from
        // AppearanceManager.SetColor. On error, only the colour turns red, so the previous text
        // stays visible.
        if (!errorInIF)
        {
            txt_CalculatorResult.text = lastValidCalculatorResult.ToString();
            txt_CalculatorResult.color = AppearanceManager.SetColor(Color.black, Color.white);
        }
        else
        {
            txt_CalculatorResult.color = Color.red;
        }

        // Empty input leaves the result line blank, whatever the evaluation produced.
        if (IF_CalculatorInput.text.Length == 0)
        {
            txt_CalculatorResult.text = string.Empty;
        }
    }

    /// <summary>
    /// Returns true as soon as any of the given suffixes matches, and false when none does or when
    /// no suffixes are passed.
    /// </summary>
    bool StringEndsWith(string compare, params string[] strings)
    {
        foreach (string element in strings)
        {
            if (compare.EndsWith(element)) return true;
        }

        return false;
    }

    /// <summary>
    /// Handles calculator buttons. Any expression containing "rand" is replaced by the string of
    /// Calculator.Random(1, 0, false), and "ans" by the stored Calculator.Ans. "backspace" deletes
    /// the character before the caret. Anything else is inserted at the caret. Every text
    /// assignment raises onValueChanged, so button input goes through the same auto-completion and
    /// evaluation as typing.
    /// </summary>
    public void InsertExpression(string exp)
    {
        if (exp.Contains("rand"))
        {
            exp = Calculator.Random(1, 0, false).s;
        }
        else if (exp == "ans")
        {
            exp = Calculator.Ans.s;
        }

        if (exp == "backspace")
        {
            // At the start of the text there is nothing before the caret to delete.
            if (IF_CalculatorInput.caretPosition == 0) return;

            // Removes the character just left of the caret. For example, "123" with the caret at 2
            // becomes "13".
            IF_CalculatorInput.text = IF_CalculatorInput.text.Remove(IF_CalculatorInput.caretPosition - 1, 1);

            // The caret is stepped back only while it still lies inside the shortened text.
            if (IF_CalculatorInput.caretPosition < IF_CalculatorInput.text.Length)
            {
                IF_CalculatorInput.caretPosition = IF_CalculatorInput.caretPosition - 1;
            }
        }
        else
        {
            IF_CalculatorInput.text = IF_CalculatorInput.text.Insert(IF_CalculatorInput.caretPosition, exp);
            // Advances the caret past the inserted text. For example, inserting "sin" at caret 0
            // moves it to 3.
            IF_CalculatorInput.caretPosition = IF_CalculatorInput.caretPosition + exp.Length;
        }

        // Returns focus to the field after a button click and redraws it so the caret position is
        // visible.
        IF_CalculatorInput.ActivateInputField();
        IF_CalculatorInput.ForceLabelUpdate();
    }

    /// <summary>
    /// Fires the animator's "Play" trigger while keeping the calculator input focused.
    /// </summary>
    public void PlayCalculatorIFAnimation(Animator anim)
    {
        anim.SetTrigger("Play");
        IF_CalculatorInput.ActivateInputField();
    }

    /// <summary>
    /// Copying the result into the input re-runs CalculatorInput_OnValueChanged, which refills the
    /// result line. The line is therefore cleared afterwards, and the new input text becomes
    /// Calculator.Ans.
    /// </summary>
    public void Calculator_OnEquals()
    {
        IF_CalculatorInput.text = txt_CalculatorResult.text;
        txt_CalculatorResult.text = string.Empty;
        Calculator.Ans = new Result(IF_CalculatorInput.text);
    }

    /// <summary>
    /// Flips between radians and degrees, relabels the mode, and re-evaluates the current input so
    /// the shown result uses the new mode.
    /// </summary>
    public void SetCalculatorMode()
    {
        Calculator.modeRadian = !Calculator.modeRadian;
        txt_CalculatorMode.text = Calculator.modeRadian == true ? "RAD" : "DEG";

        CalculatorInput_OnValueChanged(IF_CalculatorInput.text);
    }

    /// <summary>
    /// Moves the caret one step, keeping it within 0 and the text length.
    /// </summary>
    public void CalculatorInputMove(bool left)
    {
        if(left == true && IF_CalculatorInput.caretPosition > 0)
        {
            IF_CalculatorInput.caretPosition--;
        }
        else if(left == false && IF_CalculatorInput.caretPosition < IF_CalculatorInput.text.Length)
        {
            IF_CalculatorInput.caretPosition++;
        }

        IF_CalculatorInput.ActivateInputField();
        IF_CalculatorInput.ForceLabelUpdate();
    }

    /// <summary>
    /// Opens the geometry form for the given enum value. A new builder is created on each call, and
    /// the screen is shown before the early return, so reopening the current type shows its
    /// existing fields without rebuilding them.
    /// </summary>
    public void BuildCalculationInputGroup(int type)
    {
        CalculationBuilder builder = new CalculationBuilder(calculationInputPrefab, calculationInputGroup, calculationScreenTitle, this);
        calculationScreen.SetActive(true);

        if (type == (int)currentCalculationType)
            return;

        switch ((CalculationTypes)type)
        {
            case CalculationTypes.Dreieck:
                currentCalculationType = CalculationTypes.Dreieck;
                // LanguageManager.SetText picks between the German and the English text.
                builder.screenTitle = LanguageManager.SetText("Dreieck", "Triangle");
                // Layout for the eleven triangle fields in three columns.
                builder.spacing = new Vector2(150, 75);
                builder.columns = 3;
                builder.SetUpScreen();

                // InstantiateInput takes the German label, the English label and a number. The
                // labels use TMP rich-text tags for a small caption in front of the symbol.
                IF_Dreieck_Seite_a = builder.InstantiateInput(/*german*/"<sm><size=30>Seite</size></sm> a",  /*english*/"<sm><size=30>Side</size></sm> a",  45);
                IF_Dreieck_Seite_b = builder.InstantiateInput(/*german*/"<sm><size=30>Seite</size></sm> b",  /*english*/"<sm><size=30>Side</size></sm> b",  45);
                IF_Dreieck_Seite_c = builder.InstantiateInput(/*german*/"<sm><size=30>Seite</size></sm> c",  /*english*/"<sm><size=30>Side</size></sm> c",  45);
                IF_Dreieck_Alpha   = builder.InstantiateInput(/*german*/"<sm><size=30>Winkel</size></sm> α", /*english*/"<sm><size=30>Angel</size></sm> α", 50);
                IF_Dreieck_Beta    = builder.InstantiateInput(/*german*/"<sm><size=30>Winkel</size><voffset=.2em></sm> β", /*english*/"<sm><size=30>Angel</size><voffset=.2em></sm> β", 60);
                // Gamma starts at 90, so the default right angle sits at gamma.
                IF_Dreieck_Gamma   = builder.InstantiateInput(/*german*/"<sm><size=30>Winkel</size><voffset=.2em></sm> γ", /*english*/"<sm><size=30>Angel</size><voffset=.2em></sm> γ", 60, defaultValue: "90");
                IF_Dreieck_Höhe    = builder.InstantiateInput(/*german*/"<sm><size=30>Höhe</size></sm> h",  /*english*/"<sm><size=30>Altitude</size></sm> h",  45);
                IF_Dreieck_Flaeche = builder.InstantiateInput(/*german*/"<sm><size=30>Flächeninhalt</size></sm> A", /*english*/ "<sm><size=30>Area</size></sm> A", 45);
                IF_Dreieck_Umfang  = builder.InstantiateInput(/*german*/"<sm><size=30>Umfang</size></sm> u",  /*english*/ "<sm><size=30>Perimeter</size></sm> u", 45);
                IF_Dreieck_HypAbs_q = builder.InstantiateInput(/*german*/"<sm><line-height=35%><size=20>Linker\nHypothenusenAbschnitt</size><voffset=.1em></sm> q", /*english*/"<sm><line-height=35%><size=20>Left\nHypotenuse segment</size><voffset=.1em></sm> q", 45);
                IF_Dreieck_HypAbs_p = builder.InstantiateInput(/*german*/"<sm><line-height=35%><size=20>Rechter\nHypothenusenAbschnitt</size><voffset=.1em></sm> p", /*english*/ "<sm><line-height=35%><size=20>Right\nHypotenuse segment</size><voffset=.1em></sm> p", 45);

                // The cloned toggle group decides which side is the hypotenuse. Every child toggle
                // calls the hypotenuse handler on any change, and it is stored by the last letter
                // of its name. A name ending in none of a, b or c leaves its field unassigned.
                toggleGroup_Dreieck_Hypothenuse = builder.InstantiateGameobject(toggleGroupPrefab_Dreieck_Hypothenuse.gameObject).GetComponent<ToggleGroup>();
                foreach (Toggle toggle in toggleGroup_Dreieck_Hypothenuse.GetComponentsInChildren<Toggle>())
                {
                    toggle.onValueChanged.AddListener((a) => { DreieckToggleHypothenuse_OnValueChanged(); });

                    if (toggle.gameObject.name.EndsWith("a"))
                        toggleDreieck_Hyp_a = toggle;
                    if (toggle.gameObject.name.EndsWith("b"))
                        toggleDreieck_Hyp_b = toggle;
                    if (toggle.gameObject.name.EndsWith("c"))
                        toggleDreieck_Hyp_c = toggle;
                }

                // Typing exactly "90" into an angle field selects the matching hypotenuse toggle.
                // The toggle handler in turn writes "90" into that angle, and the two listeners
                // keep each other in step.
                IF_Dreieck_Alpha.onValueChanged.AddListener((a) => { DreieckWinkelInput_OnValueChanged("a"); });
                IF_Dreieck_Beta.onValueChanged.AddListener((a) => { DreieckWinkelInput_OnValueChanged("b"); });
                IF_Dreieck_Gamma.onValueChanged.AddListener((a) => { DreieckWinkelInput_OnValueChanged("c"); });

                // Starts the fresh form with every field empty and enabled, and with no remembered
                // given values.
                ClearIF(DreieckInputs());
                break;

            case CalculationTypes.Kreis:
                currentCalculationType = CalculationTypes.Kreis;
                builder.screenTitle = LanguageManager.SetText("Kreis", "Circle");
                // Two wide columns for the eight circle fields.
                builder.spacing = new Vector2(400, 75);
                builder.columns = 2;
                builder.SetUpScreen();

                IF_Kreis_Radius = builder.InstantiateInput(/*german*/"<sm><size=30>Radius</size></sm> r",  /*english*/"<sm><size=30>Radius</size></sm> r",  45);
                IF_Kreis_Durchmesser = builder.InstantiateInput(/*german*/"<sm><size=30>Durchmesser</size></sm> d",  /*english*/"<sm><size=30>Diameter</size></sm> d",  45);
                IF_Kreis_Umfang = builder.InstantiateInput(/*german*/"<sm><size=30>Umfang</size></sm> u",  /*english*/ "<sm><size=30>Perimeter</size></sm> u", 45);
                IF_Kreis_Flaecheninhalt = builder.InstantiateInput(/*german*/"<sm><size=30>Flächeninhalt</size></sm> A", /*english*/ "<sm><size=30>Area</size></sm> A", 45);
                IF_Kreis_Zentriwinkel = builder.InstantiateInput(/*german*/"<sm><size=30>Zentriwinkel</size></sm> α", /*english*/ "<sm><size=30>Central angle</size></sm> α", 50);
                IF_Kreis_Kreisausschnitt = builder.InstantiateInput(/*german*/"<sm><size=30>Kreisausschnitt</size></sm> A<sub>α", /*english*/"<sm><size=30>Sector</size></sm> A<sub>α", 50);
                IF_Kreis_Kreisbogen = builder.InstantiateInput(/*german*/"<sm><size=30>Kreisbogen</size></sm> b<sub>α", /*english*/"<sm><size=30>Arc</size></sm> b<sub>α", 50);
                IF_Kreis_Bogenmaß = builder.InstantiateInput(/*german*/"<sm><size=30>Bogenmaß</size></sm> x", /*english*/ "<sm><size=30>Radian</size></sm> x", 45);

                // Same reset as for the triangle, applied to the circle fields.
                ClearIF(KreisInputs());
                break;

            case CalculationTypes.Kreiszylinder:
                currentCalculationType = CalculationTypes.Kreiszylinder;
                builder.screenTitle = LanguageManager.SetText("Kreiszylinder", "Cylinder");
                builder.spacing = new Vector2(400, 75);
                builder.columns = 2;
                builder.SetUpScreen();

                // The order of these calls only places the fields on screen. KreiszylinderInputs
                // defines its own order for clearing and marking.
                IF_Kreiszylinder_Volumen = builder.InstantiateInput(/*german*/"<sm><size=30>Volumen</size></sm> V", /*english*/ "<sm><size=30>Volume</size></sm> V", 45);
                IF_Kreiszylinder_Mantelfläche = builder.InstantiateInput(/*german*/"<sm><size=30>Mantelfläche</size></sm> Am", /*english*/ "<sm><size=30>Outter surface</size></sm> Am", 45);
                IF_Kreiszylinder_Höhe = builder.InstantiateInput(/*german*/"<sm><size=30>Höhe</size></sm> h", /*english*/ "<sm><size=30>Height</size></sm> h", 45);
                IF_Kreiszylinder_Grundfläche = builder.InstantiateInput(/*german*/"<sm><size=30>Grundfläche</size></sm> Ag", /*english*/ "<sm><size=30>Base surface</size></sm> Ag", 45);
                IF_Kreiszylinder_Oberfläche = builder.InstantiateInput(/*german*/"<sm><size=30>Oberfläche</size></sm> Ao", /*english*/ "<sm><size=30>Surface</size></sm> Ao", 45);
                IF_Kreiszylinder_Radius = builder.InstantiateInput(/*german*/"<sm><size=30>Radius</size></sm> r", /*english*/ "<sm><size=30>Radius</size></sm> r", 45);

                ClearIF(KreiszylinderInputs());
                break;

            // The function panels are not built here and leave currentCalculationType unchanged.
            // SetupLinFunktionenScreen and SetupQuadrFunktionenScreen set it instead.
            case CalculationTypes.LinFunktionen:
                break;

            case CalculationTypes.QuadrFunktion:
                break;

            case CalculationTypes.Kreiskegel:
                currentCalculationType = CalculationTypes.Kreiskegel;
                builder.screenTitle = LanguageManager.SetText("Kreiskegel", "Cone");
                builder.spacing = new Vector2(400, 75);
                builder.columns = 2;
                builder.SetUpScreen();

                // Seven cone fields, placed in two columns like the cylinder form.
                IF_Kreiskegel_Radius = builder.InstantiateInput(/*german*/"<sm><size=30>Radius</size></sm> r", /*english*/ "<sm><size=30>Radius</size></sm> r", 45);
                IF_Kreiskegel_Höhe = builder.InstantiateInput(/*german*/"<sm><size=30>Höhe</size></sm> h", /*english*/ "<sm><size=30>Height</size></sm> h", 45);
                IF_Kreiskegel_Seitenlänge = builder.InstantiateInput(/*german*/"<sm><size=30>Seitenlänge</size></sm> s", /*english*/ "<sm><size=30>Slant height</size></sm> s", 45);
                IF_Kreiskegel_Grundfläche = builder.InstantiateInput(/*german*/"<sm><size=30>Grundfläche</size></sm> Ag", /*english*/ "<sm><size=30>Base surface</size></sm> Ag", 45);
                IF_Kreiskegel_Mantelfläche = builder.InstantiateInput(/*german*/"<sm><size=30>Mantelfläche</size></sm> Am", /*english*/ "<sm><size=30>Lateral surface</size></sm> Am", 45);
                IF_Kreiskegel_Oberfläche = builder.InstantiateInput(/*german*/"<sm><size=30>Oberfläche</size></sm> Ao", /*english*/ "<sm><size=30>Surface</size></sm> Ao", 45);
                IF_Kreiskegel_Volumen = builder.InstantiateInput(/*german*/"<sm><size=30>Volumen</size></sm> V", /*english*/ "<sm><size=30>Volume</size></sm> V", 45);

                ClearIF(KreiskegelInputs());
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Runs the solver for the active form or panel. With None, nothing happens.
    /// </summary>
    public void Calculate()
    {
        if (currentCalculationType == CalculationTypes.Dreieck)
        {
            CalculateDreieck();
        }
        else if (currentCalculationType == CalculationTypes.Kreis)
        {
            CalculateKreis();
        }
        else if (currentCalculationType == CalculationTypes.LinFunktionen)
        {
            CalculateLineareFunktion();
        }
        else if (currentCalculationType == CalculationTypes.QuadrFunktion)
        {
            CalculateQuadratischeFunktion();
        }
        else if (currentCalculationType == CalculationTypes.Kreiszylinder)
        {
            CalculateKreiszylinder();
        }
        else if(currentCalculationType == CalculationTypes.Kreiskegel)
        {
            CalculateKreiskegel();
        }
    }

    /// <summary>
    /// Empties and re-enables the fields of the active form or panel, which also resets
    /// givenValues. With None, nothing happens.
    /// </summary>
    public void Clear()
    {
        if (currentCalculationType == CalculationTypes.Dreieck)
        {
            ClearIF(DreieckInputs());
        }
        else if (currentCalculationType == CalculationTypes.Kreis)
        {
            ClearIF(KreisInputs());
        }
        else if (currentCalculationType == CalculationTypes.LinFunktionen)
        {
            ClearIF(LinFunktionenInputs());
        }
        else if (currentCalculationType == CalculationTypes.QuadrFunktion)
        {
            ClearIF(QuadrFunktionenInputs());
        }
        else if (currentCalculationType == CalculationTypes.Kreiszylinder)
        {
            ClearIF(KreiszylinderInputs());
        }
        else if (currentCalculationType == CalculationTypes.Kreiskegel)
        {
            ClearIF(KreiskegelInputs());
        }
    }

    /// <summary>
    /// True only when the EventSystem's current selection is this field's own GameObject.
    /// </summary>
    public bool isIFSelected(TMP_InputField IF)
    {
        return EventSystem.current.currentSelectedGameObject == IF.gameObject;
    }

    /// <summary>
    /// On the first calculation of a form (givenValues empty), filled fields are recorded as given
    /// and blank fields are disabled so that they act as outputs. On later calls of the same type,
    /// every field not recorded is emptied so the solver works from the given values alone. For
    /// example, circle with r = 2: r is recorded and the rest disabled and filled. After r is
    /// changed to 3, the outputs are emptied and recomputed. If every field is blank, nothing is
    /// recorded, all fields are disabled, and the next call takes the first branch again.
    /// </summary>
    public void MarkGivenValues(CalculationTypes calculation, params TMP_InputField[] IFs)
    {
        // A different calculation type means the remembered fields belong to another form.
        if(calculation != lastCalculation)
        {
            givenValues.Clear();
        }
        lastCalculation = calculation;

        if (givenValues.Count > 0) 
        {
            foreach (TMP_InputField inputfield in IFs)
            {
                if (!givenValues.Contains(inputfield))
                {
                    inputfield.text = string.Empty;
                }
            }
        }
        else
        {
            foreach (TMP_InputField inputfield in IFs)
            {
                if (inputfield.text.Length > 0)
                {
                    givenValues.Add(inputfield);
                }
                else
                {
                    inputfield.interactable = false;
                }
            }
        }
    }

    /// <summary>
    /// Records the given fields, reads sides, angles and the hypotenuse segments as floats, and
    /// marks the hypotenuse from the toggles. It then solves the right triangle and writes all
    /// eleven fields back. Area, height and perimeter are not passed to the solver, only written
    /// from its result.
    /// </summary>
    private void CalculateDreieck()
    {
        MarkGivenValues(CalculationTypes.Dreieck, DreieckInputs());

        Dreieck dreieck = new Dreieck
        {
            a = GetValue(IF_Dreieck_Seite_a).f,
            b = GetValue(IF_Dreieck_Seite_b).f,
            c = GetValue(IF_Dreieck_Seite_c).f,
            alpha = GetValue(IF_Dreieck_Alpha).f,
            beta = GetValue(IF_Dreieck_Beta).f,
            gamma = GetValue(IF_Dreieck_Gamma).f,
            p = GetValue(IF_Dreieck_HypAbs_p).f,
            q = GetValue(IF_Dreieck_HypAbs_q).f
        };

        // If no toggle is on, Hypotenuse keeps whatever value a new Dreieck starts with.
        if (toggleDreieck_Hyp_a.isOn)
            dreieck.Hypotenuse = Dreieck.HypotenusenSeite.a;
        else if (toggleDreieck_Hyp_b.isOn)
            dreieck.Hypotenuse = Dreieck.HypotenusenSeite.b;
        else if (toggleDreieck_Hyp_c.isOn)
            dreieck.Hypotenuse = Dreieck.HypotenusenSeite.c;

        Dreieck result = dreieck.CalculateRectangulareTriangle(dreieck);

        SetText(IF_Dreieck_Seite_a, new Result(result.a));
        SetText(IF_Dreieck_Seite_b, new Result(result.b));
        SetText(IF_Dreieck_Seite_c, new Result(result.c));
        SetText(IF_Dreieck_Alpha, new Result(result.alpha));
        SetText(IF_Dreieck_Beta, new Result(result.beta));
        SetText(IF_Dreieck_Gamma, new Result(result.gamma));
        SetText(IF_Dreieck_Flaeche, new Result(result.A));
        SetText(IF_Dreieck_Höhe, new Result(result.h));
        SetText(IF_Dreieck_Umfang, new Result(result.u));
        SetText(IF_Dreieck_HypAbs_p, new Result(result.p));
        SetText(IF_Dreieck_HypAbs_q, new Result(result.q));
    }

    /// <summary>
    /// Same flow as the triangle, but the Kreis fields hold Result values, so no f is taken. All
    /// eight circle fields are written back from the solver's copy.
    /// </summary>
    private void CalculateKreis()
    {
        MarkGivenValues(CalculationTypes.Kreis, KreisInputs());
        Kreis kreis = new Kreis
        {
            r = GetValue(IF_Kreis_Radius),
            d = GetValue(IF_Kreis_Durchmesser),
            u = GetValue(IF_Kreis_Umfang),
            A = GetValue(IF_Kreis_Flaecheninhalt),
            balpha = GetValue(IF_Kreis_Kreisbogen),
            Aalpha = GetValue(IF_Kreis_Kreisausschnitt),
            alpha = GetValue(IF_Kreis_Zentriwinkel),
            x = GetValue(IF_Kreis_Bogenmaß)
        };

        Kreis result = kreis.CalculateCircle(kreis);

        SetText(IF_Kreis_Radius, result.r);
        SetText(IF_Kreis_Durchmesser, result.d);
        SetText(IF_Kreis_Umfang, result.u);
        SetText(IF_Kreis_Kreisbogen, result.balpha);
        SetText(IF_Kreis_Flaecheninhalt, result.A);
        SetText(IF_Kreis_Kreisausschnitt, result.Aalpha);
        SetText(IF_Kreis_Zentriwinkel, result.alpha);
        SetText(IF_Kreis_Bogenmaß, result.x);
    }

    /// <summary>
    /// Side a lies opposite alpha, so choosing a as hypotenuse puts 90 into alpha and removes any
    /// other 90, leaving a single right angle. The same holds for b with beta and c with gamma. The
    /// handler reads the group's active toggle rather than the toggle that fired, so the event from
    /// the toggle switching off and the one switching on give the same result.
    /// </summary>
    public void DreieckToggleHypothenuse_OnValueChanged()
    {
        if (toggleGroup_Dreieck_Hypothenuse.GetFirstActiveToggle().gameObject.name.EndsWith("a"))
        {
            IF_Dreieck_Alpha.text = "90";
            if (IF_Dreieck_Beta.text == "90")
                IF_Dreieck_Beta.text = string.Empty;
            if (IF_Dreieck_Gamma.text == "90")
                IF_Dreieck_Gamma.text = string.Empty;
            return;
        }
        else if (toggleGroup_Dreieck_Hypothenuse.GetFirstActiveToggle().gameObject.name.EndsWith("b"))
        {
            IF_Dreieck_Beta.text = "90";
            if (IF_Dreieck_Alpha.text == "90")
                IF_Dreieck_Alpha.text = string.Empty;
            if (IF_Dreieck_Gamma.text == "90")
                IF_Dreieck_Gamma.text = string.Empty;
            return;
        }
        else if (toggleGroup_Dreieck_Hypothenuse.GetFirstActiveToggle().gameObject.name.EndsWith("c"))
        {
            IF_Dreieck_Gamma.text = "90";
            if (IF_Dreieck_Alpha.text == "90")
                IF_Dreieck_Alpha.text = string.Empty;
            if (IF_Dreieck_Beta.text == "90")
                IF_Dreieck_Beta.text = string.Empty;
            return;
        }
    }

    /// <summary>
    /// Only the exact text "90" counts. Turning a toggle on lets the toggle group switch the others
    /// off, and that in turn runs the hypotenuse handler, which clears any other 90.
    /// </summary>
    public void DreieckWinkelInput_OnValueChanged(string winkel)
    {
        if (winkel == "a" && IF_Dreieck_Alpha.text == "90")
        {
            toggleDreieck_Hyp_a.isOn = true;
            return;
        }
        else if (winkel == "b" && IF_Dreieck_Beta.text == "90")
        {
            toggleDreieck_Hyp_b.isOn = true;
            return;
        }
        else if (winkel == "c" && IF_Dreieck_Gamma.text == "90")
        {
            toggleDreieck_Hyp_c.isOn = true;
            return;
        }
    }

    /// <summary>
    /// Reads slope, intercept, zero and two points into a LineareFunktion and solves it. It then
    /// writes back only the zero, slope and intercept, showing "-" where no value came out. It does
    /// not use MarkGivenValues, so no field is disabled.
    /// </summary>
    public void CalculateLineareFunktion()
    {
        LineareFunktion linF = new LineareFunktion();

        linF.m = GetValue(IF_anstieg);
        linF.n = GetValue(IF_achsenabschnitt);
        linF.xo = GetValue(IF_nullstelleLinF);
        linF.punkt1 = new Punkt(GetValue(IF_x1LinF), GetValue(IF_y1LinF));
        linF.punkt2 = new Punkt(GetValue(IF_x2LinF), GetValue(IF_y2LinF));

        linF.CalculateLineareFunktion();

        IF_nullstelleLinF.text = linF.xo.hasValue == true ? linF.xo.d.ToString() : "-";

        // "steigend" is shown only when the solver reports rising and a slope exists. Every other
        // case, including a missing slope, shows "fallend".
        if (linF.monotonie == LineareFunktion.Monotonie.steigend && linF.m.hasValue == true)
        {
            txt_monotonie.SetText("steigend");
        }
        else
        {
            txt_monotonie.SetText("fallend");
        }

        IF_anstieg.text = linF.m.hasValue == true ? linF.m.d.ToString() : "-";
        IF_achsenabschnitt.text = linF.n.hasValue == true ? linF.n.d.ToString() : "-";
    }

    /// <summary>
    /// Needs both slope and intercept. The focused coordinate field decides the direction: with an
    /// x field focused, its y is computed (flag true), and with a y field focused, its x is
    /// computed (flag false). Both points of a pair are computed, but only the focused field's
    /// partner is written.
    /// </summary>
    public void CalculateKoordinateLineareFunktion()
    {
        LineareFunktion linF = new LineareFunktion();

        linF.m = GetValue(IF_anstieg);
        linF.n = GetValue(IF_achsenabschnitt);
        linF.xo = GetValue(IF_nullstelleLinF);

        if (linF.m.hasValue == true && linF.n.hasValue == true)
        {
            if (isIFSelected(IF_x1LinF) || isIFSelected(IF_x2LinF))
            {
                Result result1 = linF.CalculateKoordinate(GetValue(IF_x1LinF), true);
                Result result2 = linF.CalculateKoordinate(GetValue(IF_x2LinF), true);

                if (isIFSelected(IF_x1LinF) && result1.hasValue == true) SetText(IF_y1LinF, result1);
                else if (isIFSelected(IF_x2LinF) && result2.hasValue == true) SetText(IF_y2LinF, result2);
            }
        }

        if (linF.m.hasValue == true && linF.n.hasValue == true)
        {
            if (isIFSelected(IF_y1LinF) || isIFSelected(IF_y2LinF))
            {
                Result result1 = linF.CalculateKoordinate(GetValue(IF_y1LinF), false);
                Result result2 = linF.CalculateKoordinate(GetValue(IF_y2LinF), false);

                if (isIFSelected(IF_y1LinF) && result1.hasValue == true) SetText(IF_x1LinF, result1);
                else if (isIFSelected(IF_y2LinF) && result2.hasValue == true) SetText(IF_x2LinF, result2);
            }
        }
    }

    /// <summary>
    /// The stretch factor comes from the general-form field when that has a value, otherwise from
    /// the vertex-form field. Both are then written with the same a so the two forms agree. Any
    /// coefficient or zero without a value shows errorText.
    /// </summary>
    public void CalculateQuadratischeFunktion()
    {
        QuadratischeFunktion quadrFunktion = new QuadratischeFunktion();

        if (GetValue(IF_StreckungQuadrAllg).hasValue == true)
        {
            quadrFunktion.a = GetValue(IF_StreckungQuadrAllg);
        }else
        {
            quadrFunktion.a = GetValue(IF_StreckungQuadrScheitelpunkt);
        }

        quadrFunktion.b = GetValue(IF_bQuadr);
        quadrFunktion.c = GetValue(IF_cQuadr);
        quadrFunktion.d = GetValue(IF_dQuadr);
        quadrFunktion.e = GetValue(IF_eQuadr);
        quadrFunktion.xo1 = GetValue(IF_Nullstelle1Quadr);
        quadrFunktion.xo2 = GetValue(IF_Nullstelle2Quadr);

        quadrFunktion.CalculateQuadratischeFunktion();

        IF_StreckungQuadrAllg.text = quadrFunktion.a.hasValue == true ? quadrFunktion.a.s : errorText;
        IF_StreckungQuadrScheitelpunkt.text = quadrFunktion.a.hasValue == true ? quadrFunktion.a.s : errorText;

        IF_dQuadr.text = quadrFunktion.d.hasValue == true ? quadrFunktion.d.s : errorText;
        IF_eQuadr.text = quadrFunktion.e.hasValue == true ? quadrFunktion.e.s : errorText;

        IF_bQuadr.text = quadrFunktion.b.hasValue == true ? quadrFunktion.b.s : errorText;
        IF_cQuadr.text = quadrFunktion.c.hasValue == true ? quadrFunktion.c.s : errorText;

        IF_Nullstelle1Quadr.text = quadrFunktion.xo1.hasValue == true ? quadrFunktion.xo1.s : errorText;
        IF_Nullstelle2Quadr.text = quadrFunktion.xo2.hasValue == true ? quadrFunktion.xo2.s : errorText;

        // With exactly one extreme point, the monotony text names its x. For example, a minimum at
        // x = 2 gives "für x < 2 m.f." and "für x > 2 m.s.". With no entry, or with two, the text
        // stays unchanged.
        bool containsTiefpunkt = quadrFunktion.Extrempunkt.ContainsKey(QuadratischeFunktion.Extrema.Tiefpunkt);
        if(containsTiefpunkt == true && quadrFunktion.Extrempunkt.Count == 1)
        {
            quadrFunktion.Extrempunkt.TryGetValue(QuadratischeFunktion.Extrema.Tiefpunkt, out Punkt tiefpunkt);

            double extremstelle = tiefpunkt.X.d;
            txt_montonieQuadr.text = $"für <b>x < {extremstelle}</b> m.f.\nfür <b>x > {extremstelle}</b> m.s.";
        }

        if(containsTiefpunkt == false && quadrFunktion.Extrempunkt.Count == 1)
        {
            // The single entry is not a Tiefpunkt here, so it is read as the Hochpunkt, and the
            // two halves of the text are reversed.
            quadrFunktion.Extrempunkt.TryGetValue(QuadratischeFunktion.Extrema.Hochpunkt, out Punkt hochpunkt);

            double extremstelle = hochpunkt.X.d;
            txt_montonieQuadr.text = $"für <b>x < {extremstelle}</b> m.s.\nfür <b>x > {extremstelle}</b> m.f.";
        }
    }

    /// <summary>
    /// Uses only the general-form coefficients a, b and c, and all three must have values. An x
    /// field gives its y from the first tuple element. A y field gives both x solutions joined as
    /// "x1; x2". Only the first element needs a value before writing.
    /// </summary>
    public void CalculateKoordinateQuadratischeFunktion()
    {
        QuadratischeFunktion quadrFunktion = new QuadratischeFunktion();

        quadrFunktion.a = GetValue(IF_StreckungQuadrAllg);

        quadrFunktion.b = GetValue(IF_bQuadr);
        quadrFunktion.c = GetValue(IF_cQuadr);

        if (quadrFunktion.a.hasValue == true && quadrFunktion.b.hasValue == true && quadrFunktion.c.hasValue == true)
        {
            if (isIFSelected(IF_x1QuadrF) || isIFSelected(IF_x2QuadrF) || isIFSelected(IF_x3QuadrF))
            {
                var (result1, result2) = quadrFunktion.CalculateKoordinate(GetValue(IF_x1QuadrF), true);
                var (result3, result4) = quadrFunktion.CalculateKoordinate(GetValue(IF_x2QuadrF), true);
                var (result5, result6) = quadrFunktion.CalculateKoordinate(GetValue(IF_x3QuadrF), true);

                if (isIFSelected(IF_x1QuadrF) && result1.hasValue == true) SetText(IF_y1QuadrF, result1);
                else if (isIFSelected(IF_x2QuadrF) && result3.hasValue == true) SetText(IF_y2QuadrF, result3);
                else if (isIFSelected(IF_x3QuadrF) && result5.hasValue == true) SetText(IF_y3QuadrF, result5);
            }
        }

        if (quadrFunktion.a.hasValue == true && quadrFunktion.b.hasValue == true && quadrFunktion.c.hasValue == true)
        {
            if (isIFSelected(IF_y1QuadrF) || isIFSelected(IF_y2QuadrF) || isIFSelected(IF_y3QuadrF))
            {
                var (result1, result2) = quadrFunktion.CalculateKoordinate(GetValue(IF_y1QuadrF), false);
                var (result3, result4) = quadrFunktion.CalculateKoordinate(GetValue(IF_y2QuadrF), false);
                var (result5, result6) = quadrFunktion.CalculateKoordinate(GetValue(IF_y3QuadrF), false);

                if (isIFSelected(IF_y1QuadrF) && result1.hasValue == true) SetText(IF_x1QuadrF, new Result(result1.s + "; " + result2.s));
                else if (isIFSelected(IF_y2QuadrF) && result3.hasValue == true) SetText(IF_x2QuadrF, new Result(result3.s + "; " + result4.s));
                else if (isIFSelected(IF_y3QuadrF) && result5.hasValue == true) SetText(IF_x3QuadrF, new Result(result5.s + "; " + result6.s));
            }
        }
    }

    /// <summary>
    /// Same given-value flow as the circle. Unlike the triangle and circle solvers,
    /// CalculateKreiszylinder takes no argument and returns the solved cylinder.
    /// </summary>
    public void CalculateKreiszylinder()
    {
        MarkGivenValues(CalculationTypes.Kreiszylinder, KreiszylinderInputs());
        Kreiszylinder kreiszylinder = new Kreiszylinder
        {
            r = GetValue(IF_Kreiszylinder_Radius),
            h = GetValue(IF_Kreiszylinder_Höhe),
            V = GetValue(IF_Kreiszylinder_Volumen),
            Ao = GetValue(IF_Kreiszylinder_Oberfläche),
            A = GetValue(IF_Kreiszylinder_Grundfläche),
            Am = GetValue(IF_Kreiszylinder_Mantelfläche)
        };

        Kreiszylinder result = kreiszylinder.CalculateKreiszylinder();

        SetText(IF_Kreiszylinder_Grundfläche, result.A);
        SetText(IF_Kreiszylinder_Höhe, result.h);
        SetText(IF_Kreiszylinder_Volumen, result.V);
        SetText(IF_Kreiszylinder_Oberfläche, result.Ao);
        SetText(IF_Kreiszylinder_Radius, result.r);
        SetText(IF_Kreiszylinder_Mantelfläche, result.Am);
    }

    /// <summary>
    /// Same flow for the cone's seven fields: mark, read as Result values, solve, and write every
    /// field back.
    /// </summary>
    void CalculateKreiskegel()
    {
        MarkGivenValues(CalculationTypes.Kreiskegel, KreiskegelInputs());
        Kreiskegel kreiskegel = new Kreiskegel
        {
            r = GetValue(IF_Kreiskegel_Radius),
            h = GetValue(IF_Kreiskegel_Höhe),
            s = GetValue(IF_Kreiskegel_Seitenlänge),
            V = GetValue(IF_Kreiskegel_Volumen),
            Ao = GetValue(IF_Kreiskegel_Oberfläche),
            A = GetValue(IF_Kreiskegel_Grundfläche),
            Am = GetValue(IF_Kreiskegel_Mantelfläche)
        };

        Kreiskegel result = kreiskegel.CalculateKreiskegel();

        SetText(IF_Kreiskegel_Radius, result.r);
        SetText(IF_Kreiskegel_Höhe, result.h);
        SetText(IF_Kreiskegel_Seitenlänge, result.s);
        SetText(IF_Kreiskegel_Grundfläche, result.A);
        SetText(IF_Kreiskegel_Mantelfläche, result.Am);
        SetText(IF_Kreiskegel_Oberfläche, result.Ao);
        SetText(IF_Kreiskegel_Volumen, result.V);
    }

    /// <summary>
    /// Each call builds a new array in a fixed order, used by ClearIF and MarkGivenValues. Entries
    /// are null until the circle form has been built.
    /// </summary>
    public TMP_InputField[] KreisInputs()
    {
        return new TMP_InputField[] {
            IF_Kreis_Radius,
            IF_Kreis_Durchmesser,
            IF_Kreis_Umfang,
            IF_Kreis_Kreisbogen,
            IF_Kreis_Flaecheninhalt,
            IF_Kreis_Kreisausschnitt,
            IF_Kreis_Zentriwinkel,
            IF_Kreis_Bogenmaß
        };
    }

    /// <summary>
    /// All eleven triangle fields, including the outputs area, height and perimeter.
    /// </summary>
    public TMP_InputField[] DreieckInputs()
    {
        return new TMP_InputField[] {
            IF_Dreieck_Seite_a,
            IF_Dreieck_Seite_b,
            IF_Dreieck_Seite_c,
            IF_Dreieck_Alpha,
            IF_Dreieck_Beta,
            IF_Dreieck_Gamma,
            IF_Dreieck_Flaeche,
            IF_Dreieck_Höhe,
            IF_Dreieck_Umfang,
            IF_Dreieck_HypAbs_q,
            IF_Dreieck_HypAbs_p
        };
    }

    /// <summary>
    /// Holds the linear panel's input fields. The monotony label is not among them, so Clear leaves
    /// its text as it was.
    /// </summary>
    public TMP_InputField[] LinFunktionenInputs()
    {
        return new TMP_InputField[] {
            IF_anstieg,
            IF_achsenabschnitt,
            IF_nullstelleLinF,
            IF_x1LinF,
            IF_x2LinF,
            IF_y1LinF,
            IF_y2LinF
        };
    }

    /// <summary>
    /// Holds the coefficient and zero fields only. The coordinate fields x1…y3 are not included, so
    /// Clear does not touch them.
    /// </summary>
    public TMP_InputField[] QuadrFunktionenInputs()
    {
        return new TMP_InputField[] {
            IF_StreckungQuadrAllg,
            IF_StreckungQuadrScheitelpunkt,
            IF_bQuadr,
            IF_dQuadr,
            IF_cQuadr,
            IF_eQuadr,
            IF_Nullstelle1Quadr,
            IF_Nullstelle2Quadr
        };
    }

    /// <summary>
    /// Holds the six cylinder fields.
    /// </summary>
    public TMP_InputField[] KreiszylinderInputs()
    {
        return new TMP_InputField[] {
            IF_Kreiszylinder_Volumen,
            IF_Kreiszylinder_Mantelfläche,
            IF_Kreiszylinder_Höhe,
            IF_Kreiszylinder_Oberfläche,
            IF_Kreiszylinder_Radius,
            IF_Kreiszylinder_Grundfläche,
        };
    }

    /// <summary>
    /// Holds the seven cone fields.
    /// </summary>
    public TMP_InputField[] KreiskegelInputs()
    {
        return new TMP_InputField[] {
            IF_Kreiskegel_Radius,
            IF_Kreiskegel_Höhe,
            IF_Kreiskegel_Seitenlänge,
            IF_Kreiskegel_Grundfläche,
            IF_Kreiskegel_Mantelfläche,
            IF_Kreiskegel_Oberfläche,
            IF_Kreiskegel_Volumen
        };
    }

    /// <summary>
    /// Resets the converter to the Strecke category, fills the unit dropdowns and the category
    /// dropdown, restores the saved decimal count on the slider and its label, and empties both
    /// value fields.
    /// </summary>
    public void SetupUnitConverterScreen()
    {
        current_unit_type_category = UnitConverter.UnitCategories.Strecke;
        setOptionsList(UnitConverter.UnitCategories.Strecke);
        List<TMP_Dropdown.OptionData> drop_optionen_list_cat = new List<TMP_Dropdown.OptionData>();
        drop_optionen_list_cat.Clear();
        foreach (string s in UnitConverter.UnitCategories_string_array)
        {
            drop_optionen_list_cat.Add(new TMP_Dropdown.OptionData() { text = s });
        }

        drop_Einheiten_Kategorien.ClearOptions();        
        drop_Einheiten_Kategorien.AddOptions(drop_optionen_list_cat);
        
        slider_digits.value = AccountManager.settings.calculator.decimals;
        txt_digits.text = AccountManager.settings.calculator.decimals.ToString();

        IF_Einheiten_links.text = string.Empty;
        IF_Einheiten_rechts.text = string.Empty;
    }

    /// <summary>
    /// Converts between the two fields. Because &amp;&amp; binds tighter than ||, the left-to-right
    /// branch runs when the left field is selected and changedIF is true, or whenever forceConvert
    /// is true. Right to left runs only when the right field is selected and changedIF is false. In
    /// every case that does not return early, including when neither branch runs,
    /// InsertResultIntoIF refreshes the displayed values.
    /// </summary>
    public void ConvertUnits(bool changedIF, bool forceConvert = false)
    {
        double value = 0;

        if (isIFSelected(IF_Einheiten_links) && changedIF == true || forceConvert == true) //conversion from left to right
        {
            // Only a field the user is typing in updates the stored raw value. A forced conversion
            // keeps the stored full-precision value, while the conversion itself uses the field's
            // text.
            if(IF_Einheiten_links.isFocused == true)
                UnitConverterResult1 = GetValue(IF_Einheiten_links).d;

            value = GetValue(IF_Einheiten_links).d;
            // Zero without an error converts to zero in every category, so the other side is set
            // to "0" directly.
            if (value == 0 && errorInIF == false)
            {
                UnitConverterResult2 = 0;
                IF_Einheiten_rechts.text = "0";
                return;
            }

            switch (current_unit_type_category)
            {
                case UnitConverter.UnitCategories.Strecke:
                    // The dropdown indices are cast to the category's unit enum, so each unit list
                    // must be in the same order as its enum.
                    UnitConverterResult2 = UnitConverter.WegConverter(value, (UnitConverter.Weg)valueFrom, (UnitConverter.Weg)valueTo);
                    break;

                case UnitConverter.UnitCategories.Flaeche:
                    UnitConverterResult2 = UnitConverter.FlaechenConverter(value, (UnitConverter.Flaeche)valueFrom, (UnitConverter.Flaeche)valueTo);
                    break;

                case UnitConverter.UnitCategories.Volumen:
                    UnitConverterResult2 = UnitConverter.VolumenConverter(value, (UnitConverter.Volumen)valueFrom, (UnitConverter.Volumen)valueTo);
                    break;

                case UnitConverter.UnitCategories.Geschwindigkeit:
                    UnitConverterResult2 = UnitConverter.GeschwindigkeitConverter(value, (UnitConverter.Geschwindigkeit)valueFrom, (UnitConverter.Geschwindigkeit)valueTo);
                    break;
            }

            if (errorInIF == true)
            {
                // SetTextWithoutNotify writes "Error" without raising the right field's change
                // event, so no conversion is triggered back the other way.
                IF_Einheiten_rechts.SetTextWithoutNotify("Error");
                return;
            }
        }
        else if (isIFSelected(IF_Einheiten_rechts) && changedIF == false) //conversion from right to left
        {
            if (IF_Einheiten_rechts.isFocused == true)
                UnitConverterResult2 = GetValue(IF_Einheiten_rechts).d;

            value = GetValue(IF_Einheiten_rechts).d;
            if (value == 0 && errorInIF == false)
            {
                UnitConverterResult1 = 0;
                IF_Einheiten_links.text = "0";
                return;
            }

            switch (current_unit_type_category)
            {
                case UnitConverter.UnitCategories.Strecke:
                    // The roles swap: the value is in the right unit (valueTo) and is converted to
                    // the left unit (valueFrom).
                    UnitConverterResult1 = UnitConverter.WegConverter(value, (UnitConverter.Weg)valueTo, (UnitConverter.Weg)valueFrom);
                    break;

                case UnitConverter.UnitCategories.Flaeche:
                    UnitConverterResult1 = UnitConverter.FlaechenConverter(value, (UnitConverter.Flaeche)valueTo, (UnitConverter.Flaeche)valueFrom);
                    break;

                case UnitConverter.UnitCategories.Volumen:
                    UnitConverterResult1 = UnitConverter.VolumenConverter(value, (UnitConverter.Volumen)valueTo, (UnitConverter.Volumen)valueFrom);
                    break;

                case UnitConverter.UnitCategories.Geschwindigkeit:
                    UnitConverterResult1 = UnitConverter.GeschwindigkeitConverter(value, (UnitConverter.Geschwindigkeit)valueTo, (UnitConverter.Geschwindigkeit)valueFrom);
                    break;
            }

            if (errorInIF == true)
            {
                IF_Einheiten_links.SetTextWithoutNotify("Error");
                return;
            }
        }

        InsertResultIntoIF();
    }

    /// <summary>
    /// Builds the unit options for the current category (read from the field) and gives both
    /// dropdowns the same list. The left dropdown selects the first unit and the right one the
    /// second, matching valueFrom 0 and valueTo 1.
    /// </summary>
    void setOptionsList(UnitConverter.UnitCategories current_unit_category)
    {
        List<TMP_Dropdown.OptionData> options = new List<TMP_Dropdown.OptionData>();
        options.Clear();

        //sorgt dafür das die richtigen Options angezeigt werden.
        switch (current_unit_type_category)
        {
            case UnitConverter.UnitCategories.Strecke:
                {
                    foreach (string s in UnitConverter.weg_string_array)
                    {
                        options.Add(new TMP_Dropdown.OptionData() { text = s });
                    }
                }
                break;

            case UnitConverter.UnitCategories.Flaeche:
                {
                    foreach (string s in UnitConverter.flaeche_string_array)
                    {
                        options.Add(new TMP_Dropdown.OptionData() { text = s });
                    }
                }
                break;

            case UnitConverter.UnitCategories.Volumen:
                {
                    foreach (string s in UnitConverter.volumen_string_array)
                    {
                        options.Add(new TMP_Dropdown.OptionData() { text = s });
                    }
                }
                break;

            case UnitConverter.UnitCategories.Geschwindigkeit:
                {
                    foreach (string s in UnitConverter.geschwindigkeit_string_array)
                    {
                        options.Add(new TMP_Dropdown.OptionData() { text = s });
                    }
                }
                break;
        }

        drop_Einheit_links.ClearOptions();
        drop_Einheit_links.AddOptions(options);
        drop_Einheit_links.value = 0;

        drop_Einheit_rechts.ClearOptions();
        drop_Einheit_rechts.AddOptions(options);
        drop_Einheit_rechts.value = 1;
    }

    /// <summary>
    /// Re-converts from the left field to the right, regardless of which field has focus.
    /// </summary>
    public void SwitchUnit()
    {
        ConvertUnits(true, true);
    }

    /// <summary>
    /// Swaps the stored raw values, shows both rounded to digits, then swaps the dropdown
    /// selections so each value stays beside its unit.
    /// </summary>
    public void SwapUnits()
    {
        (UnitConverterResult1, UnitConverterResult2) = (UnitConverterResult2, UnitConverterResult1);

        (IF_Einheiten_links.text, IF_Einheiten_rechts.text) = (Math.Round(UnitConverterResult1, digits).ToString(), Math.Round(UnitConverterResult2, digits).ToString());

        (drop_Einheit_links.value, drop_Einheit_rechts.value) = (drop_Einheit_rechts.value, drop_Einheit_links.value);
    }

    /// <summary>
    /// The dropdown index becomes the category. The unit indices reset to 0 and 1 before the forced
    /// conversion, and the unit lists are rebuilt for the new category afterwards.
    /// </summary>
    public void switchUnitTypeCategory (int drop_value)
    {
        current_unit_type_category = (UnitConverter.UnitCategories)drop_value;
        (valueFrom, valueTo) = (0, 1);
        ConvertUnits(true, true);

        drop_Einheit_links.value = 0;
        drop_Einheit_rechts.value = 1;

       setOptionsList(current_unit_type_category);
    }

    /// <summary>
    /// The flag identifies the field that raised the event: true for the left field and false for
    /// the right, matching the conditions in ConvertUnits.
    /// </summary>
    public void IF_OnValueChanged(bool changedIF)
    {
        ConvertUnits(changedIF, false);
    }

    /// <summary>
    /// Stores the decimal count in the settings so SetupUnitConverterScreen restores it later. It
    /// then redisplays the stored values with the new rounding without converting again.
    /// </summary>
    public void SliderDigits_OnValueChanged(float value)
    {
        digits = (int)slider_digits.value;
        txt_digits.text = digits.ToString();
        AccountManager.settings.calculator.decimals = digits;
        InsertResultIntoIF();
    }

    /// <summary>
    /// Dropdown index of the right-hand unit.
    /// </summary>
    public void setTo_Number(int to_number)
    {
        valueTo = to_number;
    }

    /// <summary>
    /// Dropdown index of the left-hand unit.
    /// </summary>
    public void setFrom_Number(int from_number)
    {
        valueFrom = from_number;
    }

    /// <summary>
    /// Rounds with Math.Round's default to-even rule. For example, 0.125 with 2 digits shows
    /// "0.12". A focused field is skipped so the text the user is typing is not overwritten.
    /// </summary>
    void InsertResultIntoIF()
    {
        if (IF_Einheiten_links.isFocused == false)
            IF_Einheiten_links.text = Math.Round(UnitConverterResult1, digits).ToString();
        if (IF_Einheiten_rechts.isFocused == false)
            IF_Einheiten_rechts.text = Math.Round(UnitConverterResult2, digits).ToString();
    }

    /// <summary>
    /// Sets the type first so that Clear empties and re-enables the linear panel's fields and
    /// resets givenValues.
    /// </summary>
    public void SetupLinFunktionenScreen()
    {
        currentCalculationType = CalculationTypes.LinFunktionen;
        Clear();
    }

    /// <summary>
    /// Same as for the linear panel, applied to the quadratic panel's coefficient and zero fields.
    /// </summary>
    public void SetupQuadrFunktionenScreen()
    {
        currentCalculationType = CalculationTypes.QuadrFunktion;
        Clear();
    }
}
