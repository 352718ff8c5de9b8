/*
 * Evaluates the calculator's typed expressions with a small recursive-descent parser and wraps
 * every outcome in Result, which holds a number, a text or nothing. Calculate runs the parser over
 * the whole input. It turns any failure, including leftover characters or a NaN value, into an
 * empty Result and sets CalculationManager.errorInIF. The parser's levels run from Expression for
 * + and -, through Term, Unary and Power, down to Primary for numbers, brackets, constants and
 * named functions. Ans and modeRadian are static state the parser reads, so changing them affects
 * every later evaluation.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

public static class Calculator
{
    /// <summary>
    /// Read by the parser for the name ans; starts at zero.
    /// </summary>
    public static Result Ans = new Result(0f);
    public static Result zwischenablage = new Result();
    /// <summary>
    /// false means trigonometric arguments are taken in degrees.
    /// </summary>
    public static bool modeRadian = false;

    static readonly System.Random random = new System.Random();

    public static Result Sq(float x)
    {
        // The product is computed in double, so squares beyond float range, such as 1e20 squared,
        // stay finite.
        return new Result((double)x * x);
    }

    public static Result Sqrt(float x)
    {
        return new Result(Math.Sqrt(x));
    }

    public static Result Round(float x, int decimals)
    {
        return new Result(RoundDecimals(x, decimals));
    }

    /// <summary>
    /// Bounds given in either order are swapped. For whole numbers the range shrinks to the
    /// integers inside it: 1.5 to 3.2 gives 2 or 3, while 1.2 to 1.8 contains no integer and gives
    /// an empty Result.
    /// </summary>
    public static Result Random(double min, double max, bool wholeNumbers)
    {
        if (min > max)
        {
            (min, max) = (max, min);
        }
        if (wholeNumbers)
        {
            int low = (int)Math.Ceiling(min), high = (int)Math.Floor(max);
            // high + 1 is passed because the upper bound of Next is exclusive.
            return high < low ? new Result() : new Result((double)random.Next(low, high + 1));
        }
        return new Result(min + random.NextDouble() * (max - min));
    }

    public static Result Calculate(string expression)
    {
        try
        {
            Parser parser = new Parser(expression ?? string.Empty);
            double value = parser.Expression();
            // Trailing input, such as the ) in 2), counts as an error, and so does a NaN such as
            // sqrt(-1); infinities pass.
            if (!parser.AtEnd || double.IsNaN(value))
            {
                throw new FormatException();
            }
            return new Result(value);
        }
        catch (Exception)
        {
            CalculationManager.errorInIF = true;
            return new Result();
        }
    }

    static double RoundDecimals(double x, int decimals)
    {
        // Decimals are clamped to 0 through 15, the range Math.Round accepts. Halves round away
        // from zero, so 2.5 gives 3.
        return Math.Round(x, Math.Max(0, Math.Min(15, decimals)), MidpointRounding.AwayFromZero);
    }

    static double Trig(Func<double, double> function, double x)
    {
        // Rounding to 15 places removes floating-point noise: in degree mode sin 30 gives exactly
        // 0.5 and cos 90 gives 0.
        return Math.Round(function(modeRadian ? x : x * Math.PI / 180), 15);
    }

    static double Function(string name, List<double> args)
    {
        double x = args[0];
        switch (name)
        {
            case "pow" when args.Count == 2:
                return Math.Pow(x, args[1]);
            case "log" when args.Count <= 2:
                // With two arguments the first one is the base, so log(2;8) is 3.
                return args.Count == 1 ? Math.Log10(x) : Math.Log(args[1], x);
            case "rand": case "random": case "rnd": case "rndm":
                if (args.Count == 2) return Random(x, args[1], true).d;
                break;
            case "round": case "≈":
                if (args.Count <= 2) return RoundDecimals(x, args.Count == 2 ? (int)args[1] : 0);
                break;
            case "sin" when args.Count == 1:
                return Trig(Math.Sin, x);
            case "cos" when args.Count == 1:
                return Trig(Math.Cos, x);
            case "tan" when args.Count == 1:
                double cos = Trig(Math.Cos, x);
                // In degree mode tan 90 meets a cosine of 0 after rounding and returns positive
                // infinity rather than a huge number.
                return cos == 0 ? double.PositiveInfinity : Math.Round(Trig(Math.Sin, x) / cos, 15);
            case "sqrt": case "rt": case "wurzel": case "squareroot": case "root": case "√":
                if (args.Count == 1) return Math.Sqrt(x);
                break;
            case "sq": case "square": case "quad": case "quadtrat":
                if (args.Count == 1) return x * x;
                break;
        }
        // Reached for unknown names and wrong argument counts; Calculate turns this into the error
        // state.
        throw new FormatException(name);
    }

    class Parser
    {
        readonly string text;
        int pos;

        public Parser(string text)
        {
            this.text = text;
        }

        /// <summary>
        /// Peek skips whitespace, so trailing spaces still count as the end.
        /// </summary>
        public bool AtEnd => Peek() == '\0';

        char Peek()
        {
            while (pos < text.Length && char.IsWhiteSpace(text[pos]))
            {
                pos++;
            }
            return pos < text.Length ? text[pos] : '\0';
        }

        bool Accept(char c)
        {
            if (Peek() != c)
            {
                return false;
            }
            pos++;
            return true;
        }

        void Expect(char c)
        {
            if (!Accept(c))
            {
                throw new FormatException();
            }
        }

        /// <summary>
        /// π, √ and ≈ are accepted as names, so they can stand alone or be followed by an argument
        /// without brackets.
        /// </summary>
        static bool IsNameStart(char c) => char.IsLetter(c) || c == 'π' || c == '√' || c == '≈';

        public double Expression()
        {
            double value = Term();
            while (true)
            {
                if (Accept('+')) value += Term();
                else if (Accept('-')) value -= Term();
                else return value;
            }
        }

        double Term()
        {
            double value = Unary();
            while (true)
            {
                // Besides * and /, a name or ( right after a value means implicit multiplication:
                // 2π gives 2·π and 3(4) gives 12.
                if (Accept('*')) value *= Unary();
                else if (Accept('/')) value /= Unary();
                else if (IsNameStart(Peek()) || Peek() == '(') value *= Power();
                else return value;
            }
        }

        double Unary()
        {
            // Minus binds more loosely than ^, so -2^2 is -4.
            if (Accept('-')) return -Unary();
            if (Accept('+')) return Unary();
            return Power();
        }

        double Power()
        {
            double value = Primary();
            // The exponent is parsed through Unary, which calls Power again, so ^ groups to the
            // right: 2^3^2 is 2^9 = 512, and 2^-1 is 0.5.
            return Accept('^') ? Math.Pow(value, Unary()) : value;
        }

        double Primary()
        {
            char c = Peek();
            if (Accept('('))
            {
                double value = Expression();
                Expect(')');
                return value;
            }
            // A leading comma or dot also starts a number, since both act as the decimal
            // separator.
            if (char.IsDigit(c) || c == '.' || c == ',')
            {
                return Number();
            }
            if (!IsNameStart(c))
            {
                throw new FormatException();
            }

            string name = Name();
            // Constants are checked before function dispatch, so pi and ans take no argument.
            if (name == "π" || name == "pi") return Math.PI;
            if (name == "ans") return Calculator.Ans.d;

            List<double> args = new List<double>();
            // Arguments are separated by ; because , is a decimal separator.
            if (Accept('('))
            {
                do
                {
                    args.Add(Expression());
                }
                while (Accept(';'));
                Expect(')');
            }
            else
            {
                // Without brackets the argument is a single Unary, so sin 30 + 1 is sin(30) plus
                // 1, and sqrt -4 receives -4.
                args.Add(Unary());
            }
            return Function(name, args);
        }

        string Name()
        {
            int start = pos;
            // The symbols are one character each, and letter names stop before a π, so 2ππ reads
            // as 2·π·π.
            if (text[pos] == 'π' || text[pos] == '√' || text[pos] == '≈')
            {
                pos++;
            }
            else
            {
                while (pos < text.Length && char.IsLetter(text[pos]) && text[pos] != 'π')
                {
                    pos++;
                }
            }
            // Lowercased, so SIN and Sin reach the same function.
            return text.Substring(start, pos - start).ToLowerInvariant();
        }

        double Number()
        {
            int start = pos;
            while (pos < text.Length && (char.IsDigit(text[pos]) || text[pos] == '.' || text[pos] == ','))
            {
                pos++;
            }
            // An e counts as an exponent only when digits follow it, optionally after a sign: 1e3
            // is 1000 and 2e-1 is 0.2.
            if (pos < text.Length && (text[pos] == 'E' || text[pos] == 'e'))
            {
                int exponent = pos + 1;
                if (exponent < text.Length && (text[exponent] == '+' || text[exponent] == '-'))
                {
                    exponent++;
                }
                if (exponent < text.Length && char.IsDigit(text[exponent]))
                {
                    pos = exponent;
                    while (pos < text.Length && char.IsDigit(text[pos]))
                    {
                        pos++;
                    }
                }
            }
            // Commas become dots, so 1,5 is 1.5; a second separator, as in 1.2.3, makes Parse
            // throw.
            string number = text.Substring(start, pos - start).Replace(',', '.');
            return double.Parse(number, NumberStyles.Float, CultureInfo.InvariantCulture);
        }
    }
}

/// <summary>
/// Holds either nothing, a number or a text. hasValue is false only for the empty constructor or
/// for text that does not parse as a number.
/// </summary>
public class Result
{
    readonly double value;
    readonly string text;

    public bool hasValue { get; }
    public double d => value;
    public float f => (float)value;
    /// <summary>
    /// Math.Round rounds halves to even by default, so 2.5 gives 2 and 3.5 gives 4.
    /// </summary>
    public int i => (int)Math.Round(value);

    /// <summary>
    /// Text given to the constructor is returned as typed and never reformatted. Numbers are
    /// rounded to the user's decimals setting once settings are loaded: 3.14159 with decimals 3
    /// gives 3.142.
    /// </summary>
    public string s
    {
        get
        {
            if (text != null) return text;
            if (!hasValue) return string.Empty;
            AccountManager.Settings settings = AccountManager.settings;
            return settings?.calculator == null ? value.ToString() : Math.Round(value, Math.Max(0, Math.Min(15, settings.calculator.decimals)), MidpointRounding.AwayFromZero).ToString();
        }
    }

    public Result()
    {
    }

    public Result(float value) : this((double)value)
    {
    }

    public Result(double value)
    {
        this.value = value;
        hasValue = true;
    }

    public Result(string value)
    {
        text = value ?? string.Empty;
        // Trims the text and accepts a comma as the decimal separator, so a padded 1,5 gets the
        // value 1.5 while s still returns the original text; null becomes empty text with no
        // value.
        hasValue = double.TryParse(text.Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out this.value);
    }

    public override string ToString() => s;
}
