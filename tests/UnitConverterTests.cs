/*
 * Tests the unit converter's four functions. Each category gets a conversion from one unit to
 * another and back. A second test checks that every unit enum has exactly one label per value.
 */
using System;
using Xunit;
using static UnitConverter;

public class UnitConverterTests
{
    /// <summary>
    /// Category numbers 0 to 2 pick the first three converters, and any other number falls to the
    /// speed converter. The ints are cast back to each unit enum.
    /// </summary>
    static double Convert(int category, double value, int from, int to)
    {
        switch ((UnitCategories)category)
        {
            case UnitCategories.Strecke: return WegConverter(value, (Weg)from, (Weg)to);
            case UnitCategories.Flaeche: return FlaechenConverter(value, (Flaeche)from, (Flaeche)to);
            case UnitCategories.Volumen: return VolumenConverter(value, (Volumen)from, (Volumen)to);
            default: return GeschwindigkeitConverter(value, (Geschwindigkeit)from, (Geschwindigkeit)to);
        }
    }

    [Theory]
    [InlineData(0, (int)Weg.Kilometer, (int)Weg.Millimeter, 1.5, 1500000)]
    [InlineData(1, (int)Flaeche.Hektar, (int)Flaeche.Quadratmeter, 2, 20000)]
    [InlineData(2, (int)Volumen.Liter, (int)Volumen.Kubikzentimeter, 1, 1000)]
    [InlineData(3, (int)Geschwindigkeit.KilometerProStunde, (int)Geschwindigkeit.MeterProSekunde, 36, 10)]
    public void ConvertsAndBack(int category, int from, int to, double value, double expected)
    {
        double converted = Convert(category, value, from, to);
        // Both directions are compared to nine decimal places. For example, 36 in
        // KilometerProStunde gives 10 in MeterProSekunde and then 36 again.
        Assert.Equal(expected, converted, 9);
        Assert.Equal(value, Convert(category, converted, to, from), 9);
    }

    [Fact]
    public void LabelsMatchUnits()
    {
        // Each enum's value count must equal its label array's length, so a new unit needs a new
        // label.
        Assert.Equal(Enum.GetValues(typeof(UnitCategories)).Length, UnitCategories_string_array.Length);
        Assert.Equal(Enum.GetValues(typeof(Weg)).Length, weg_string_array.Length);
        Assert.Equal(Enum.GetValues(typeof(Flaeche)).Length, flaeche_string_array.Length);
        Assert.Equal(Enum.GetValues(typeof(Volumen)).Length, volumen_string_array.Length);
        Assert.Equal(Enum.GetValues(typeof(Geschwindigkeit)).Length, geschwindigkeit_string_array.Length);
    }
}
