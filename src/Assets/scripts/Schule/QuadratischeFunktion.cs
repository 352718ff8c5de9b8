/*
 * Works a parabola in both standard form a·x² + b·x + c and vertex form a·(x − d)² + e, converting
 * between the coefficients in up to two passes. It also finds the zeros xo1 and xo2 when the
 * vertex lies on the other side of the x-axis from the opening direction. The vertex is stored as
 * Hochpunkt or Tiefpunkt depending on the sign of a. If a is missing or zero at the end, it
 * becomes 1 and the whole calculation runs again. CalculateKoordinate evaluates y for an x or both
 * x values for a y.
 */
using System.Collections.Generic;
using static Calculator;
class QuadratischeFunktion
{
    public Result a { get; set; }
    public Result b { get; set; }
    public Result c { get; set; }
    public Result d { get; set; }
    public Result e { get; set; }
    public Result xo1 { get; set; }
    public Result xo2 { get; set; }
    public Punkt Punkt1 { get; set; }
    public Punkt Punkt2 { get; set; }
    public Punkt Punkt3 { get; set; }
    public enum Extrema
    {
        Hochpunkt = 0,
        Tiefpunkt = 1
    }
    public Dictionary<Extrema, Punkt> Extrempunkt { get; set; }

    public QuadratischeFunktion() { }

    public QuadratischeFunktion CalculateQuadratischeFunktion()
    {
        int i = 0;
        // Rebuilt on every call, so the rerun below replaces any vertex entry from the first run.
        Extrempunkt = new Dictionary<Extrema, Punkt>();
        while (!a.hasValue || !b.hasValue || !c.hasValue || !d.hasValue || !e.hasValue)
        {
            i++;
            if (i > 2)
            {
                break;
            }
            // b
            if (a.hasValue && d.hasValue && !b.hasValue)
            {
                // Expanding a·(x − d)² gives b = −2ad; a = 1 and d = 2 give b = −4.
                b = new Result(((-2) * a.d) * d.d);
            }

            // c
            if (a.hasValue && d.hasValue && e.hasValue && !c.hasValue)
            {
                // Constant term c = a·d² + e: a = 1, d = 2 and e = −1 give c = 3.
                c = new Result(a.d * (Sq(d.f).d) + (e.d));
            }

            // d

            if (a.hasValue && b.hasValue && !d.hasValue)
            {
                // Vertex x from standard form: a = 1 and b = −4 give d = 2.
                d = new Result(-b.d / (2 * a.d));
            }

            // e

            if (a.hasValue && c.hasValue && d.hasValue && !e.hasValue)
            {
                e = new Result(c.d - a.d * Sq(d.f).d);
            }

            //x0

            if (e.hasValue && e.d <= 0 && a.hasValue && a.d > 0 && d.hasValue)
            {
                xo1 = new Result(Sqrt((-e.f) / (a.f)).d + d.d);
                xo2 = new Result((-Sqrt((-e.f) / (a.f)).d) + d.d);
            }
            // When the parabola opens downward with the vertex at or above the axis, −e/a is still
            // ≥ 0, so the same formula applies.
            if (e.hasValue && e.d >= 0 && a.hasValue && a.d < 0 && d.hasValue)
            {
                xo1 = new Result(Sqrt((-e.f) / (a.f)).d + d.d);
                xo2 = new Result((-Sqrt((-e.f) / (a.f)).d) + d.d);
            }

            //Tief
            if (e.hasValue && d.hasValue && a.d > 0)
            {
                // The vertex (d, e) is a minimum when a > 0.
                Extrempunkt[Extrema.Tiefpunkt] = new Punkt(new Result(d.d), e);
            }

            //Hoch
            if (e.hasValue && d.hasValue && a.d < 0)
            {
                Extrempunkt[Extrema.Hochpunkt] = new Punkt(new Result(d.d), e);
            }
        }
        // Setting a to 1 before rerunning means the second call does not come back here again.
        if (!a.hasValue || a.d == 0)
        {
            a = new Result(1);
            this.CalculateQuadratischeFunktion();
        }

        return this;
    }
    public (Result, Result) CalculateKoordinate(Result wert, bool x)
    {
        if (x && wert.hasValue)
        {
            return ((new Result(a.d * Sq(wert.f).d + b.d * wert.d + c.d)), new Result());
        }
        else if (!x && wert.hasValue)
        {
            // Inverts y = ax² + bx + c as x = −b/(2a) ± √((b/2a)² + (y − c)/a). For a = 1, b = −4,
            // c = 3 and y = 3 this is 2 ± 2, so 0 and 4, each passed to Round with 3.
            Result left = new Result(-b.d / (2 * a.d));
            Result right = new Result(Sq(b.f / (2 * a.f)).d + ((wert.d / a.d) - (c.d / a.d)));
            Result right2 = Sqrt(right.f);
            return (Round((left.f - right2.f), 3), Round((left.f + right2.f), 3));
        }
        return (new Result(), new Result());
    }
}
