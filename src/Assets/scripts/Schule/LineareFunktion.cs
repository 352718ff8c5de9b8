/*
 * Models the line y = m·x + n with zero xo. It solves whichever of slope, intercept and zero is
 * missing from the other two, or from two points, in up to two passes. It then records whether the
 * line rises or falls. The constructor with arguments runs the calculation at once. The empty
 * constructor leaves everything null, so the properties must be set before calling
 * CalculateLineareFunktion. CalculateKoordinate maps an x to its y or a y to its x.
 */
using UnityEngine;
using static Calculator;
class LineareFunktion
{
    public Result m { get; set; }
    public Result n { get; set; }
    public Result xo { get; set; }
    public Punkt punkt1 { get; set; }
    public Punkt punkt2 { get; set; }
    public enum Monotonie
    {
        steigend = 0,
        fallend = 1
    }
    public Monotonie monotonie { get; set; }
    public LineareFunktion()
    {

    }
    public LineareFunktion(Result m, Result n, Result xo, Punkt p1, Punkt p2)
    {
        this.m = m;
        this.n = n;
        this.xo = xo;
        this.punkt1 = p1;
        this.punkt2 = p2;
        this.CalculateLineareFunktion();
    }
    public LineareFunktion CalculateLineareFunktion()
    {
        int i = 0;
        while (!m.hasValue || !n.hasValue || !xo.hasValue)
        {
            i++;
            if (i > 2)
            {
                break;
            }
            // The zero is recomputed whenever m and n are both known: m = 2 and n = −4 give xo =
            // 2.
            if (n.hasValue && m.hasValue)
            {
                xo = new Result(-n.d / m.d);
            }
            if (m.hasValue && xo.hasValue && !n.hasValue)
            {
                n = new Result(-m.d * xo.d);
            }
            if (xo.hasValue && n.hasValue && !m.hasValue)
            {
                m = new Result(-n.d / xo.d);
            }
            // Dereferences punkt1 on every pass that reaches here, so it must be set. Points (1,
            // 3) and (3, 7) give m = 4/2 = 2 and n = 3 − 2·1 = 1.
            if (punkt1.hasValue() && punkt2.hasValue() && !m.hasValue && !n.hasValue)
            {
                Result x = new Result(punkt1.X.d - punkt2.X.d);
                Result y = new Result(punkt1.Y.d - punkt2.Y.d);
                m = new Result(y.d / x.d);
                n = new Result(punkt1.Y.d - m.d * punkt1.X.d);
            }
        }
        // A slope of zero or less counts as fallend.
        if (m.d > 0)
        {
            monotonie = Monotonie.steigend;
        }
        else
        {
            monotonie = Monotonie.fallend;
        }
        return this;
    }
    /// <summary>
    /// With x true, wert is an x and y = m·x + n is returned; with x false, wert is a y and x = (y
    /// − n)/m. Without a value an empty Result comes back.
    /// </summary>
    public Result CalculateKoordinate(Result wert, bool x)
    {
        if (x && wert.hasValue)
        {
            return new Result(this.m.d * wert.d + this.n.d);
        }
        else if (!x && wert.hasValue)
        {
            return new Result((wert.d - this.n.d) / this.m.d);
        }
        return new Result();
    }
}
