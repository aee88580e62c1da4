namespace ZenlaNia.Garvetro
{
    /// <summary>
    /// How numbers are written: 12, xii or XII; None writes them in Arabic digits without any
    /// conversion.
    /// </summary>
    public enum NumeralSystem
    {
        None,
        Arabic,
        RomanLC,
        RomanUC,
        RomanLowerCase = RomanLC,
        RomanUpperCase = RomanUC,
        RomanLowercase = RomanLC,
        Roman = RomanUC
    }
}
