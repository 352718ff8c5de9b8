/*
 * Adds volume, total surface and height to the circle values for solids.
 */
using static Calculator;
class Körper : Kreis
{
    public Result V { get; set; }
    public Result Ao { get; set; }
    public Result h { get; set; }
}
