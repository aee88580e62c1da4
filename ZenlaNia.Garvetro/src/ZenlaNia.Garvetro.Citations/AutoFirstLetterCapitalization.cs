namespace ZenlaNia.Garvetro.Citations
{
    /// <summary>
    /// When a citation's first letter is capitalized: always at a sentence start, or only where it
    /// starts the text of a footnote (for literal elements or all elements).
    /// </summary>
    public enum AutoFirstLetterCapitalization
    {
        Always,
        StartTextInFootnotesForLiteralElements,
        StartTextInFootnotesForAllElements
    }
}
