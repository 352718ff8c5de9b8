/*
 * Drives the calculator screens through App commands and compares the shown texts, joined with |,
 * against worked results. The screens covered are the expression calculator, the geometry input
 * groups, linear and quadratic functions, the unit converter and the help PDFs.
 */
using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

public class CalculatorScreenTests
{
    /// <summary>
    /// Command prefixes: each test appends a CalculationManager method name, and Build takes the
    /// index of the screen to build as its argument.
    /// </summary>
    const string M = "call CalculationManager.", Build = M + "BuildCalculationInputGroup ", Calc = M + "Calculate", Clear = M + "Clear";
    readonly App app;
    readonly CalculationManager c;

    public CalculatorScreenTests()
    {
        // xUnit creates a new instance per test, so every test gets its own App started in
        // English, which the expected labels rely on.
        c = (app = new App(s => s.userdata.language = AccountManager.Languages.english).Start()).Calculation;
    }

    /// <summary>
    /// Input fields are read by their text and anything else as TMP_Text. An empty field leaves an
    /// empty slot between the separators.
    /// </summary>
    static string T(params Component[] shown) => string.Join("|", shown.Select(x => x is TMP_InputField f ? f.text : ((TMP_Text)x).text));

    string Inputs() => T(c.calculationInputGroup.GetComponentsInChildren<TMP_InputField>());

    [Fact]
    public void ExpressionCalculator()
    {
        // The open bracket is closed automatically, and the live result is 2+3*4 = 14.
        app.Run("type IF_CalculatorInput 2+3*(4");
        Assert.Equal("2+3*(4)|14", T(c.IF_CalculatorInput, c.txt_CalculatorResult));
        app.Run("type IF_CalculatorInput +");
        Assert.Equal(Color.red, c.txt_CalculatorResult.color);
        app.Run("set IF_CalculatorInput");
        Assert.Equal("", c.txt_CalculatorResult.text);
        // Autocompletion inserts pow with its x;n placeholders. With variable insertion off only
        // the brackets are added, and with autocompletion off a typed bracket stays open.
        app.Run("type IF_CalculatorInput 1+pow");
        Assert.Equal("1+pow(x;n)", c.IF_CalculatorInput.text);
        app.Run("set toggle_insertVariables false", "set IF_CalculatorInput", "type IF_CalculatorInput round");
        Assert.Equal("round()", c.IF_CalculatorInput.text);
        app.Run("set toggle_autoCompletion false", "set IF_CalculatorInput", "type IF_CalculatorInput (");
        Assert.Equal("(", c.IF_CalculatorInput.text);

        // Equals moves the result into the input, empties the result text and stores the value in
        // Calculator.Ans.
        app.Run("set IF_CalculatorInput", "type IF_CalculatorInput 6*7", M + "Calculator_OnEquals");
        Assert.Equal("42||42", T(c.IF_CalculatorInput, c.txt_CalculatorResult) + "|" + Calculator.Ans.s);
        // The caret moves put + between the digits of 42 and ans at the end, so the input reads
        // 4+242 and the result 246.
        app.Run(M + "CalculatorInputMove true", M + "InsertExpression +", M + "CalculatorInputMove false", M + "InsertExpression ans");
        Assert.Equal("4+242|246", T(c.IF_CalculatorInput, c.txt_CalculatorResult));
        app.Run(M + "InsertExpression backspace");
        Assert.Equal("4+24|28", T(c.IF_CalculatorInput, c.txt_CalculatorResult));
        // rand appends 0 or 1, possibly with decimals, so only the pattern is checked.
        app.Run(M + "InsertExpression rand");
        Assert.Matches(@"^4\+24[01](\.\d+)?$", c.IF_CalculatorInput.text);

        // SetCalculatorMode switches to radians, so sin(90) is taken as 90 radians. modeRadian is
        // static and is set back to degrees so later tests are unaffected.
        app.Run("set IF_CalculatorInput sin(90)", M + "SetCalculatorMode");
        Calculator.modeRadian = false;
        Assert.Equal("RAD|0.8939967", T(c.txt_CalculatorMode, c.txt_CalculatorResult));
    }

    [Fact]
    public void CopyPasteClear_OnTheFieldUnderThePointer()
    {
        // Shortcuts act on the field under the pointer, but pointing alone does not paste into the
        // unit field; it must also be selected. The pasted 7*6 is then converted as 42 mm = 4.2
        // cm.
        app.Run("type IF_CalculatorInput 7*6", "point IF_CalculatorInput", "key LeftControl C");
        Assert.Equal("7*6", Calculator.zwischenablage.s);
        app.Run("point IF_Einheiten_links", "key LeftControl V");
        Assert.Equal("0", c.IF_Einheiten_links.text);
        app.Run("select IF_Einheiten_links", "key LeftControl V");
        Assert.Equal("7*6|4.2", T(c.IF_Einheiten_links, c.IF_Einheiten_rechts));
        app.Run("point IF_CalculatorInput", "key LeftControl Delete");
        Assert.Equal("|", T(c.IF_CalculatorInput, c.txt_CalculatorResult));
    }

    [Fact]
    public void TriangleCircleCylinder()
    {
        // Screen 1 takes a=3 and b=4. The eleven fields read a, b, c, the three angles, h, area,
        // perimeter, then b²/c = 3.2 and a²/c = 1.8.
        app.Run(Build + "1", "type calculationInputGroup/0 3", "type calculationInputGroup/1 4", Calc);
        Assert.Equal("Triangle|<sm><size=30>Side</size></sm> a", T(c.calculationScreenTitle, app.scene.Find<TMP_Text>("calculationInputGroup/0/label")));
        Assert.Equal("3|4|5|36.87|53.13|90|2.4|6|12|3.2|1.8", Inputs());
        // With a=6: c = √52 = 7.211, h = 24/7.211 = 3.328, area 12, 16/7.211 = 2.219 and 36/7.211
        // = 4.992.
        app.Run("set calculationInputGroup/0 6", Calc);
        Assert.Equal("6|4|7.211|56.31|33.69|90|3.328|12|17.211|2.219|4.992", Inputs());
        // Choosing a as hypotenuse moves the 90° to alpha and empties gamma without recomputing
        // the other fields.
        app.Run("click calculationInputGroup/11/Toggle_Hypotenuse_a");
        Assert.Equal("6|4|7.211|90|33.69||3.328|12|17.211|2.219|4.992", Inputs());
        // After Clear, typing 90 into the beta field selects b as hypotenuse.
        app.Run(Clear, "type calculationInputGroup/4 90");
        Assert.Equal("||||90||||||", Inputs());
        Assert.True(app.scene.Find<UnityEngine.UI.Toggle>("calculationInputGroup/11/Toggle_Hypotenuse_b").isOn);

        c.calculationInputGroup.position = new Vector3(100, 50, 0);
        // Radius 2 gives diameter 4, and both circumference and area are 4π = 12.566; the four
        // trailing fields stay 0.
        app.Run(Build + "2", "type calculationInputGroup/0 2", Calc);
        Assert.Equal("(500, -25, 0)", c.calculationInputGroup.GetChild(3).position.ToString());
        Assert.Equal("Circle|2|4|12.566|12.566|0|0|0|0", c.calculationScreenTitle.text + "|" + Inputs());
        app.Run("set calculationInputGroup/0 1", Calc);
        Assert.Equal("1|2|6.283|3.142|0|0|0|0", Inputs());
        app.Run(Clear);
        Assert.Equal("|||||||", Inputs());

        // For the cylinder, field 5 is radius 2 and field 2 is height 3. Volume and lateral area
        // are both 12π = 37.699, base 4π = 12.566 and surface 20π = 62.832; radius 1 gives 3π, 6π,
        // π and 8π.
        app.Run(Build + "5", "type calculationInputGroup/5 2", "type calculationInputGroup/2 3", Calc);
        Assert.Equal("Cylinder|37.699|37.699|3|12.566|62.832|2", c.calculationScreenTitle.text + "|" + Inputs());
        app.Run("set calculationInputGroup/5 1", Calc);
        Assert.Equal("9.425|18.85|3|3.142|25.133|1", Inputs());
        app.Run(Clear);
        Assert.Equal("|||||", Inputs());
    }

    [Fact]
    public void Cone()
    {
        // A cone with r=3 and h=4 has s=5, base 9π, lateral 15π, surface 24π and volume 12π.
        app.Run(Build + "6", "type calculationInputGroup/0 3", "type calculationInputGroup/1 4", Calc);
        Assert.Equal("Cone|<sm><size=30>Slant height</size></sm> s", T(c.calculationScreenTitle, app.scene.Find<TMP_Text>("calculationInputGroup/2/label")));
        Assert.Equal("3|4|5|28.274|47.124|75.398|37.699", Inputs());
        app.Run("set calculationInputGroup/0 6", "set calculationInputGroup/1 8", Calc);
        Assert.Equal("6|8|10|113.097|188.496|301.593|301.593", Inputs());
        app.Run(Clear);
        Assert.Equal("||||||", Inputs());
        // Given r and the surface 24π, typed with the π sign, the cone is solved back to h=4 and
        // s=5.
        app.Run("type calculationInputGroup/0 3", "type calculationInputGroup/5 24π", Calc);
        Assert.Equal("3|4|5|28.274|47.124|75.398|37.699", Inputs());
    }

    [Fact]
    public void LinearFunction()
    {
        // Slope 2 and intercept -4 give a zero at 2 and a rising line. Typing x1=3 then gives y1 =
        // 2, and y2=10 gives x2 = 7.
        app.Run(M + "SetupLinFunktionenScreen", "type IF_anstieg 2", "type IF_achsenabschnitt -4", Calc);
        Assert.Equal("2|steigend", T(c.IF_nullstelleLinF, c.txt_monotonie));
        app.Run("type IF_x1LinF 3", "type IF_y2LinF 10");
        Assert.Equal("2|7", T(c.IF_y1LinF, c.IF_x2LinF));
        // Points (1,5) and (3,1) give slope -2, intercept 7 and zero 3.5, falling; after Clear,
        // zero 2 with slope 3 gives intercept -6.
        app.Run(M + "SetupLinFunktionenScreen", "type IF_x1LinF 1", "type IF_y1LinF 5", "type IF_x2LinF 3", "type IF_y2LinF 1", Calc);
        Assert.Equal("-2|7|3.5|fallend", T(c.IF_anstieg, c.IF_achsenabschnitt, c.IF_nullstelleLinF, c.txt_monotonie));
        app.Run(Clear, "type IF_nullstelleLinF 2", "type IF_anstieg 3", Calc);
        Assert.Equal("-6", c.IF_achsenabschnitt.text);
    }

    [Fact]
    public void QuadraticFunction()
    {
        // For x²-4x+3 the vertex is (2,-1) and the roots are 3 and 1. x1=5 gives y1=8, and y2=8
        // gives both x values, -1 and 5.
        app.Run(M + "SetupQuadrFunktionenScreen", "type IF_StreckungQuadrAllg 1", "type IF_bQuadr -4", "type IF_cQuadr 3", Calc);
        Assert.Equal("2|-1|3|1|für <b>x < 2</b> m.f.\nfür <b>x > 2</b> m.s.", T(c.IF_dQuadr, c.IF_eQuadr, c.IF_Nullstelle1Quadr, c.IF_Nullstelle2Quadr, c.txt_montonieQuadr));
        app.Run("type IF_x1QuadrF 5", "type IF_y2QuadrF 8");
        Assert.Equal("8|-1; 5", T(c.IF_y1QuadrF, c.IF_x2QuadrF));
        // The vertex form -2(x-1)²+8 expands to -2x²+4x+6 with roots 3 and -1; the downward
        // opening swaps the monotony words.
        app.Run(M + "SetupQuadrFunktionenScreen", "type IF_StreckungQuadrScheitelpunkt -2", "type IF_dQuadr 1", "type IF_eQuadr 8", Calc);
        Assert.Equal("-2|4|6|3|-1|für <b>x < 1</b> m.s.\nfür <b>x > 1</b> m.f.", T(c.IF_StreckungQuadrAllg, c.IF_bQuadr, c.IF_cQuadr, c.IF_Nullstelle1Quadr, c.IF_Nullstelle2Quadr, c.txt_montonieQuadr));
        // Mixing forms: a=1, b=-2 and e=-4 give d = 1 and c = -4 + 1 = -3.
        app.Run(M + "SetupQuadrFunktionenScreen", "type IF_StreckungQuadrAllg 1", "type IF_bQuadr -2", "type IF_eQuadr -4", Calc);
        Assert.Equal("-3|1|3|-1|für <b>x < 1</b> m.f.\nfür <b>x > 1</b> m.s.", T(c.IF_cQuadr, c.IF_dQuadr, c.IF_Nullstelle1Quadr, c.IF_Nullstelle2Quadr, c.txt_montonieQuadr));
        // d and e are passed as Results without a value so they get computed. With a > 0 the
        // extremum is a Tiefpunkt at x = 2.
        var q = new QuadratischeFunktion { a = new Result(1), b = new Result(-4), c = new Result(3), d = new Result(), e = new Result() }.CalculateQuadratischeFunktion();
        Assert.Equal(2, q.Extrempunkt[QuadratischeFunktion.Extrema.Tiefpunkt].X.d);
    }

    [Fact]
    public void UnitConverter()
    {
        string Unit(TMP_Dropdown d) => d.options[d.value].text;
        string Shown() => $"{c.IF_Einheiten_links.text} {Unit(c.drop_Einheit_links)} = {c.IF_Einheiten_rechts.text} {Unit(c.drop_Einheit_rechts)}";
        Assert.Equal("Strecke|Fläche|Volumen|Geschwindigkeit", string.Join("|", c.drop_Einheiten_Kategorien.options.Select(o => o.text)));
        // The selected field is the source: 1234 mm converts to 123.4 cm, and editing the right
        // field to 5 cm rewrites the left one to 50 mm.
        app.Run("select IF_Einheiten_links", "set IF_Einheiten_links 1234");
        Assert.Equal("1234 mm = 123.4 cm", Shown());
        app.Run("select IF_Einheiten_rechts", "set IF_Einheiten_rechts 5");
        Assert.Equal("50 mm = 5 cm", Shown());
        app.Run("select drop_Einheit_rechts", "set drop_Einheit_rechts 3");
        Assert.Equal("50 mm = 0.05 m", Shown());
        app.Run(M + "SwapUnits");
        Assert.Equal("0.05 m = 50 mm", Shown());
        // Category 3 keeps the numbers with new units, so 0.05 m/s × 3.6 = 0.18 km/h. With one
        // digit, 1.234 shows as 1.2 and 4.4424 as 4.4.
        app.Run("set drop_Einheiten_Kategorien 3");
        Assert.Equal("0.05 m/s = 0.18 km/h", Shown());
        app.Run("select IF_Einheiten_links", "set IF_Einheiten_links 1.234", "select slider_digits", "set slider_digits 1");
        Assert.Equal("1.2 m/s = 4.4 km/h", Shown());
        // Returning to category 0 resets the units to mm and cm and recomputes 25 from 250.
        app.Run("set drop_Einheiten_Kategorien 2", "set drop_Einheit_links 5", "set drop_Einheit_rechts 6", "select IF_Einheiten_links", "set IF_Einheiten_links 250", "set drop_Einheiten_Kategorien 0");
        Assert.Equal("250 mm = 25 cm", Shown());
        // An unparsable right value makes the left field show Error.
        app.Run("select IF_Einheiten_rechts", "set IF_Einheiten_rechts 5+");
        Assert.Equal("Error mm = 5+ cm", Shown());
    }

    [Fact]
    public void HelpPdfs_AreWhereShowPdfOpensThem()
    {
        TextWriter console = Console.Out, opened = new StringWriter();
        Console.SetOut(opened);
        app.Run("call PDFManager.showPDF 0", "call PDFManager.showPDF 1");
        Console.SetOut(console);
        string[] files = opened.ToString().Split('\n').Where(l => l.StartsWith("OpenURL")).Select(l => l.Trim().Replace("OpenURL: " + app.dataPath, "")).ToArray();
        Assert.Equal(new[] { "/PDF/DreieckPDF.pdf", "/PDF/LineareFunktionen.pdf" }, files);
        // Each opened path must exist under the built example's data folder and start with the
        // %PDF- header.
        Assert.All(files, f => Assert.StartsWith("%PDF-", File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../example/bin/Debug/net48/SchoolApp_Data") + f)));
    }
}
