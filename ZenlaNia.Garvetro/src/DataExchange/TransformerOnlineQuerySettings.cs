/*
 * Holds the query settings of an online import profile: search attributes, substitution rules, an
 * encoding number, a format, ISBN hyphen handling and whether record URLs need a SID. They are
 * read from and written to a QuerySettings XML element, with default attributes and a
 * quote-removal rule added after loading, and they can be copied with Clone. CleanUpQuery runs the
 * substitution rules over a query string in list order. PICAFetcher reads RecordRequireSid from
 * here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using ZenlaNia.ApplicationInsights;

namespace ZenlaNia.Garvetro.DataExchange
{
    public class TransformerOnlineQuerySettings : MarshalByRefObject
    {
        #region Fields

        private SearchAttributeCollection _searchAttributes;
        private Boolean                   _recordRequireSid;
        private string                    _format;
        /// <summary>
        /// Hyphens in ISBNs are accepted unless the XML sets this to false.
        /// </summary>
        private Boolean                   _acceptIsbnHyphen = true;
        /// <summary>
        /// Stays -1 when the XML has no Encoding element, and Save writes it back as -1.
        /// </summary>
        private Int32                     _encoding = -1;
        /// <summary>
        /// Rules run in list order; the XML constructor makes sure the list holds a rule that
        /// removes double quotes.
        /// </summary>
        private List<Substitution>        _substitutions = new List<Substitution>();

        #endregion
        #region Constructors

        /// <summary>
        /// Starts with an empty attribute collection and no substitutions; the XML defaults are not
        /// applied here, and Clone builds on this state.
        /// </summary>
        public TransformerOnlineQuerySettings()
        {
            _searchAttributes = new SearchAttributeCollection();
        }

        internal TransformerOnlineQuerySettings(XmlReader reader)
        {
            // Reads nodes until the reader is exhausted, matching on node name only; names not
            // listed below are skipped.
            while (reader.Read())
            {
                switch (reader.Name)
                {
                    case "AcceptIsbnHyphenEx":
                        // Convert.ToBoolean accepts "true" or "false" in any case, matching the
                        // lowercase text Save writes; other text throws FormatException.
                        _acceptIsbnHyphen = Convert.ToBoolean(reader.ReadString());
                        break;
                    case "Encoding":
                        _encoding = Convert.ToInt32(reader.ReadString());
                        break;
                    case "Format":
                        _format = reader.ReadString();
                        break;
                    case "Substitutions":
                        // ReadSubtree limits the inner loop to the Substitutions element; only
                        // children named Substitution become rules, in document order.
                        using (var substitutionReader = reader.ReadSubtree())
                        {
                            while (XmlReaderUtility.ReadToElement(substitutionReader))
                            {
                                if (substitutionReader.Name == "Substitution")
                                    _substitutions.Add(new Substitution(substitutionReader));
                            }
                        }
                        break;
                    case "SearchAttributes":
                        // A later SearchAttributes element replaces the collection read from an
                        // earlier one.
                        _searchAttributes = new SearchAttributeCollection(reader);
                        break;
                    case "RecordRequireSid":
                        _recordRequireSid = Convert.ToBoolean(reader.ReadString());
                        break;
                }
            }

            // A missing or empty attribute list gets a warning trace and three defaults, AnyField,
            // Title and Author, with group support turned off.
            if (_searchAttributes == null || !_searchAttributes.Any())
            {
                Telemetry.TrackTrace("Load QuerySettings: SearchAttributes == null", SeverityLevel.Warning);
                _searchAttributes = new SearchAttributeCollection();
                _searchAttributes.Add(new SearchAttribute(SearchAttributeType.AnyField, "AnyField"));
                _searchAttributes.Add(new SearchAttribute(SearchAttributeType.Title, "Title"));
                _searchAttributes.Add(new SearchAttribute(SearchAttributeType.Author, "Author"));
                _searchAttributes.SupportGroups = false;
            }

            // The quote-removal rule is added only if no rule has exactly this pattern, so saving
            // and reloading a profile does not add it a second time.
            if (!_substitutions.Any(item => item.Pattern == "\""))
                _substitutions.Add(new Substitution() { Pattern = "\"", ReplaceBy = string.Empty });
        }

        #endregion

        #region Properties

        public Boolean AcceptIsbnHyphen
        {
            get
            {
                return _acceptIsbnHyphen;
            }
        }

        public Int32 Encoding
        {
            get
            {
                return _encoding;
            }
            set
            {
                _encoding = value;
            }
        }

        public string Format
        {
            get
            {
                return _format;
            }
            set
            {
                _format = value;
            }
        }

        public SearchAttributeCollection SearchAttributes
        {
            get
            {
                return _searchAttributes;
            }
        }

        public List<Substitution> Substitutions
        {
            get
            {
                return _substitutions;
            }
        }

        public Boolean RecordRequireSid
        {
            get
            {
                return _recordRequireSid;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The substitution list of the copy is a new list filled with each entry's Clone, and the
        /// search attributes come from their own Clone.
        /// </summary>
        internal TransformerOnlineQuerySettings Clone()
        {
            TransformerOnlineQuerySettings clone = new TransformerOnlineQuerySettings();

            clone._acceptIsbnHyphen = _acceptIsbnHyphen;
            clone._encoding = _encoding;
            clone._searchAttributes = _searchAttributes.Clone();
            clone._format = _format;

            foreach (var substitution in _substitutions)
            {
                clone._substitutions.Add(substitution.Clone());
            }

            clone._recordRequireSid = _recordRequireSid;

            return clone;
        }

        /// <summary>
        /// Each Pattern is a regular expression applied case-insensitively with multiline anchors,
        /// and each rule works on the previous rule's output; with only the quote rule, "\"war and
        /// peace\"" becomes "war and peace". With no rules the query comes back unchanged.
        /// </summary>
        public string CleanUpQuery(string query)
        {
            var result = query;
            foreach (var substitution in _substitutions)
            {
                result = Regex.Replace(result, substitution.Pattern, substitution.ReplaceBy, RegexOptions.IgnoreCase | RegexOptions.Multiline);
            }

            return result;
        }

        /// <summary>
        /// Writes the same element names the XML constructor reads; booleans are lowercased, Format
        /// is omitted when empty, and the Substitutions element is written even with no rules.
        /// </summary>
        internal void Save(XmlWriterSafe writer)
        {
            writer.WriteStartElement("QuerySettings");

            writer.WriteElementString("AcceptIsbnHyphenEx", _acceptIsbnHyphen.ToString().ToLowerInvariant());
            writer.WriteElementString("Encoding", _encoding.ToString());

            if (!string.IsNullOrEmpty(_format))
                writer.WriteElementString("Format", _format);

            _searchAttributes.Save(writer);

            writer.WriteStartElement("Substitutions");

            foreach (var substitution in _substitutions)
            {
                substitution.Save(writer);
            }

            writer.WriteEndElement();

            writer.WriteElementString("RecordRequireSid", _recordRequireSid.ToString().ToLowerInvariant());

            writer.WriteEndElement();
        }

        #endregion
    }
}
