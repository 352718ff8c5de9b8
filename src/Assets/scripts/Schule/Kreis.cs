/*
 * Solves a circle and a circular sector by repeatedly filling unknown Result values from known
 * ones, until all eight have values or 51 passes have run. The radius r is the hub. It is derived
 * first from circumference, diameter, area, sector area, arc length with angle, or x with arc
 * length. Then d, u, A and the sector values follow from r. When no angle, sector area or arc
 * length is known, zero fallbacks fill the sector fields. Kreiszylinder and Körper inherit these
 * properties.
 */
using UnityEngine;
using System;
using static Calculator;
using TMPro;
class Kreis
{
    public Result r { get; set; }
    public Result d { get; set; }
    public Result u { get; set; }
    public Result A { get; set; }
    public Result balpha { get; set; }
    public Result Aalpha { get; set; }
    public Result alpha { get; set; }
    public Result x { get; set; }
    /// <summary>
    /// Works on this instance's properties, not on the cir argument, and returns this so calls can
    /// be chained.
    /// </summary>
    public Kreis CalculateCircle(Kreis cir)
    {
        int i = 0;
        while (!r.hasValue || !d.hasValue || !u.hasValue || !A.hasValue || !balpha.hasValue || !Aalpha.hasValue || !alpha.hasValue || !x.hasValue)
        {
            // The check comes before the increment, so passes run for i = 0 to 50 and any value
            // still unset after that stays unset.
            if (i > 50)
            {
                break;
            }
            i++;
            try
            {
                //Kreis.r, d, u, A, balpha, Aalpha, alpha, x
                if (!r.hasValue)
                {
                    Debug.Log(u);
                    // Later checks overwrite earlier ones, so with several inputs the last
                    // matching formula decides r; for example x with balpha wins over u.
                    if (u.hasValue)
                    {
                        r = new (u.f / (2 * Mathf.PI));
                    }
                    if (d.hasValue)
                    {
                        r = new (d.f / 2);
                    }
                    if (balpha.hasValue && alpha.hasValue)
                    {
                        // alpha is in degrees: arc b = r·π·alpha/180, solved here for r.
                        r = new (180 * balpha.f / (alpha.f * Mathf.PI));
                    }
                    if (A.hasValue)
                    {
                        r = new (Convert.ToSingle(Math.Sqrt(A.f / Mathf.PI)));
                    }
                    if (Aalpha.hasValue && alpha.hasValue)
                    {
                        r = new (Convert.ToSingle(Math.Sqrt(360 * Aalpha.f / (alpha.f * Mathf.PI))));
                    }
                    if (Aalpha.hasValue && balpha.hasValue)
                    {
                        r = new (2 * Aalpha.f / balpha.f);
                    }
                    if (x.hasValue && balpha.hasValue)
                    {
                        // x is the arc length over the radius, the angle in radians, so r = b/x.
                        r = new (balpha.f / x.f);
                    }
                    Debug.Log(r);
                }
                // d
                if (!d.hasValue && r.hasValue)
                {
                    // Example: d = 10 gives r = 5 above, then d stays 10, u = 2π·5 ≈ 31.42 and A =
                    // π·25 ≈ 78.54.
                    d = new Result(2 * r.f);
                }
                // u
                if (!u.hasValue && r.hasValue)
                {
                    u = new Result(2 * Mathf.PI * r.f);
                }
                // Second route to u, used when r is still unknown but d is set.
                if (!u.hasValue && d.hasValue)
                {
                    u = new Result(Mathf.PI * d.f);
                }
                //A
                if (!A.hasValue && r.hasValue)
                {
                    A = new Result(Mathf.PI * r.f * r.f);
                }
                if (!balpha.hasValue && r.hasValue && alpha.hasValue)
                {
                    balpha = new Result(r.f * (Mathf.PI * alpha.f) / 180);
                }
                if (!balpha.hasValue && r.hasValue && x.hasValue)
                {
                    balpha = new Result(x.f * r.f);
                }
                // Zero fallback, taken only when none of the sector inputs is known, so a plain
                // circle still gets sector fields.
                if (!alpha.hasValue && !Aalpha.hasValue && !balpha.hasValue)
                {
                    balpha = new Result(0);
                }
                if (!Aalpha.hasValue && balpha.hasValue && r.hasValue)
                {
                    // Sector area from arc length: Aalpha = b·r/2, for example b = 5 and r = 5
                    // give 12.5.
                    Aalpha = new Result(balpha.f * r.f / 2);
                }
                if (!Aalpha.hasValue && r.hasValue && alpha.hasValue)
                {
                    Aalpha = new Result(Mathf.PI * r.f * r.f * (alpha.f / 360));
                }
                if (!alpha.hasValue && !Aalpha.hasValue && !balpha.hasValue)
                {
                    Aalpha = new Result(0);
                }
                if (!alpha.hasValue && balpha.hasValue && r.hasValue)
                {
                    // Degrees from arc length: alpha = 180·b/(π·r).
                    alpha = new Result(180 * balpha.f / (r.f * Mathf.PI));
                }
                if (!alpha.hasValue && Aalpha.hasValue && r.hasValue)
                {
                    alpha = new Result((360 * Aalpha.f) / (Mathf.PI * r.f * r.f));
                }
                if (!alpha.hasValue && !Aalpha.hasValue && !balpha.hasValue)
                {
                    alpha = new Result(0);
                }
                if (!x.hasValue && balpha.hasValue && r.hasValue)
                {
                    x = new Result(balpha.f / r.f);
                }
                // x is set to 0 only when both the arc length and the radius are missing.
                if (!x.hasValue && !balpha.hasValue && !r.hasValue)
                {
                    x = new Result(0);
                }
            }
            catch (System.Exception e)
            {
                // The error is logged and the loop goes on, so the next pass tries the same
                // formulas again until the pass limit.
                ExceptionHandler.ThrowLogError(new ExceptionData() { exceptionMessage = e.Message, exceptionStackTrace = e.StackTrace, infoTitle = "Error while calculating Circle" });
            }
        }
        return this;
    }
}
