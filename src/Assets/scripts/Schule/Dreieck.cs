/*
 * Solves a right triangle from whichever of its quantities are already set: the sides, the two
 * acute angles in degrees, the hypotenuse segments p and q, the altitude h, the area A and the
 * perimeter u. The Hypotenuse setting maps the sides onto a hypotenuse and two legs. Repeated
 * passes of formulas then each fill an unknown from known values. Results are written back with
 * the right angle set to 90.
 */
using System;
class Dreieck
{
    public float a, b, c, alpha, beta, gamma, p, q, A, h, u;
    public enum HypotenusenSeite
    {
        a = 0,
        b = 1,
        c = 2
    }
    public HypotenusenSeite Hypotenuse { get; set; } = HypotenusenSeite.c;

    /// <summary>
    /// The index is taken mod 3, so k + 1 and k + 2 reach the other two sides from any k. With the
    /// hypotenuse at b (1), the legs are c and a.
    /// </summary>
    ref float Seite(int i)
    {
        if (i % 3 == 0) return ref a;
        if (i % 3 == 1) return ref b;
        return ref c;
    }
    ref float Winkel(int i)
    {
        if (i % 3 == 0) return ref alpha;
        if (i % 3 == 1) return ref beta;
        return ref gamma;
    }
    /// <summary>
    /// A value counts as known only when it is positive and finite. So 0, negatives and NaN (for
    /// example from the square root of a negative) stay unknown and may be filled by a later rule.
    /// </summary>
    static bool Bekannt(double v) => v > 0 && !double.IsInfinity(v);
    static double Sin(double deg) => Math.Sin(deg * Math.PI / 180);
    static double Cos(double deg) => Math.Cos(deg * Math.PI / 180);
    static double Tan(double deg) => Math.Tan(deg * Math.PI / 180);

    public Dreieck CalculateRectangulareTriangle(Dreieck dr)
    {
        dr = dr ?? this;
        // z: hypotenuse, x and y: legs, wx and wy: their opposite angles, px and py: the hypotenuse segments adjacent to x and y (x² = z·px)
        int k = (int)dr.Hypotenuse;
        double x = dr.Seite(k + 1), y = dr.Seite(k + 2), z = dr.Seite(k);
        double wx = dr.Winkel(k + 1), wy = dr.Winkel(k + 2);
        double px = dr.p, py = dr.q, h = dr.h, A = dr.A, u = dr.u;
        // In a right triangle a leg's opposite angle is below 90, so 90 or more is treated as
        // unknown.
        if (wx >= 90) wx = 0;
        if (wy >= 90) wy = 0;

        void Kathete(ref double x, ref double y, ref double wx, ref double wy, ref double px, ref double py)
        {
            if (!Bekannt(wx) && Bekannt(wy)) wx = 90 - wy;
            if (!Bekannt(z) && Bekannt(x) && Bekannt(y)) z = Math.Sqrt(x * x + y * y);
            if (!Bekannt(z) && Bekannt(x) && Bekannt(px)) z = x * x / px;
            // From x² = z·(z − py), z is the positive root of z² − py·z − x² = 0. For x = 6, py =
            // 9: z = (9 + 15) / 2 = 12.
            if (!Bekannt(z) && Bekannt(x) && Bekannt(py)) z = (py + Math.Sqrt(py * py + 4 * x * x)) / 2;
            if (!Bekannt(z) && Bekannt(x) && Bekannt(wx)) z = x / Sin(wx);
            // With s = u − x and y = s − z, z² = x² + y² reduces to z = (s + x²/s) / 2. For legs 3
            // and 4 and u = 12: s = 9, z = (9 + 1) / 2 = 5.
            if (!Bekannt(z) && Bekannt(u) && Bekannt(x)) z = ((u - x) + x * x / (u - x)) / 2;
            if (!Bekannt(z) && Bekannt(u) && Bekannt(wx)) z = u / (Sin(wx) + Cos(wx) + 1);
            if (!Bekannt(x) && Bekannt(z) && Bekannt(y)) x = Math.Sqrt(z * z - y * y);
            if (!Bekannt(x) && Bekannt(z) && Bekannt(px)) x = Math.Sqrt(z * px);
            if (!Bekannt(x) && Bekannt(z) && Bekannt(wx)) x = z * Sin(wx);
            if (!Bekannt(x) && Bekannt(y) && Bekannt(wx)) x = y * Tan(wx);
            if (!Bekannt(x) && Bekannt(h) && Bekannt(wy)) x = h / Sin(wy);
            if (!Bekannt(x) && Bekannt(h) && Bekannt(px)) x = Math.Sqrt(h * h + px * px);
            if (!Bekannt(x) && Bekannt(A) && Bekannt(y)) x = 2 * A / y;
            if (!Bekannt(x) && Bekannt(A) && Bekannt(wx)) x = Math.Sqrt(2 * A * Tan(wx));
            if (!Bekannt(wx) && Bekannt(x) && Bekannt(z)) wx = Math.Asin(x / z) * 180 / Math.PI;
            if (!Bekannt(px) && Bekannt(x) && Bekannt(z)) px = x * x / z;
            if (!Bekannt(px) && Bekannt(z) && Bekannt(py)) px = z - py;
            if (!Bekannt(px) && Bekannt(h) && Bekannt(py)) px = h * h / py;
            if (!Bekannt(px) && Bekannt(h) && Bekannt(x)) px = Math.Sqrt(x * x - h * h);
        }

        int i = 0;
        while (!Bekannt(x) || !Bekannt(y) || !Bekannt(z) || !Bekannt(wx) || !Bekannt(wy) || !Bekannt(px) || !Bekannt(py) || !Bekannt(h) || !Bekannt(A) || !Bekannt(u))
        {
            // At most six passes are made, and the loop ends early once all ten values are known.
            // Anything still unknown after six passes is written back as it stands.
            if (i > 5)
            {
                break;
            }
            i++;
            if (!Bekannt(z) && Bekannt(px) && Bekannt(py)) z = px + py;
            if (!Bekannt(z) && Bekannt(A) && Bekannt(h)) z = 2 * A / h;
            // The second call swaps each leg with its counterpart, so the same rules serve both
            // legs. For legs 3 and 4, the first call gives z = 5, wx ≈ 36.87 and px = 1.8; the
            // second gives wy ≈ 53.13 and py = 3.2.
            Kathete(ref x, ref y, ref wx, ref wy, ref px, ref py);
            Kathete(ref y, ref x, ref wy, ref wx, ref py, ref px);
            if (!Bekannt(h) && Bekannt(px) && Bekannt(py)) h = Math.Sqrt(px * py);
            if (!Bekannt(h) && Bekannt(x) && Bekannt(y) && Bekannt(z)) h = x * y / z;
            if (!Bekannt(h) && Bekannt(A) && Bekannt(z)) h = 2 * A / z;
            if (!Bekannt(A) && Bekannt(x) && Bekannt(y)) A = x * y / 2;
            if (!Bekannt(u) && Bekannt(x) && Bekannt(y) && Bekannt(z)) u = x + y + z;
        }

        dr.Seite(k + 1) = (float)x;
        dr.Seite(k + 2) = (float)y;
        dr.Seite(k) = (float)z;
        dr.Winkel(k + 1) = (float)wx;
        dr.Winkel(k + 2) = (float)wy;
        dr.Winkel(k) = 90;
        dr.p = (float)px;
        dr.q = (float)py;
        dr.h = (float)h;
        dr.A = (float)A;
        dr.u = (float)u;
        return dr;
    }
}
