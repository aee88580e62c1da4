namespace ZenlaNia.Garvetro.Citations
{
    /// <summary>
    /// The rule set that an entry is formatted with instead of the one its place calls for
    /// (switches /footcit, /textcit, /bibcit). The Shell names the same values FootnoteFormat/Note,
    /// InTextFormat/InText and BibFormat/Bibliography.
    /// </summary>
    public enum RuleSetOverride
    {
        None,
        Footcit,
        Textcit,
        Bibcit,
        FootnoteFormat = Footcit,
        Note = Footcit,
        InTextFormat = Textcit,
        InText = Textcit,
        BibFormat = Bibcit,
        Bibliography = Bibcit
    }
}
