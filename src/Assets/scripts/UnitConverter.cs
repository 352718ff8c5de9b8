/// <summary>
/// Converts a value between units of one category: length, area, volume or speed. Each category has
/// an enum, a symbol array and a factor array, all indexed by the enum's integer value, so their
/// orders must stay aligned. Each converter scales the value into the category's base unit by the
/// source factor and then out of it by the target factor.
/// </summary>
public static class UnitConverter
{
    public enum UnitCategories
    {
        Strecke = 0,
        Flaeche = 1,
        Volumen = 2,
        Geschwindigkeit = 3
    }

    public enum Weg
    {
        Millimeter = 0,
        Zentimeter = 1,
        Dezimeter = 2,
        Meter = 3,
        Kilometer = 4
    }

    public enum Flaeche
    {
        Quadratmillimeter = 0,
        Quadratzentimeter = 1,
        Quadratdezimeter = 2,
        Quadratmeter = 3,
        Ar = 4,
        Hektar = 5,
        Quadratkilometer = 6
    }

    public enum Volumen
    {
        Kubikmillimeter = 0,
        Kubikzentimeter = 1,
        Kubikdezimeter = 2,
        Kubikmeter = 3,
        Milliliter = 4,
        Liter = 5,
        Hektoliter = 6
    }

    public enum Geschwindigkeit
    {
        MeterProSekunde = 0,
        KilometerProStunde = 1,
        MeilenProStunde = 2,
        Knoten = 3
    }

    public static string[] UnitCategories_string_array = { "Strecke", "Fläche", "Volumen", "Geschwindigkeit" };
    public static string[] weg_string_array = { "mm", "cm", "dm", "m", "km" };
    public static string[] flaeche_string_array = { "mm²", "cm²", "dm²", "m²", "a", "ha", "km²" };
    public static string[] volumen_string_array = { "mm³", "cm³", "dm³", "m³", "ml", "l", "hl" };
    public static string[] geschwindigkeit_string_array = { "m/s", "km/h", "mph", "kn" };

    /// <summary>
    /// Each factor is how many of the category's smallest unit one unit holds, so 2.5 km to m gives
    /// 2.5 * 1e6 / 1e3 = 2500.
    /// </summary>
    static readonly double[] weg_faktoren = { 1, 10, 100, 1e3, 1e6 };
    static readonly double[] flaeche_faktoren = { 1, 1e2, 1e4, 1e6, 1e8, 1e10, 1e12 };
    /// <summary>
    /// Milliliter and liter reuse the factors of cm³ and dm³, so 3 l to ml gives 3 * 1e6 / 1e3 =
    /// 3000.
    /// </summary>
    static readonly double[] volumen_faktoren = { 1, 1e3, 1e6, 1e9, 1e3, 1e6, 1e8 };
    /// <summary>
    /// Speed factors are the meters covered per hour at one unit, so 1 m/s to km/h gives 1 * 3600 /
    /// 1000 = 3.6.
    /// </summary>
    static readonly double[] geschwindigkeit_faktoren = { 3600, 1000, 1609.344, 1852 };

    public static double WegConverter(double value, Weg from, Weg to)
    {
        return value * weg_faktoren[(int)from] / weg_faktoren[(int)to];
    }

    public static double FlaechenConverter(double value, Flaeche from, Flaeche to)
    {
        return value * flaeche_faktoren[(int)from] / flaeche_faktoren[(int)to];
    }

    public static double VolumenConverter(double value, Volumen from, Volumen to)
    {
        return value * volumen_faktoren[(int)from] / volumen_faktoren[(int)to];
    }

    public static double GeschwindigkeitConverter(double value, Geschwindigkeit from, Geschwindigkeit to)
    {
        return value * geschwindigkeit_faktoren[(int)from] / geschwindigkeit_faktoren[(int)to];
    }
}
