/*
 * Orders knowledge items read from a database so that items of one reference sit together, sorted
 * by page. CompareTo compares by reference ID, then start page, then end page, then index on page,
 * then core statement; only a tie moves on to the next level. For reference ID, start page and end
 * page, an item lacking the value sorts before one that has it. Page text is turned into Roman
 * numerals for items whose numeral system is Roman before PageNumberComparer orders it.
 */
using System;
using System.Linq;
using ZenlaNia.CitationStyles;

namespace ZenlaNia.Garvetro.Persistence
{
    /// <summary>
    /// Serialization Helper class.
    /// </summary>
#pragma warning disable
    class AccessKnowledgeItem : IComparable<AccessKnowledgeItem>
    {
        #region Properties
        internal object Id { get; set; }
        internal string Address { get; set; }
        internal ElectronicAddressInfo AddressInfo { get; set; }
        internal string CoreStatement { get; set; }
        internal object CoreStatementUpdate { get; set; }
        internal object EndPage { get; set; }
        internal object KnowledgeItemType { get; set; }
        internal string ImageDescription { get; set; }
        internal object ModifiedBy { get; set; }
        internal DateTime ModifiedOn { get; set; }
        /// <summary>
        /// Applied only to this item's own page values: when Roman or RomanLowercase, numeric page
        /// text is converted to Roman numerals before comparing.
        /// </summary>
        internal NumberingType NumberingType { get; set; }
        internal NumeralSystem NumeralSystem { get; set; }
        /// <summary>
        /// Tie-breaker after the page values, lower index first.
        /// </summary>
        internal int IndexOnPage { get; set; }
        internal string ReferenceID { get; set; }
        internal object StartPage { get; set; }
        internal string Text { get; set; }
        internal string TextRTF { get; set; }
        internal object Thumbnail { get; set; }
        #endregion

        #region IComparable<KnowledgeItem> Members
        public int CompareTo(AccessKnowledgeItem other)
        {
            try
            {
                // Only the case where this ID is missing and the other is present is handled here.
                // Otherwise string.Compare orders a null ID before any other and two null IDs as equal.
                if (DbCommandHelper.IsNull(ReferenceID) && !DbCommandHelper.IsNull(other.ReferenceID))
                {
                    return -1;
                }
                else
                {
                    int result = string.Compare(ReferenceID, other.ReferenceID);
                    if (result != 0) return result;
                    else
                    {
                        // First comparing by StartPage
                        if (DbCommandHelper.IsNull(StartPage))
                        {
                            // Neither item has a start page: end pages are not looked at, and
                            // index on page, then core statement decide.
                            if (DbCommandHelper.IsNull(other.StartPage))
                            {
                                result = IndexOnPage.CompareTo(other.IndexOnPage);
                                if (result != 0) return result;

                                // A missing core statement counts as empty text before
                                // StringUtility turns it into a compare value.
                                string text1 = DbCommandHelper.IsNull(CoreStatement) ? string.Empty : CoreStatement.ToString();
                                string text2 = DbCommandHelper.IsNull(other.CoreStatement) ? string.Empty : other.CoreStatement.ToString();

                                // Culture-aware comparison of the two compare values.
                                return StringComparer.CurrentCulture.Compare(StringUtility.GetCompareValue(text1), StringUtility.GetCompareValue(text2));
                            }
                            else
                            {
                                // Only this item lacks a start page, so it sorts first; for
                                // example two items of one reference, this one without a start
                                // page, give -1.
                                return -1;
                            }
                        }
                        else
                        {
                            // Only the other item lacks a start page, so this one sorts after it.
                            if (DbCommandHelper.IsNull(other.StartPage)) return 1;

                            string s1 = StartPage.ToString();
                            string s2 = other.StartPage.ToString();

                            // If the start page text contains numbers, the first number replaces
                            // the text for the main comparison and the rest are kept for the loop
                            // below; text without numbers is compared as it is.
                            var matches1 = NumberInformation.Matches(s1);

                            if (matches1.Any()) s1 = matches1[0].Number.ToString();

                            var matches2 = NumberInformation.Matches(s2);

                            if (matches2.Any()) s2 = matches2[0].Number.ToString();

                            // Only text that parses as a decimal is converted, so text that is
                            // already Roman or not numeric stays as it is.
                            switch (NumeralSystem)
                            {
                                case Garvetro.NumeralSystem.Roman:
                                case Garvetro.NumeralSystem.RomanLowercase:
                                    decimal decimalValueOfS1;
                                    if (decimal.TryParse(s1, out decimalValueOfS1)) s1 = NumeralSystemConverter.ToRomanNumber(s1);
                                    break;
                            }

                            switch (other.NumeralSystem)
                            {
                                case Garvetro.NumeralSystem.Roman:
                                case Garvetro.NumeralSystem.RomanLowercase:
                                    decimal decimalValueOfS2;
                                    if (decimal.TryParse(s2, out decimalValueOfS2)) s2 = NumeralSystemConverter.ToRomanNumber(s2);
                                    break;
                            }

                            result = PageNumberComparer.Default.Compare(s1, s2);
                            if (result != 0) return result;

                            // Index 0 was compared above, so the loop goes on with the second and
                            // later numbers while both sides have one; for matches 12, 3 against
                            // 12, 5 the first step ties and 3 against 5 gives a negative result,
                            // and extra numbers on the longer side are ignored.
                            int i = 1;
                            for (; i < Math.Min(matches1.Count, matches2.Count); i++)
                            {
                                result = matches1[i].Number.CompareTo(matches2[i].Number);
                                if (result != 0) return result;
                            }

                            // Second comparing by EndPage
                            if (DbCommandHelper.IsNull(EndPage))
                            {
                                // Same rule as for start pages: both missing falls through to
                                // index on page and core statement, and only this one missing
                                // sorts it first.
                                if (DbCommandHelper.IsNull(other.EndPage))
                                {
                                    result = IndexOnPage.CompareTo(other.IndexOnPage);
                                    if (result != 0) return result;

                                    string text1 = DbCommandHelper.IsNull(CoreStatement) ? string.Empty : CoreStatement.ToString();
                                    string text2 = DbCommandHelper.IsNull(other.CoreStatement) ? string.Empty : other.CoreStatement.ToString();

                                    return StringComparer.CurrentCulture.Compare(StringUtility.GetCompareValue(text1), StringUtility.GetCompareValue(text2));
                                }
                                else
                                {
                                    return -1;
                                }
                            }
                            else
                            {
                                if (DbCommandHelper.IsNull(other.EndPage)) return 1;

                                // End pages are compared as their full text, without the number
                                // extraction applied to start pages.
                                s1 = EndPage.ToString();
                                s2 = other.EndPage.ToString();

                                switch (NumeralSystem)
                                {
                                    case Garvetro.NumeralSystem.Roman:
                                    case Garvetro.NumeralSystem.RomanLowercase:
                                        decimal decimalValueOfS1;
                                        if (decimal.TryParse(s1, out decimalValueOfS1)) s1 = NumeralSystemConverter.ToRomanNumber(s1);
                                        break;
                                }

                                switch (other.NumeralSystem)
                                {
                                    case Garvetro.NumeralSystem.Roman:
                                    case Garvetro.NumeralSystem.RomanLowercase:
                                        decimal decimalValueOfS2;
                                        if (decimal.TryParse(s2, out decimalValueOfS2)) s2 = NumeralSystemConverter.ToRomanNumber(s2);
                                        break;
                                }

                                result = PageNumberComparer.Default.Compare(s1, s2);
                                if (result != 0) return result;

                                // Third comparing by value of "number on page" starting from the lowest.
                                result = IndexOnPage.CompareTo(other.IndexOnPage);
                                if (result != 0) return result;

                                // Fourth comparing by CoreStatement

                                string coreStatement1 = DbCommandHelper.IsNull(CoreStatement) ? string.Empty : CoreStatement.ToString();
                                string coreStatement2 = DbCommandHelper.IsNull(other.CoreStatement) ? string.Empty : other.CoreStatement.ToString();

                                return StringComparer.CurrentCulture.Compare(StringUtility.GetCompareValue(coreStatement1), StringUtility.GetCompareValue(coreStatement2));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Gibraltar.Agent.Log.Error(ex, string.Empty, ex.Message);
            }

            // Reached only after an exception, which makes the pair count as equal; every other
            // path returns inside the try.
            return 0;
        }

        #endregion


    }

}
#pragma warning restore
