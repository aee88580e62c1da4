using System;

namespace ZenlaNia.Drawing
{
    /// <summary>
    /// Character formatting of a text unit. The member names and their order matter: the ODT builder
    /// builds its style names from them (e.g. "Garvetro-OOo-10-BoldItalic").
    /// </summary>
    [Flags]
    public enum FontStyle
    {
        None = 0,
        Regular = 0,
        Normal = 0,
        Bold = 1,
        Italic = 2,
        Underline = 4,
        DoubleUnderline = 8,
        DotUnderline = 16,
        Strikeout = 32,
        StrikeThrough = Strikeout,
        AllCaps = 64,
        SmallCaps = 128,
        Subscript = 256,
        Superscript = 512,
        Hidden = 1024,
        Neutral = 2048,
        Link = 4096,
        /// <summary>The unit takes the style of the text before it.</summary>
        FormattingAmbigous = 8192,
        /// <summary>The unit takes the style of the next unit that has a known one.</summary>
        FormattingUnknown = 16384,
        Language = 32768,
        SuperscriptUntilLanguage = 65536
    }

    public static class FontStyleExtensions
    {
        public static bool Has(this FontStyle fontStyle, FontStyle flag)
        {
            return (fontStyle & flag) == flag;
        }
    }
}
