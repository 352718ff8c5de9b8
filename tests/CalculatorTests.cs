/*
 * Unit tests of the static Calculator parser. They cover evaluation results, radian mode, the two
 * random sources, and error reporting through the static CalculationManager.errorInIF flag.
 */
using System.Linq;
using Xunit;

public class CalculatorTests
{
    /// <summary>
    /// The rows show several parser rules. ^ is right-associative (2^9 = 512) and binds tighter
    /// than unary minus; comma and dot both act as the decimal point; 2π multiplies implicitly; ;
    /// separates arguments; trig takes degrees by default.
    /// </summary>
    [Theory]
    [InlineData("1+2*3", 7)]
    [InlineData("(1+2)*3", 9)]
    [InlineData("2^3^2", 512)]
    [InlineData("-2^2", -4)]
    [InlineData("1,5+1.5", 3)]
    [InlineData("2π", 2 * System.Math.PI)]
    [InlineData("pow(2;10)", 1024)]
    [InlineData("log(2;8)", 3)]
    [InlineData("round(3,14159;2)", 3.14)]
    [InlineData("sqrt(16)", 4)]
    [InlineData("√(9)", 3)]
    [InlineData("sq(3)", 9)]
    [InlineData("QUAD(4)", 16)]
    [InlineData("sin(30)", 0.5)]
    [InlineData("cos(60)+tan(45)", 1.5)]
    public void Calculate_Evaluates(string expression, double expected)
    {
        Assert.Equal(expected, Calculator.Calculate(expression).d, 10);
    }

    [Fact]
    public void Calculate_UsesRadiansInRadianMode()
    {
        // modeRadian is static, so finally restores degrees even if the assertion fails.
        Calculator.modeRadian = true;
        try
        {
            Assert.Equal(1, Calculator.Calculate("sin(pi/2)").d, 10);
        }
        finally
        {
            Calculator.modeRadian = false;
        }
    }

    [Fact]
    public void Rand_GivesEveryWholeNumberInRange()
    {
        // 100 draws of rand(1;3) must hit exactly 1, 2 and 3, so both ends are included and only
        // whole numbers appear.
        var values = Enumerable.Range(0, 100).Select(_ => Calculator.Calculate("rand(1;3)").d).ToList();
        Assert.Equal(new double[] { 1, 2, 3 }, values.Distinct().OrderBy(v => v));
    }

    [Fact]
    public void RandomButton_GivesDecimalsBetweenZeroAndOne()
    {
        var values = Enumerable.Range(0, 20).Select(_ => Calculator.Random(1, 0, false).d).ToList();
        Assert.All(values, v => Assert.InRange(v, 0, 1));
        Assert.Contains(values, v => v != System.Math.Floor(v));
    }

    [Theory]
    [InlineData("sin()")]
    [InlineData("(1+2")]
    [InlineData("2+*3")]
    [InlineData("foo(2)")]
    public void Calculate_Malformed_SetsErrorAndReturnsNone(string expression)
    {
        // The flag is static and shared, so it is cleared first to show that this call set it.
        CalculationManager.errorInIF = false;
        Result result = Calculator.Calculate(expression);
        Assert.True(CalculationManager.errorInIF);
        Assert.False(result.hasValue);
    }
}
