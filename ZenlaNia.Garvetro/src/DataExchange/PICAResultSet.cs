/*
 * Downloads single records of a PICA search using the set, TTL and optional SID captured by
 * PICAFetcher. GetRecordAsync assembles a DWN URL for one record, sends the search's cookie
 * container with it and decodes the reply with the code page named by the record layout.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace ZenlaNia.Garvetro.DataExchange
{
    internal class PICAResultSet : IFetchResultSet
    {
        #region Variables

        private CookieContainer _cookies;
        private Int32           _count;
        private Transformer         Transformer;
        private String          _set;
        private String          _ttl;
        private String          _sid;
        private Encoding        _encoding;
        /// <summary>
        /// Value sent as PRS in each download; an element set of "F" leaves it at DEFAULT, any
        /// other element set is sent as it stands.
        /// </summary>
        private String          _prs = "DEFAULT";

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

        internal PICAResultSet(CookieContainer cookies, Transformer transformer, Int32 count, String set, String ttl, String sid)
        {
            _cookies = cookies;
            _count = count;
            Transformer = transformer;
            _set = set;
            _ttl = ttl;
            _sid = sid;
            // A non-numeric or unknown code page throws here, during construction.
            _encoding = Encoding.GetEncoding(Convert.ToInt32(transformer.RecordLayout.Encoding));

            if (transformer.OnlineImportSettings.ElementSet != "F")
                _prs = transformer.OnlineImportSettings.ElementSet;
        }
        #endregion

        #region Methods

        public async Task<string> GetRecordAsync(Int32 index, CancellationToken token)
        {
            // Placeholders filled by the string.Format below: 0 server, 1 set, 2 TTL, 3 one-based
            // record number used for both FRST and LAST, 4 PRS, 5 database, 6 SID.
            var url = "SET={1}/TTL={2}/DWN?FRST={3}&LAST={3}&PRS={4}";

            if (!string.IsNullOrEmpty(Transformer.OnlineImportSettings.DatabaseName))
                url = "DB={5}/" + url;

            // The SID prefix is added after the DB prefix, so it ends up leftmost: with both the
            // path reads "SID=s/DB=d/SET=...".
            if (!string.IsNullOrEmpty(_sid))
                url = "SID={6}/" + url;

            // Example: index 4, set "3", TTL "1", no database or SID and element set "F" give
            // "{server}/SET=3/TTL=1/DWN?FRST=5&LAST=5&PRS=DEFAULT".
            url = string.Format("{0}/" +url,
                                Transformer.OnlineImportSettings.ServerAddress,
                                _set,
                                _ttl,
                                (index + 1).ToString(),
                                _prs,
                                Transformer.OnlineImportSettings.DatabaseName,
                                _sid);

            var request = HttpWebRequestEx.Create(url);
            request.CookieContainer = _cookies;
            request.UserAgent = "Mozilla/5.0 (Windows NT 6.3; Win64; x64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/44.0.2403.30 Safari/537.36";

            using(var reader = new StreamReader(request.GetResponse().GetResponseStream(), _encoding))
            {
                return await reader.ReadToEndAsync();
            }
        }

        #endregion
    }
}
