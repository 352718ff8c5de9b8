/*
 * Holds a point as two Result coordinates; hasValue is true only when both X and Y have values.
 */
using static Calculator;
class Punkt
{
    public Result X { get; set; }
    public Result Y { get; set; }

    public Punkt(Result X, Result Y)
    {
        this.X = X;
        this.Y = Y;
    }
    public bool hasValue()
    {
        if (X.hasValue && Y.hasValue)
        {
            return true;
        }
        return false;
    }
}
