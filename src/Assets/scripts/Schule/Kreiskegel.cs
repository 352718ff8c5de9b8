/*
 * Fills in right circular cone values from the known ones: radius, height, slant height s, base
 * area, lateral area Am, total surface Ao and volume. It uses its own loop of at most two passes
 * instead of Kreis's solver. Each pass tries r first, then s, h, A, Am, Ao and V. A value found
 * late in one pass can therefore only help earlier formulas in the next pass. Anything still unset
 * after two passes stays unset.
 */
using System;
using static Calculator;
class Kreiskegel : Körper
{
    public Result s { get; set; }
    public Result Am { get; set; }
    public Kreiskegel CalculateKreiskegel()
    {
        int i = 0;
        while (!r.hasValue || !V.hasValue || !h.hasValue || !s.hasValue || !A.hasValue || !Am.hasValue || !Ao.hasValue)
        {
            i++;
            // i reaches 1 and 2 for the two passes; the third check breaks.
            if (i > 2)
            {
                break;
            }
            //r
            if (!r.hasValue && A.hasValue)
            {
                r = new Result(Math.Sqrt(A.f / Math.PI));
            }
            if (!r.hasValue && s.hasValue && h.hasValue)
            {
                // Pythagoras on the cone's side triangle: s = 5 and h = 4 give r = 3.
                r = new Result(Math.Sqrt(s.f * s.f - h.f * h.f));
            }
            if (!r.hasValue && Am.hasValue && s.hasValue)
            {
                r = new Result(Am.f / (Math.PI * s.f));
            }
            if (!r.hasValue && V.hasValue && h.hasValue)
            {
                r = new Result(Math.Sqrt(3 * V.f / (Math.PI * h.f)));
            }
            // s
            if (!s.hasValue && r.hasValue && h.hasValue)
            {
                s = new Result(Math.Sqrt(r.f * r.f + h.f * h.f));
            }
            if (!s.hasValue && Am.hasValue && r.hasValue)
            {
                s = new Result(Am.f / (Math.PI * r.f));
            }
            // h
            if (!h.hasValue && s.hasValue && r.hasValue)
            {
                h = new Result(Math.Sqrt(s.f * s.f - r.f * r.f));
            }
            if (!h.hasValue && V.hasValue && r.hasValue)
            {
                h = new Result(3 * V.f / (Math.PI * r.f * r.f));
            }
            // A
            if (!A.hasValue && r.hasValue)
            {
                A = new Result(Math.PI * r.f * r.f);
            }
            // Am
            if (!Am.hasValue && r.hasValue && s.hasValue)
            {
                Am = new Result(Math.PI * r.f * s.f);
            }
            // Lateral area as total surface minus base, for when r or s is still unknown.
            if (!Am.hasValue && Ao.hasValue && A.hasValue)
            {
                Am = new Result(Ao.f - A.f);
            }
            // Ao
            if (!Ao.hasValue && A.hasValue && Am.hasValue)
            {
                // Ao = A + Am; with r = 3 and s = 5, A ≈ 28.27, Am ≈ 47.12 and Ao ≈ 75.40.
                Ao = new Result(A.f + Am.f);
            }
            // V
            if (!V.hasValue && r.hasValue && h.hasValue)
            {
                // A cone holds a third of the cylinder: r = 3 and h = 4 give V ≈ 37.70.
                V = new Result(Math.PI * r.f * r.f * h.f / 3);
            }
        }
        return this;
    }
}
