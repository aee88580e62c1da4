namespace ZenlaNia.Garvetro.Citations.Rtf
{
    /// <remarks>Source Wikipedia Rich Text Format, http://de.wikipedia.org/w/index.php?title=Rich_Text_Format&amp;oldid=113731334#Surrogate_Ersatzinformationen.2C_Unicode</remarks>
    internal enum CharacterSet
    {
        /// <summary>
        /// The language-specific encoding is used in countries that use the Windows operating system. The ANSI character set corresponds to the Latin1 character set has there are differences.
        /// </summary>
        Ansi,

        /// <summary>
        /// The language-specific encoding is used on computers that use the Mac operating system.
        /// </summary>
        Mac,

        /// <summary>
        /// The language-specific encoding is used on computers that use the IBM PC code page 437. The OEM character set corresponds to the Latin1 character set has there are differences.
        /// </summary>
        Pc,

        /// <summary>
        /// The language-specific encoding is used on computers that use the IBM PC code page 850.
        /// </summary>
        Pca,
    }
}
