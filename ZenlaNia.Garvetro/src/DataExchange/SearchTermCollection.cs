/*
 * A list of search terms that can be built from online search-term info, loaded from or saved to
 * XML, cloned, and turned into query strings for an online catalogue. ToQueryString picks the
 * builder by port: port 80 goes to the HTTP builder, any other port to the Z39.50 builder, which
 * hands the terms to a SearchTermGroupCollection. Both the Z39.50 path and the HTTP path for
 * version 2 or later first run PrepareSearchTerms, which folds limiter terms into one range term.
 * The XML side pairs Load with Save, and ReadXml with WriteXml: terms are always written as
 * SearchTerm elements, and those are the elements Load looks for.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using ZenlaNia.Garvetro.BackOffice;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Linq;

namespace ZenlaNia.Garvetro.DataExchange
{
    /// <summary>
    /// The root element name matches the element name WriteXml passes to Save.
    /// </summary>
    [XmlRoot("SearchTerms", Namespace = "http://www.software.example/")]
    public sealed class SearchTermCollection : List<SearchTerm>, IXmlSerializable
    {
        #region Constructors
        //-----------------------------------------------
        /// <summary>
        /// Initializes an instance of <see cref="SearchTermCollection"/>.
        /// </summary>
        public SearchTermCollection()
        {

        }
        /// <summary>
        /// Initializes an instance of <see cref="SearchTermCollection"/>.
        /// </summary>
        public SearchTermCollection(List<OnlineSearchTermInfo> searchTermInfo)
        {
            // A null list throws here. Operator and SearchAttribute are cast straight to the
            // enums, so their numeric values must line up with those enums' members; out-of-range
            // values are kept unchecked.
            foreach (OnlineSearchTermInfo info in searchTermInfo)
            {
                this.Add(new SearchTerm()
                {
                    BeginGroup = info.BeginGroup,
                    EndGroup = info.EndGroup,
                    Operator = (SearchTermOperator)info.Operator,
                    SearchAttributeType = (SearchAttributeType)info.SearchAttribute,
                    Text = info.Text
                });
            }
        }

        /// <summary>
        /// Initializes an instance of <see cref="SearchTermCollection"/> and Load the data from the <see cref="XmlReader"/>.
        /// </summary>
        /// <param name="r"></param>
        internal SearchTermCollection(XmlReader r)
        {
            // Load appends to the list, which is still empty at this point.
            this.Load(r);
        }
        //-----------------------------------------------
        #endregion

        #region Methods
        #region Clone
        //-----------------------------------------------
        public SearchTermCollection Clone()
        {
            // Each term is copied through SearchTerm.Clone and not shared, so edits to the copy's
            // terms do not reach this collection through these calls.
            SearchTermCollection t = new SearchTermCollection();
            foreach (SearchTerm searchTerm in this)
            {
                t.Add(searchTerm.Clone());
            }
            return t;
        }
        //-----------------------------------------------
        #endregion

        #region CreateDummySearchTermQuery
        //-----------------------------------------------
        /// <summary>
        /// Creates a dummy search term <see cref="string"/> for testing (a dummy search term with any term test).
        /// </summary>
        /// <param name="transformer"></param>
        /// <returns></returns>
        public static string CreateZ3950DummySearchTermQuery(Transformer transformer)
        {
            // The term takes the AnyField attribute from the transformer's settings and a fixed
            // text, so the test query goes through the same per-term builder that real queries
            // use.
            SearchTerm searchTerm = new SearchTerm
            {
                SearchAttribute = transformer.OnlineImportSettings.QuerySettings.SearchAttributes[SearchAttributeType.AnyField],
                Text = "ABCD2910DS"
            };
            return searchTerm.ToZ3950QueryString(transformer);
        }
        //-----------------------------------------------
        /// <summary>
        /// Creates a dummy search term <see cref="string"/> for testing (a dummy search term with any term test).
        /// </summary>
        /// <param name="transformer"></param>
        /// <returns></returns>
        public static string CreateHttpDummySearchTermQuery(Transformer transformer)
        {
            SearchTerm searchTerm = new SearchTerm
            {
                SearchAttribute = transformer.OnlineImportSettings.QuerySettings.SearchAttributes[SearchAttributeType.AnyField],
                Text = "ABCD2910DS"
            };
            // Same dummy term as the Z39.50 variant, but rendered with the HTTP builder.
            return searchTerm.ToHttpQueryStringEx(transformer);
        }
        //-----------------------------------------------
        #endregion

        #region PrepareSearchTerms
        //-----------------------------------------------
        private List<SearchTerm> PrepareSearchTerms(Transformer transformer)
        {
            // Merges limiter terms into one range term. For example, [Title "Farm", Year "1990",
            // Year "1995", Year "2000"] with Year as a limiter: 1990 becomes from, 1995 becomes
            // to, then 2000 replaces to, giving [Title, 1990, 2000]. The merge step then gives
            // [Title, "1990-2000"]. A lone limiter is left as is. Limiters of different attribute
            // types are merged together too, and the range keeps the first limiter's attribute,
            // operator and group flags.
            try
            {

                List<SearchTerm> searchTerms = new List<SearchTerm>();

                SearchTerm fromSearchTerm = null;
                SearchTerm toSearchTerm = null;

                foreach (SearchTerm originalSearchTerm in this)
                {
                    // Any limiter counts, whatever its type, and each term's type must resolve in
                    // the settings' attribute collection.
                    if (transformer.OnlineImportSettings.QuerySettings.SearchAttributes[originalSearchTerm.SearchAttributeType].IsLimiter)
                    {
                        if (fromSearchTerm == null)
                        {
                            // Limiter terms are cloned so the text change in the merge step does
                            // not alter this collection's own terms; non-limiter terms are added
                            // uncloned.
                            fromSearchTerm = originalSearchTerm.Clone();
                            searchTerms.Add(fromSearchTerm);
                        }
                        else if (toSearchTerm == null)
                        {
                            toSearchTerm = originalSearchTerm.Clone();
                            searchTerms.Add(toSearchTerm);
                        }
                        else
                        {
                            // Only the last limiter seen is kept as the upper bound; any limiters
                            // between the first and the last are dropped.
                            int index = searchTerms.IndexOf(toSearchTerm);
                            searchTerms.RemoveAt(index);
                            toSearchTerm = originalSearchTerm.Clone();
                            searchTerms.Add(toSearchTerm);
                        }
                    }
                    else
                    {
                        searchTerms.Add(originalSearchTerm);
                    }
                }
                if ((fromSearchTerm != null) && (toSearchTerm != null))
                {
                    // Removing from and reinserting it at the same index keeps the range at the
                    // first limiter's position.
                    int index = searchTerms.IndexOf(fromSearchTerm);
                    searchTerms.Remove(fromSearchTerm);
                    fromSearchTerm.Text = string.Format("{0}-{1}", fromSearchTerm.Text, toSearchTerm.Text);
                    searchTerms.Insert(index, fromSearchTerm);
                    searchTerms.Remove(toSearchTerm);
                }
                return searchTerms;
            }
            catch (Exception exception)
            {
                // On any exception the failure is logged and an unmerged copy of the list is
                // returned, so query building goes on without limiter merging.
                ApplicationInsights.Telemetry.TrackException(exception, flow: ApplicationInsights.ExceptionFlow.Async);
                return this.ToList();
            }

        }
        //-----------------------------------------------
        #endregion

        #region IsEmtpyQuery
        //-----------------------------------------------
        public bool IsEmtpyQuery(Transformer transformer)
        {
            // An empty collection counts as empty. The loop stops at the first term that is not
            // empty.
            foreach (SearchTerm searchTerm in this)
            {
                if (!searchTerm.IsEmptySearchTerm(transformer))
                    return false;
            }
            return true;
        }
        //-----------------------------------------------
        #endregion

        #region Load and Save
        //-----------------------------------------------
        internal void Load(XmlReader r)
        {
            // ReadToFollowing finds the next SearchTerm element in document order at any depth. It
            // does not clear existing items, so repeated loads append.
            while (r.ReadToFollowing("SearchTerm"))
            {
                // The subtree reader confines the SearchTerm constructor to one element. Disposing
                // it leaves the outer reader at that element's end, so the next search starts
                // after it.
                using (var subReader = r.ReadSubtree())
                {
                    Add(new SearchTerm(subReader));
                }
            }
        }
        //-----------------------------------------------
        internal void Save(XmlWriterSafe w, string localName)
        {
            // Each term is written as a SearchTerm element inside localName, which is the element
            // name Load searches for.
            w.WriteStartElement(localName);
            foreach (SearchTerm searchTerm in this)
            {
                searchTerm.Save(w, "SearchTerm");
            }
            w.WriteEndElement();
        }
        //-----------------------------------------------
        #endregion


        #region ToHttpQueryString
        //-----------------------------------------------
        private string ToHttpQueryString(Transformer transformer)
        {
            // i counts terms already written. The first term gets no operator before it.
            StringBuilder sb = new StringBuilder();
            int i = 0;
            // Version 2 or later uses the prepared terms, configured operator words, groups and
            // fixed set values. Older versions use the raw terms with '+' and '-' prefixes.
            if (transformer.GarvetroVersion.Major >= 2)
            {
                bool? supportGroups = transformer.OnlineImportSettings.QuerySettings.SearchAttributes.SupportGroups;
                // When the settings leave group support unset, only the "Aleph" database type
                // turns it on. Otherwise null behaves like false and no parentheses are written.
                if (supportGroups == null && transformer.OnlineImportSettings.DatabaseType == "Aleph")
                {
                    supportGroups = true;
                }
                foreach (SearchTerm searchTerm in PrepareSearchTerms(transformer))
                {
                    // The resolved attribute is stored on the term itself. For non-limiter terms
                    // these are this collection's own objects, so the assignment stays after the
                    // call.
                    searchTerm.SearchAttribute = transformer.OnlineImportSettings.QuerySettings.SearchAttributes[searchTerm.SearchAttributeType];

                    // PICA terms get no joining operator here; ToPICAQueryString is given the
                    // index i instead.
                    if (transformer.OnlineImportSettings.DatabaseType != "PICA" && i > 0)
                    {
                        switch (searchTerm.Operator)
                        {
                            case SearchTermOperator.And:
                                // An empty operator word joins terms with a single space. With
                                // AndValue "AND" the separator is " AND ".
                                if (transformer.OnlineImportSettings.QuerySettings.SearchAttributes.AndValue.Length > 0)
                                {
                                    sb.AppendFormat(" {0} ", transformer.OnlineImportSettings.QuerySettings.SearchAttributes.AndValue);
                                }
                                else
                                {
                                    sb.AppendFormat(" ");
                                }
                                break;

                            case SearchTermOperator.Not:
                                if (transformer.OnlineImportSettings.QuerySettings.SearchAttributes.NotValue.Length > 0)
                                {
                                    sb.AppendFormat(" {0} ", transformer.OnlineImportSettings.QuerySettings.SearchAttributes.NotValue);
                                }
                                else
                                {
                                    sb.AppendFormat(" ");
                                }
                                break;

                            case SearchTermOperator.Or:
                                if (transformer.OnlineImportSettings.QuerySettings.SearchAttributes.OrValue.Length > 0)
                                {
                                    sb.AppendFormat(" {0} ", transformer.OnlineImportSettings.QuerySettings.SearchAttributes.OrValue);
                                }
                                else
                                {
                                    sb.AppendFormat(" ");
                                }
                                break;

                            // Any other operator value adds no separator, so the terms run
                            // together.
                            default:
                                break;
                        }
                    }
                    // Parentheses are written only when group support is true; otherwise the
                    // BeginGroup and EndGroup flags are ignored.
                    if (supportGroups == true && searchTerm.BeginGroup)
                    {
                        sb.Append(" ( ");
                    }

                    if (transformer.OnlineImportSettings.DatabaseType == "PICA")
                    {
                        sb.Append(searchTerm.ToPICAQueryString(transformer, i));
                    }
                    else
                    {
                        sb.Append(searchTerm.ToHttpQueryStringEx(transformer));
                    }

                    if (supportGroups == true && searchTerm.EndGroup)
                    {
                        sb.Append(" ) ");
                    }
                    i++;
                }
                // After the terms, each attribute with a SetValue is appended as a fixed condition
                // joined by AndValue.
                foreach (SearchAttribute searchAttribute in transformer.OnlineImportSettings.QuerySettings.SearchAttributes)
                {
                    if (!string.IsNullOrEmpty(searchAttribute.SetValue))
                    {
                        string format = transformer.OnlineImportSettings.QuerySettings.Format;
                        if (string.IsNullOrEmpty(format))
                        {
                            // With the default format, attribute Value "dc.type" and SetValue
                            // "book" give ` AND dc.type="book"` when AndValue is "AND".
                            format = "{0}=\"{1}\"";
                        }
                        else
                        {
                            // A custom format names its placeholders {Term} and {SearchAttribute}.
                            // They are rewritten to positional slots so that AppendFormat below
                            // receives the value first and the set value second.
                            format = format.Replace("{Term}", "{1}");
                            format = format.Replace("{SearchAttribute}", "{0}");
                        }
                        sb.Append(" " + transformer.OnlineImportSettings.QuerySettings.SearchAttributes.AndValue);
                        sb.AppendFormat(" " + format, searchAttribute.Value, searchAttribute.SetValue);
                    }
                }

            }
            else
            {
                // The older path skips PrepareSearchTerms, so limiter terms are not merged into a
                // range.
                foreach (SearchTerm searchTerm in this)
                {
                    searchTerm.SearchAttribute = transformer.OnlineImportSettings.QuerySettings.SearchAttributes[searchTerm.SearchAttributeType];
                    if (i > 0)
                    {
                        // Only Not gets '-'; And, Or and any other operator all get '+'.
                        if (searchTerm.Operator == SearchTermOperator.Not)
                        {
                            sb.Append("-");
                        }
                        else
                        {
                            sb.Append("+");
                        }
                    }
                    sb.Append(searchTerm.ToHttpQueryString());
                    i++;
                }
            }
            return sb.ToString();
        }
        //-----------------------------------------------
        #endregion

        /// <summary>
        /// Builds an string that can be used as Z3950 parameter "query"
        /// from search terms i.e. "Title:Farm CreateDate:1990-1995 City:Stockholm Publisher:KTH"
        /// </summary>
        /// <param name="transformer"></param>
        /// <returns></returns>
        /// <remarks>http://svn.indexdata.com/pazpar2/wiki/CclGrammar</remarks>
        /// <remarks>http://svn.indexdata.com/pazpar2/wiki/Z3950ClientTutorial</remarks>
        /// <remarks>http://www.loc.gov/z3950/agency/defns/bib1.html</remarks>
        /// <remarks>http://zone.ni.com/reference/en-XX/help/370051U-01/mxcncpts/classic_z3950/</remarks>
        private string ToZ3950QueryString(Transformer transformer)
        {
            // The groups are built from the prepared terms, so limiter ranges are already merged.
            SearchTermGroupCollection groupCol = new SearchTermGroupCollection();
            groupCol.CreateGroup(PrepareSearchTerms(transformer));
            return groupCol.ToZ3950QueryString(transformer);
        }
        /// <summary>
        /// Builds a plain query string from the terms of this <see cref="SearchTermCollection"/> and the given <see cref="SearchAttributeCollection"/>.
        /// </summary>
        /// <param name="searchAttributes">The <see cref="SearchAttributeCollection"/> to use.</param>
        /// <returns></returns>
        /// <example>
        /// searchTermCollection.ToPlainQueryString(onlineImportSettings.QuerySettings.SearchAttributes);
        /// </example>
        public string ToPlainQueryString(SearchAttributeCollection searchAttributes)
        {
            // The raw terms are used with no limiter merging, since no transformer is available.
            SearchTermGroupCollection groupCol = new SearchTermGroupCollection();
            groupCol.CreateGroup(this);
            return groupCol.ToPlainQueryString(searchAttributes);
        }
        //-----------------------------------------------
        public string ToQueryString(Transformer transformer)
        {
            // Only port 80 selects HTTP; every other port, including other HTTP ports, goes to
            // Z39.50.
            if (transformer.OnlineImportSettings.Port == 80)
                return ToHttpQueryString(transformer);
            else
                return ToZ3950QueryString(transformer);
        }
        #endregion

        #region IXmlSerializable
        //-----------------------------------------------
        XmlSchema IXmlSerializable.GetSchema()
        {
            // No schema is provided.
            return null;
        }
        //-----------------------------------------------
        void IXmlSerializable.ReadXml(XmlReader r)
        {
            // Loading through a subtree reader keeps ReadToFollowing from running past this
            // collection's element into the caller's XML.
            using (var subReader = r.ReadSubtree())
            {
                this.Load(subReader);
            }
            // Moves the outer reader past the collection's end element so the caller goes on with
            // the next node.
            r.Read();
        }
        //-----------------------------------------------
        void IXmlSerializable.WriteXml(XmlWriter w)
        {
            // The serializer has already opened the root element, so Save writes a nested
            // SearchTerms element. Load still finds its SearchTerm children because it searches at
            // any depth.
            XmlWriterSafe writer = XmlWriterSafe.Create(w);
            this.Save(writer, "SearchTerms");
        }
        //-----------------------------------------------
        #endregion

        #region Indexers

        #region SearchAttributeType
        //-----------------------------------------------
        public SearchTerm this[SearchAttributeType searchAttributeType]
        {
            get
            {
                // Returns the first term of that type, or null when none matches.
                return this.Find(searchTerm => (searchTerm.SearchAttributeType == searchAttributeType));
            }
        }

        #endregion

        #endregion
    }
}
