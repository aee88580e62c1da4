/*
 * Converts between characters and three-byte MAB2 sequences using a table read lazily from an XML
 * resource on the first call to GetBytes or GetString. Initialize fills two parallel lists so that
 * the same index holds a character's three MAB2 bytes and its two-byte UTF-16 form. Both lookups
 * scan linearly and return the entry at the matching index; input that matches no entry gives an
 * empty array or null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using ZenlaNia.Garvetro.DataExchange;

namespace ZenlaNia.Garvetro.DataExchange
{
    [Serializable]
    static class Mab2Encoding
    {
        /// <summary>
        /// Each entry is a low byte plus the number of times 256 was subtracted, which is the
        /// little-endian UTF-16 code unit that Encoding.Unicode decodes. Its index matches the one
        /// in _mab2Bytes.
        /// </summary>
        private static List<byte[]> _unicodeString = new List<byte[]>();
        private static List<byte[]> _mab2Bytes = new List<byte[]>();

        private static void Initialize()
        {
            byte[] byteArray;
            byte[] unicodeArray;
            int unicode;
            int countOverflow = 0;
            XmlDocument mab2xml = new XmlDocument();
            mab2xml.LoadXml(Properties.Resources.Mab2CharSet);
            foreach (XmlElement mab2char in mab2xml["MAB2CharSet"])
            {
                byteArray = new byte[] { Convert.ToByte(mab2char.Attributes["MAB2Byte1"].Value), Convert.ToByte(mab2char.Attributes["MAB2Byte2"].Value), Convert.ToByte(mab2char.Attributes["MAB2Byte3"].Value) };


                unicode = Convert.ToInt16(mab2char.Attributes["UnicodeByte"].Value);

                // Splits the code into a low byte and a high byte: 337 becomes 81 with a count of
                // 1, stored as {81, 1}, and 228 is stored as {228, 0}.
                while (unicode > 255)
                {
                    unicode -= 256;
                    countOverflow++;
                }
                if (countOverflow > 0)
                    unicodeArray = new byte[] { Convert.ToByte(unicode), Convert.ToByte(countOverflow) };
                else
                    unicodeArray = new byte[] { Convert.ToByte(unicode), 0 };
                _mab2Bytes.Add(byteArray);
                _unicodeString.Add(unicodeArray);
                // Reset for each element so that counts do not carry over to the next character.
                countOverflow = 0;
            }
        }
        /// <summary>
        /// Applies the same split to the character and returns the table's own array for the first
        /// match, not a copy; a character missing from the table gives an empty array.
        /// </summary>
        internal static byte[] GetBytes(char c)
        {
            if (!_unicodeString.Any())
                Initialize();

            int unicode = c;
            int countOverflow = 0;

            while (unicode > 255)
            {
                unicode -= 256;
                countOverflow++;
            }

            int i = 0;
            foreach (byte[] bytes in _unicodeString)
            {
                if (bytes[0] == Convert.ToByte(unicode) && bytes[1] == countOverflow)
                    return _mab2Bytes[i];
                i++;
            }
            return new byte[0];
        }
        /// <summary>
        /// Compares only the first three input bytes, so the input must hold at least three. A
        /// match decodes the stored pair into a one-character string.
        /// </summary>
        internal static string GetString(byte[] mab2Bytes)
        {
            if (!_unicodeString.Any())
                Initialize();
            int i = 0;
            foreach (byte[] mab2char in _mab2Bytes)
            {
                if (mab2char[0] == mab2Bytes[0] && mab2char[1] == mab2Bytes[1] && mab2char[2] == mab2Bytes[2])
                {
                    return Encoding.Unicode.GetString(_unicodeString[i]);
                }
                i++;
            }
            return null;
        }
    }
}
