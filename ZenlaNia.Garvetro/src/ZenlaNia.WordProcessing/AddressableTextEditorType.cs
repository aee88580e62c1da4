namespace ZenlaNia.WordProcessing
{
    /// <summary>
    /// The word processors and TeX editors that placeholders can be inserted into.
    /// </summary>
    public enum AddressableTextEditorType
    {
        None,
        Dynamic,
        Word,
        LEd,
        LyX,
        TeXmaker,
        TeXnicCenter,
        TeXstudio,
        TeXworks,
        WinEdt,
        WinShell
    }
}
