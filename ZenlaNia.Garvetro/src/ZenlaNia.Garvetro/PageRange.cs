using System;

namespace ZenlaNia.Garvetro
{
    /// <summary>
    /// The pages (or columns, paragraphs, margin numbers) that a reference or quotation covers, e.g.
    /// "12-14" or "xii". Immutable: Update returns a changed copy.
    /// </summary>
    [Serializable]
    public sealed class PageRange : IEquatable<PageRange>
    {
        public static readonly PageRange Empty = new PageRange(string.Empty, NumberingType.Page, NumeralSystem.Arabic);

        PageRange(string originalString, NumberingType numberingType, NumeralSystem numeralSystem)
        {
            OriginalString = originalString ?? string.Empty;
            NumberingType = numberingType;

            var parts = OriginalString.Split(new[] { '-', '\u2013', '\u2014' }, 2);
            NumeralSystem detected;
            StartPage = new PageNumber(parts[0], out detected);
            NumeralSystem = detected != NumeralSystem.Arabic ? detected : numeralSystem;
            EndPage = parts.Length > 1 ? new PageNumber(parts[1], out detected) : new PageNumber(string.Empty, out detected);
        }

        public string OriginalString { get; private set; }

        public NumberingType NumberingType { get; private set; }

        public NumeralSystem NumeralSystem { get; private set; }

        public PageNumber StartPage { get; private set; }

        public PageNumber EndPage { get; private set; }

        /// <summary>The number of pages: 0 without a start number, 1 for a single page, else end - start + 1.</summary>
        public int Count => !StartPage.Number.HasValue ? 0 : !EndPage.Number.HasValue ? 1 : Math.Max(1, EndPage.Number.Value - StartPage.Number.Value + 1);

        /// <summary>
        /// The range written with an en dash and in its numeral system, e.g. "12–14" or "xii–xv".
        /// </summary>
        public string PrettyString
        {
            get
            {
                if (!StartPage.Number.HasValue) return OriginalString.Trim();
                var start = NumeralSystemConverter.IntToString(StartPage.Number.Value, NumeralSystem);
                if (!EndPage.Number.HasValue) return start + EndPage.OriginalString.Trim();
                return start + "\u2013" + NumeralSystemConverter.IntToString(EndPage.Number.Value, NumeralSystem);
            }
        }

        public PageRange Update(string pageRange)
        {
            return new PageRange(pageRange == null ? string.Empty : pageRange.Trim(), NumberingType, NumeralSystem);
        }

        public PageRange Update(NumberingType numberingType)
        {
            return new PageRange(OriginalString, numberingType, NumeralSystem);
        }

        public PageRange Update(NumeralSystem numeralSystem)
        {
            return new PageRange(OriginalString, NumberingType, numeralSystem);
        }

        public override string ToString()
        {
            return OriginalString;
        }

        public bool Equals(PageRange other)
        {
            return !ReferenceEquals(other, null) && OriginalString == other.OriginalString && NumberingType == other.NumberingType && NumeralSystem == other.NumeralSystem;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as PageRange);
        }

        public override int GetHashCode()
        {
            return OriginalString.GetHashCode() ^ (int)NumberingType ^ ((int)NumeralSystem << 8);
        }

        public static bool operator ==(PageRange x, PageRange y)
        {
            return ReferenceEquals(x, null) ? ReferenceEquals(y, null) : x.Equals(y);
        }

        public static bool operator !=(PageRange x, PageRange y)
        {
            return !(x == y);
        }
    }

    /// <summary>
    /// One end of a page range: the number it reads as (null if it is no number) and its text.
    /// </summary>
    [Serializable]
    public struct PageNumber
    {
        internal PageNumber(string text, out NumeralSystem numeralSystem)
        {
            OriginalString = text ?? string.Empty;
            var value = NumeralSystemConverter.StringToInt(OriginalString, out numeralSystem);
            Number = value >= 0 ? value : (int?)null;
        }

        public int? Number { get; private set; }

        public string OriginalString { get; private set; }
    }
}
