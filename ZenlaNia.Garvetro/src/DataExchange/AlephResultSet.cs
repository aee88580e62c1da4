/*
 * Holds the outcome of an Aleph search and downloads one record at a time through the server's
 * short-mail export. The constructor picks the export format from the record layout and the text
 * encoding from its numeric code page. GetRecordAsync asks for a one-record range in that format
 * under the session id found by AlephFetcher, finds the link to the generated file in the HTML
 * reply and downloads that file with the chosen encoding.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace ZenlaNia.Garvetro.DataExchange
{
    internal class AlephResultSet : IFetchResultSet
    {
        #region Variables

        private Int32      _count;
        private Transformer     Transformer;
        private String     _sessionId;
        private Encoding   _encoding;
        private String     _format = "001";

        #endregion

        #region Properties

        public Int32 Count
        {
            get
            {
                return _count;
            }
        }

        #endregion

        #region Constructors

        internal AlephResultSet(CookieContainer cookies, Transformer transformer, Int32 count, String sessionId)
        {
            _count               = count;
            Transformer             = transformer;
            _sessionId           = sessionId;
            // RecordLayout.Encoding is read as a numeric code page; non-numeric text makes
            // Convert.ToInt32 throw and an unknown code page makes GetEncoding throw, both during
            // construction.
            _encoding            = Encoding.GetEncoding(Convert.ToInt32(transformer.RecordLayout.Encoding));

            // The tests run in order, so a layout with a subfield delimiter keeps "001" even when
            // its record tag layout also contains a colon.
            if (!string.IsNullOrEmpty(transformer.RecordLayout.SubfieldDelimiter))
                _format = "001"; // 001; returns all subfields and labelfields; other possible values: XRIS; JIS; ENDN

            else if (transformer.RecordLayout.RecordTagLayout.IndexOf(":") != -1)
                _format = "999";

            else
                _format = "777";
        }
        #endregion

        #region Methods

        public async Task<string> GetRecordAsync(Int32 index, CancellationToken token)
        {
            // index is zero-based while the server range is one-based: index 0 requests range=1, a
            // single record.
            var url     = string.Format("{0}/F/{1}?func=short-mail&records=RANGE&range={2}&format={3}&encoding=UTF_TO_WEB_MAIL+++++&SUBJECT=&EMAIL=",
                                        Transformer.OnlineImportSettings.ServerAddress,
                                        _sessionId,
                                       (index + 1).ToString(),
                                       _format); // XRIS, ENDN

            var request = HttpWebRequestEx.Create(url);
            request.UserAgent = "Mozilla/5.0 (Windows NT 6.3; Win64; x64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/44.0.2403.30 Safari/537.36";

            String text = string.Empty;

            // The export page is read with the reader's default UTF-8 decoding; only the
            // downloaded file below uses the layout's code page.
            using (var reader = new StreamReader(request.GetResponse().GetResponseStream()))
            {
                text = await reader.ReadToEndAsync();
            }

            // Takes the first anchor whose href ends in one of the listed extensions; with no
            // match fileName is empty and the method returns an empty string.
            var match           = Regex.Match(text, "<a.+?href=(?<FILENAME>.+?(\\.txt|\\.ris|\\.enw|\\.end|\\.bib|\\.sav))\".*?>"); // Legacy | New(ris) | Reference Manager(enw) | EndNote(end) | Bibtex(bib) | Lit Link(sav)
            var fileName        = match.Groups["FILENAME"].Value;

            // For href="..." the capture begins with the opening quote, since only the closing
            // quote is matched outside the group, so quotes are removed before the name is used.
            fileName = Regex.Replace(fileName, @"""", string.Empty); // Remove quote characters
            
            // A root-relative link is made absolute with the scheme, host and port of the export
            // request.
            if (fileName.StartsWith("/"))
                fileName = request.RequestUri.GetLeftPart(UriPartial.Authority) + fileName;

            if (!string.IsNullOrEmpty(fileName))
            {
                request              = HttpWebRequestEx.Create(fileName);
                
                // The exported file is decoded with the code page chosen in the constructor.
                using (var reader = new StreamReader(request.GetResponse().GetResponseStream(), _encoding))
                {
                    return await reader.ReadToEndAsync();
                }
            }

            return string.Empty;
        }

        #endregion
    }
}
