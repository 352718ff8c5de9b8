/*
 * Derives right circular cylinder values from known ones in up to two passes, trying r, then h, A,
 * Am, Ao and V in that order. It declares its own V, Ao, Am and h on top of Kreis. The loop
 * condition does not include r, so the loop can stop once the other five are set.
 */
using System;
using UnityEngine;
using static Calculator;
class Kreiszylinder : Kreis
{
    public Result V { get; set; }
    public Result Ao { get; set; }
    public Result Am { get; set; }
    public Result h { get; set; }
    public Kreiszylinder CalculateKreiszylinder()
    {
        int i = 0;
        while (!V.hasValue || !A.hasValue || !Ao.hasValue || !Am.hasValue || !h.hasValue)
        {
            i++;
            if (i > 2)
            {
                break;
            }
            //r
            if (!r.hasValue && A.hasValue)
            {
                r = new Result(Math.Sqrt(A.f / Math.PI));
            }
            if (!r.hasValue && Am.hasValue && h.hasValue)
            {
                // Lateral area is 2πrh, solved here for r.
                r = new Result(Am.f / (2 * Math.PI * h.f));
            }
            if (!r.hasValue && V.hasValue && h.hasValue)
            {
                r = new Result(Math.Sqrt(V.f / (h.f * Math.PI)));
            }
            // h
            if (!h.hasValue && Am.hasValue && r.hasValue)
            {
                h = new Result(Am.f / (2 * Math.PI * r.f));
            }
            if (!h.hasValue && V.hasValue && r.hasValue)
            {
                h = new Result(V.f / (Math.PI * r.f * r.f));
            }
            // A
            if (!A.hasValue && r.hasValue)
            {
                A = new Result(Math.PI * r.f * r.f);
            }
            // Am
            if (!Am.hasValue && r.hasValue && h.hasValue)
            {
                Am = new Result(2 * Math.PI * r.f * h.f);
            }
            // Ao
            if (!Ao.hasValue && r.hasValue && h.hasValue)
            {
                // Two bases plus lateral area, 2πr(r + h): r = 2 and h = 5 give about 87.96.
                Ao = new Result(2 * Math.PI * r.f * (r.f + h.f));
            }
            // V
            if (!V.hasValue && r.hasValue && h.hasValue)
            {
                // Volume is base area times height: r = 2 and h = 5 give about 62.83.
                V = new Result(Math.PI * r.f * r.f * h.f);
            }
        }
        return this;
    }
}
