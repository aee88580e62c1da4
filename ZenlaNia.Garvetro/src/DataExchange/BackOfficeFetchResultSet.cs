/*
 * Fetches records one at a time from a back-office web API, making one HTTP request per record and
 * identifying the result set by a token. Each record arrives as Base64 inside a JSON array and is
 * returned as decoded UTF-8 text.
 */
using System;
using System.Configuration;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace ZenlaNia.Garvetro.DataExchange
{
	internal class BackOfficeFetchResultSet : IFetchResultSet
	{
		#region Variables

		readonly string _token;

		/// <summary>
		/// This container is shared with whoever created the instance, so cookies set by earlier
		/// responses are sent with every record request.
		/// </summary>
		readonly CookieContainer _cookies;

		#endregion

		#region Constructors

		internal BackOfficeFetchResultSet(int count, string token, CookieContainer cookies)
		{
			Count = count;
			_token = token;
			_cookies = cookies;
		}

		#endregion

		#region Properties

		public int Count { get; set; }

		#endregion

		#region Methods

		public async Task<string> GetRecordAsync(int index, CancellationToken token)
		{
			var apiCall = $"{ ConfigurationManager.AppSettings[ "BackOfficeUrl" ] }/api/OnlineSearch/GetRecords?index={ index }&count=1&token={ _token }";

			using(var handler = new HttpClientHandler { CookieContainer = _cookies })
			using(var client  = new HttpClient(handler))
			{
				client.Timeout = TimeSpan.FromSeconds(20);
				// A non-success status throws HttpRequestException at the next line, and a reply
				// slower than 20 seconds also fails.
				var result = await client.GetAsync(apiCall);

				result.EnsureSuccessStatusCode();

				var records = await result.Content.ReadAsAsync<JArray>();

				if(records.Count == 0)
					return null;

				var recordBase64 = records[ 0 ][ "Raw" ].Value<string>();

				// An empty JSON array yields null, but a missing or empty Raw value throws instead
				// of returning an empty record.
				if(String.IsNullOrEmpty(recordBase64))
					throw new NullReferenceException();

				var raw = Convert.FromBase64String(recordBase64);

				return Encoding.UTF8.GetString(raw);
			}
		}

		#endregion
	}
}
