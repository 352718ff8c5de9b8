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
    static bool K(double v) => v > 0 && !double.IsInfinity(v);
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
        if (wx >= 90) wx = 0;
        if (wy >= 90) wy = 0;

        void Kathete(ref double x, ref double y, ref double wx, ref double wy, ref double px, ref double py)
        {
            if (!K(wx) && K(wy)) wx = 90 - wy;
            if (!K(z) && K(x) && K(y)) z = Math.Sqrt(x * x + y * y);
            if (!K(z) && K(x) && K(px)) z = x * x / px;
            if (!K(z) && K(x) && K(py)) z = (py + Math.Sqrt(py * py + 4 * x * x)) / 2;
            if (!K(z) && K(x) && K(wx)) z = x / Sin(wx);
            if (!K(z) && K(u) && K(x)) z = ((u - x) + x * x / (u - x)) / 2;
            if (!K(z) && K(u) && K(wx)) z = u / (Sin(wx) + Cos(wx) + 1);
            if (!K(x) && K(z) && K(y)) x = Math.Sqrt(z * z - y * y);
            if (!K(x) && K(z) && K(px)) x = Math.Sqrt(z * px);
            if (!K(x) && K(z) && K(wx)) x = z * Sin(wx);
            if (!K(x) && K(y) && K(wx)) x = y * Tan(wx);
            if (!K(x) && K(h) && K(wy)) x = h / Sin(wy);
            if (!K(x) && K(h) && K(px)) x = Math.Sqrt(h * h + px * px);
            if (!K(x) && K(A) && K(y)) x = 2 * A / y;
            if (!K(x) && K(A) && K(wx)) x = Math.Sqrt(2 * A * Tan(wx));
            if (!K(wx) && K(x) && K(z)) wx = Math.Asin(x / z) * 180 / Math.PI;
            if (!K(px) && K(x) && K(z)) px = x * x / z;
            if (!K(px) && K(z) && K(py)) px = z - py;
            if (!K(px) && K(h) && K(py)) px = h * h / py;
            if (!K(px) && K(h) && K(x)) px = Math.Sqrt(x * x - h * h);
        }

        int i = 0;
        while (!K(x) || !K(y) || !K(z) || !K(wx) || !K(wy) || !K(px) || !K(py) || !K(h) || !K(A) || !K(u))
        {
            if (i > 5)
            {
                break;
            }
            i++;
            if (!K(z) && K(px) && K(py)) z = px + py;
            if (!K(z) && K(A) && K(h)) z = 2 * A / h;
            Kathete(ref x, ref y, ref wx, ref wy, ref px, ref py);
            Kathete(ref y, ref x, ref wy, ref wx, ref py, ref px);
            if (!K(h) && K(px) && K(py)) h = Math.Sqrt(px * py);
            if (!K(h) && K(x) && K(y) && K(z)) h = x * y / z;
            if (!K(h) && K(A) && K(z)) h = 2 * A / z;
            if (!K(A) && K(x) && K(y)) A = x * y / 2;
            if (!K(u) && K(x) && K(y) && K(z)) u = x + y + z;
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
