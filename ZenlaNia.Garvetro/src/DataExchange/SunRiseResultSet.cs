/*
 * Downloads single records of a SunRise or TouchPoint search through the hitOutput.do text export,
 * sending the cookies from the search and decoding each reply with the encoding the fetcher chose.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace ZenlaNia.Garvetro.DataExchange
{
    internal class SunriseResultSet : IFetchResultSet
    {
        #region Variables

        private CookieContainer _cookies;
        private Int32           _count;
        private Encoding        _encoding;
        private String          _serverAddress;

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

        internal SunriseResultSet(CookieContainer cookies, Int32 count, Encoding encoding, String serverAddress)
        {
            _cookies         = cookies;
            _count           = count;
            _encoding        = encoding;
            _serverAddress   = serverAddress;
        }

        #endregion

        #region Methods

        public async Task<string> GetRecordAsync(Int32 index, CancellationToken token)
        {
            // The one-based record number is used for both hitFrom and hitTo, so index 0 exports
            // hit 1 alone; as in the fetcher, the server address is joined without an added slash.
            var request = HttpWebRequestEx.Create($"{ _serverAddress }hitOutput.do?methodToCall=save&IGRSCPos=0&size=1&back=-1&listType=full&listFormat=txt&hitPart=pages&hitFrom={ (index + 1).ToString() }&hitTo={ (index + 1).ToString() }&email=&subject=");
            request.UserAgent = "Mozilla/5.0 (Windows NT 6.3; Win64; x64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/44.0.2403.30 Safari/537.36";
            request.CookieContainer = _cookies;
            
            using(var reader = new StreamReader(request.GetResponse().GetResponseStream(), _encoding))
            {
                return await reader.ReadToEndAsync();
            }
        }

        #endregion
    }
}
