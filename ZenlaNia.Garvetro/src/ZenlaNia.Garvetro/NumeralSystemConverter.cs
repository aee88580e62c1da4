using System;
using System.Text;

namespace ZenlaNia.Garvetro
{
    public static class NumeralSystemConverter
    {
        static readonly int[] RomanValues = { 1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };
        static readonly string[] RomanDigits = { "M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I" };

        public static string IntToString(int number, NumeralSystem numeralSystem)
        {
            return IntToString(number, numeralSystem, 0, '0');
        }

        /// <summary>
        /// Writes the number in the numeral system (None and Arabic give digits), padded on the left
        /// to minimumLength with fillWith, e.g. 7 with 3 and '0' gives "007". Roman numerals have no
        /// zero or negative numbers: they give an empty string.
        /// </summary>
        public static string IntToString(int number, NumeralSystem numeralSystem, int minimumLength, char fillWith)
        {
            string text;
            switch (numeralSystem)
            {
                case NumeralSystem.RomanLC:
                case NumeralSystem.RomanUC:
                    if (number < 1) return string.Empty;
                    var roman = new StringBuilder();
                    for (int i = 0; i < RomanValues.Length; i++)
                    {
                        while (number >= RomanValues[i])
                        {
                            roman.Append(RomanDigits[i]);
                            number -= RomanValues[i];
                        }
                    }
                    text = numeralSystem == NumeralSystem.RomanLC ? roman.ToString().ToLowerInvariant() : roman.ToString();
                    break;
                default:
                    text = number.ToString();
                    break;
            }
            return minimumLength > text.Length && fillWith != '\0' ? text.PadLeft(minimumLength, fillWith) : text;
        }

        /// <summary>
        /// Writes a number given in Arabic digits as an upper-case Roman numeral; other text is
        /// returned as it is.
        /// </summary>
        public static string ToRomanNumber(string number)
        {
            int value;
            return int.TryParse(number, out value) && value > 0 ? IntToString(value, NumeralSystem.RomanUC) : number;
        }

        /// <summary>
        /// Reads Arabic digits or a Roman numeral (either case); -1 if the text is neither.
        /// </summary>
        internal static int StringToInt(string text, out NumeralSystem numeralSystem)
        {
            numeralSystem = NumeralSystem.Arabic;
            text = (text ?? string.Empty).Trim();
            int value;
            if (int.TryParse(text, out value)) return value;
            if (text.Length == 0) return -1;

            numeralSystem = text == text.ToLowerInvariant() ? NumeralSystem.RomanLC : NumeralSystem.RomanUC;
            var upper = text.ToUpperInvariant();
            value = 0;
            int position = 0;
            for (int i = 0; i < RomanValues.Length && position < upper.Length; i++)
            {
                while (string.CompareOrdinal(upper, position, RomanDigits[i], 0, RomanDigits[i].Length) == 0)
                {
                    value += RomanValues[i];
                    position += RomanDigits[i].Length;
                    if (position >= upper.Length) break;
                }
            }
            if (position != upper.Length || value == 0)
            {
                numeralSystem = NumeralSystem.Arabic;
                return -1;
            }
            return value;
        }
    }
}
