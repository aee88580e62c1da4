using System.Collections.Generic;
using ZenlaNia.Drawing;

namespace ZenlaNia.Garvetro.Citations
{
    public static class TextUnitCollectionUtility
    {
        public static bool HasTemporaryFontStyle(ITextUnit textUnit)
        {
            return textUnit.TemporaryFontStyle != FontStyle.None;
        }

        /// <summary>
        /// The index of the first unit after startIndex with text and a style of its own (not
        /// ambiguous, unknown or a language marker); -1 if there is none.
        /// </summary>
        public static int FindNextFontStyleIndex(IList<ITextUnit> textUnits, int startIndex)
        {
            const FontStyle markers = FontStyle.FormattingAmbigous | FontStyle.FormattingUnknown | FontStyle.Language | FontStyle.SuperscriptUntilLanguage;

            for (int i = startIndex + 1; i < textUnits.Count; i++)
            {
                if (string.IsNullOrEmpty(textUnits[i].Text)) continue;
                if ((textUnits[i].FontStyle & markers) != 0) continue;
                return i;
            }
            return -1;
        }
    }
}
