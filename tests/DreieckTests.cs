/*
 * Checks Dreieck's right-triangle solver on the 3-4-5 triangle, comparing results through the Near
 * comparer with a 0.001 tolerance.
 */
using Xunit;

public class DreieckTests
{
    /// <summary>
    /// Each row gives only two known values, with zero meaning unknown. p = 1.8 and q = 3.2 alone
    /// suffice, since c = 5 and h = √(1.8·3.2) = 2.4.
    /// </summary>
    [Theory]
    [InlineData(3, 4, 0, 0, 0, 0, 0)]
    [InlineData(3, 0, 5, 0, 0, 0, 0)]
    [InlineData(0, 4, 5, 0, 0, 0, 0)]
    [InlineData(0, 0, 5, 36.869898f, 0, 0, 0)]
    [InlineData(3, 0, 0, 0, 53.130102f, 0, 0)]
    [InlineData(0, 0, 0, 0, 0, 1.8f, 3.2f)]
    public void Solves345Triangle(float a, float b, float c, float alpha, float beta, float p, float q)
    {
        Dreieck d = new Dreieck { a = a, b = b, c = c, alpha = alpha, beta = beta, p = p, q = q };
        d = d.CalculateRectangulareTriangle(d);
        Assert.Equal(new[] { 3, 4, 5, 36.870, 53.130, 90, 1.8, 3.2, 2.4, 6, 12 },
            new double[] { d.a, d.b, d.c, d.alpha, d.beta, d.gamma, d.p, d.q, d.h, d.A, d.u }, new Near());
    }

    [Theory]
    [InlineData(2, 3, 4, 0)]
    [InlineData(0, 0, 3, 4)]
    [InlineData(1, 4, 0, 3)]
    public void PutsRightAngleOppositeChosenHypotenuse(int hypotenuse, float a, float b, float c)
    {
        // Index 0, 1 or 2 picks a, b or c as hypotenuse. In every row the angle at index (h+1)%3
        // faces the side of length 3, so it is 36.87°.
        Dreieck d = new Dreieck { Hypotenuse = (Dreieck.HypotenusenSeite)hypotenuse, a = a, b = b, c = c };
        d = d.CalculateRectangulareTriangle(d);
        float[] sides = { d.a, d.b, d.c }, angles = { d.alpha, d.beta, d.gamma };
        Assert.Equal(new[] { 5, 90, 36.870, 1.8, 3.2, 2.4 },
            new double[] { sides[hypotenuse], angles[hypotenuse], angles[(hypotenuse + 1) % 3], d.p, d.q, d.h }, new Near());
    }

    class Near : System.Collections.Generic.IEqualityComparer<double>
    {
        public bool Equals(double x, double y) => System.Math.Abs(x - y) < 1e-3;
        /// <summary>
        /// A constant hash sends every pair to Equals, which a tolerance comparer needs because
        /// near values can hash differently.
        /// </summary>
        public int GetHashCode(double x) => 0;
    }
}
