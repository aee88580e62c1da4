/*
 * Builds URLs for a back-office web API from the BackOfficeUrl app setting, the controller type
 * and a method name, and sends GET and POST requests that carry JSON bodies and return JSON
 * results. Each call creates its own HttpClient through one of two factories. The default factory
 * adds the language, custom, contact, account and client headers, while the gzip factory adds only
 * compression headers. Every response goes through ValidateResponse, which maps 404 and 407 to
 * false, records proxy failures in a static flag shared by all instances, and rethrows any other
 * unsuccessful status. Most public methods catch exceptions, report them to Telemetry and return
 * null, default or zero instead.
 */
using ZenlaNia.Garvetro.Shared;
using ZenlaNia.Collections;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZenlaNia.Azure;
using ZenlaNia.ApplicationInsights;
using ZenlaNia.Garvetro.Metadata;
using ZenlaNia.Garvetro.Citations;
using ZenlaNia.Garvetro.Licensing;

namespace ZenlaNia.Garvetro.BackOffice
{
	/// <summary>
	/// Each instance is bound to one controller type, which is formatted into every URL as its enum
	/// name, for example ".../api/CitationStyle/getCount?...".
	/// </summary>
	public class ServiceManager
	{
		/// <summary>
		/// Fixed at construction. It selects the API route, the contact-key header and the request
		/// timeout.
		/// </summary>
		private ControllerType _controllerType;
		/// <summary>
		/// Appended as the auth query parameter on POST URLs. string.Format renders null as an
		/// empty string, so instances built with the public constructor send "auth=" with no value.
		/// </summary>
		private string _authenticationToken;
		private static string _garvetroVersion;

		/// <summary>
		/// Copied into the default headers of every client built by GetDefaultHttpClient, but not
		/// by the gzip factory. A "ClientId" entry here replaces the built-in value instead of
		/// adding a second one.
		/// </summary>
		public Dictionary<string, string> CustomHeaders { get; } = new Dictionary<string, string>();

		public ServiceManager(ControllerType controllerType)
			: this(controllerType, null)
		{

		}

		/// <summary>
		/// Account keys are always requested, but the contact key is requested only for the AddOns
		/// controller.
		/// </summary>
		internal ServiceManager(ControllerType controllerType, string authenticationToken)
		{
			_controllerType = controllerType;
			_authenticationToken = authenticationToken;

			IncludeAccountKey = true;
			IncludeContactKey = _controllerType == ControllerType.AddOns;
		}

		#region Public Properties

		/// <summary>
		/// Computed once per process and cached in a static field, so all instances send the same
		/// garvetroVersion value.
		/// </summary>
		internal static string GarvetroVersion
		{
			get
			{
				if (_garvetroVersion == null)
				{
					_garvetroVersion = VersionConverter.ConvertVersionToInteger(Environment.InformationalVersion).ToString();
				}

				return _garvetroVersion;
			}
		}

		#endregion

		#region Private Properties

		private bool IncludeAccountKey
		{
			get;
			set;
		}

		private bool IncludeContactKey
		{
			get;
			set;
		}

		/// <summary>
		/// Static, so one instance's response changes what every other instance reports. It is set
		/// on a 407 response, cleared on any other response except 404, and left unchanged by a
		/// 404.
		/// </summary>
		public static bool ProxyAuthenticationRequired { get; private set; }

		#endregion

		#region Citation Styles

		/// <summary>
		/// Blocks on the POST and returns null only for 404 or 407. Any other failure status or
		/// network error is not caught here, so it reaches the caller.
		/// </summary>
		internal IEnumerable<CitationStyleDerivedInfo> AddOrUpdateDerivedCitationStyles(IEnumerable<CitationStyleDerivedInfo> infos)
		{
			var query = string.Format("{0}/api/{1}/{2}?garvetroVersion={3}&auth={4}", ConfigurationManager.AppSettings["BackOfficeUrl"], _controllerType, nameof(AddOrUpdateDerivedCitationStyles), ServiceManager.GarvetroVersion, _authenticationToken);
			using var client = this.GetDefaultHttpClient();
			var content = new StringContent(JsonConvert.SerializeObject(infos), Encoding.UTF8, "application/json");
			var task = client.PostAsync(query, content);
			var response = task.Result;
			if (!ValidateResponse(response)) return null;
			var responseString = response.Content.ReadAsStringAsync();
			return JsonConvert.DeserializeObject<IEnumerable<CitationStyleDerivedInfo>>(responseString.Result);
		}

		/// <summary>
		/// Unlike the batch version, a 404 or 407 raises ApplicationException carrying the reason
		/// phrase instead of returning null.
		/// </summary>
		internal async Task<CitationStyleDerivedInfo> AddOrUpdateDerivedCitationStyleAsync(CitationStyleDerivedInfo info, CancellationToken cancellationToken)
		{
			var query = string.Format("{0}/api/{1}/{2}?garvetroVersion={3}&auth={4}", ConfigurationManager.AppSettings["BackOfficeUrl"], _controllerType, "AddOrUpdateDerivedCitationStyle", ServiceManager.GarvetroVersion, _authenticationToken);
			using var client = this.GetDefaultHttpClient();
			var content = new StringContent(JsonConvert.SerializeObject(info), Encoding.UTF8, "application/json");
			var response = await client.PostAsync(query, content, cancellationToken);
			if (!ValidateResponse(response)) throw new ApplicationException(response.ReasonPhrase);
			return JsonConvert.DeserializeObject<CitationStyleDerivedInfo>(response.Content.ReadAsStringAsync().Result);
		}

		/// <summary>
		/// Follows the same pattern as AddOrUpdateDerivedCitationStyles: it blocks on the POST,
		/// returns null on 404 or 407, and lets other failures propagate.
		/// </summary>
		internal IEnumerable<CitationStyleDerivedInfo> DeleteDerivedCitationStyles(IEnumerable<CitationStyleDerivedInfo> infos)
		{
			var query = string.Format("{0}/api/{1}/{2}?garvetroVersion={3}&auth={4}", ConfigurationManager.AppSettings["BackOfficeUrl"], _controllerType, nameof(DeleteDerivedCitationStyles), ServiceManager.GarvetroVersion, _authenticationToken);
			using var client = this.GetDefaultHttpClient();
			var content = new StringContent(JsonConvert.SerializeObject(infos), Encoding.UTF8, "application/json");
			var task = client.PostAsync(query, content);
			var response = task.Result;
			if (!ValidateResponse(response)) return null;
			var responseString = response.Content.ReadAsStringAsync();
			return JsonConvert.DeserializeObject<IEnumerable<CitationStyleDerivedInfo>>(responseString.Result);
		}

		/// <summary>
		/// The response body is ignored. The result is false for 404 or 407, true for any success,
		/// and other failures throw from ValidateResponse.
		/// </summary>
		internal async Task<bool> DeleteDerivedCitationStyleAsync(CitationStyleDerivedInfo info, CancellationToken cancellationToken)
		{
			var query = string.Format("{0}/api/{1}/{2}?garvetroVersion={3}&auth={4}", ConfigurationManager.AppSettings["BackOfficeUrl"], _controllerType, "DeleteDerivedCitationStyle", ServiceManager.GarvetroVersion, _authenticationToken);
			using var client = this.GetDefaultHttpClient();
			var content = new StringContent(JsonConvert.SerializeObject(info), Encoding.UTF8, "application/json");
			var response = await client.PostAsync(query, content, cancellationToken);
			if (!ValidateResponse(response)) return false;
			return true;
		}

		/// <summary>
		/// Answers only for a CitationStyle instance and a non-empty master id, and returns null
		/// otherwise. This GET sends no auth parameter.
		/// </summary>
		internal async Task<IEnumerable<CitationStyleDerivedInfo>> GetCitationStyleDerivedInfosAsync(string masterId, CancellationToken cancellationToken)
		{
			if (string.IsNullOrEmpty(masterId)) return null;
			if (_controllerType != ControllerType.CitationStyle) return null;
			var query = string.Format("{0}/api/{1}/getDerivedInfosByMasterId?masterId={2}&garvetroVersion={3}", ConfigurationManager.AppSettings["BackOfficeUrl"], _controllerType, masterId, ServiceManager.GarvetroVersion);
			try
			{
				using var client = this.GetDefaultHttpClient();
				var response = await client.GetAsync(query, cancellationToken);
				if (!this.ValidateResponse(response)) return null;
				var responseString = await response.Content.ReadAsStringAsync();
				return JsonConvert.DeserializeObject<IEnumerable<CitationStyleDerivedInfo>>(responseString);
			}
			catch (Exception ex)
			{
				// Failures of any kind, including errors rethrown by ValidateResponse, end here,
				// and the method returns null.
				Telemetry.TrackException(ex, SeverityLevel.Error, ExceptionFlow.Eat, ("url", query));
			}

			return default;
		}
		#endregion

		#region HeaderInfo

		/// <summary>
		/// The caller owns the returned client and disposes it. Every call site in this class does
		/// so with a using declaration.
		/// </summary>
		private HttpClient GetDefaultHttpClient()
		{
			var client = new HttpClient();
			//HINT: Hunter doesn't have an AddOnRegistry entry because it is a Quasi-AddOn. That means we have to authenticate against the service. We'll use the default time-out of 100 seconds for now, because its service client might be slow.
			if (_controllerType != ControllerType.Hunter) client.Timeout = TimeSpan.FromSeconds(10);
			
			client.DefaultRequestHeaders.ExpectContinue = false;
			// Sends the two-letter UI language of the calling thread, so the same request can
			// differ by thread culture.
			client.DefaultRequestHeaders.Add("Language", System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName);

			foreach (var header in CustomHeaders)
			{
				client.DefaultRequestHeaders.Add(header.Key, header.Value);
			}

			// Contact and account headers are sent only while logged in. If reading them throws,
			// the exception is reported and the client keeps whatever headers were added up to
			// that point.
			if (GarvetroAccount.IsLoggedIn)
			{
				try
				{
					if (IncludeContactKey)
					{
						client.DefaultRequestHeaders.Add("ContactKey", GarvetroAccount.ContactKey);
					}

					// No AccountKey header is sent until license collection has finished. After
					// that, the header holds the distinct keys of verified, valid account licenses
					// with non-empty keys, with ";" passed as the separator. Two such licenses
					// with keys A and B give "A;B".
					if (IncludeAccountKey && GarvetroEngine.LicenseManager.IsAccountLicenseCollectionFinished)
					{
						var accountKeys = CollectionUtility.ToString(GarvetroEngine.LicenseManager.Licenses.OfType<AccountLicense>().Where(lic => !string.IsNullOrEmpty(lic.AccountKey) && lic.IsVerified && lic.IsValid).Select(lic => lic.AccountKey).Distinct(), ";");
						client.DefaultRequestHeaders.Add("AccountKey", accountKeys);
					}
				}
				catch (Exception ex)
				{
					Telemetry.TrackException(ex);
				}
			}
			
			// Checked last so that a ClientId supplied through CustomHeaders takes precedence over
			// the default value.
			if (!client.DefaultRequestHeaders.Contains("ClientId")) client.DefaultRequestHeaders.Add("ClientId", "GarvetroDesktopClient");

			return client;
		}

		/// <summary>
		/// Used only for getById requests. It adds none of the language, custom, contact, account
		/// or ClientId headers, and its timeout is 10 seconds for every controller type, Hunter
		/// included.
		/// </summary>
		private HttpClient GetDefaultHttpClientWithGZipCompression()
		{
			HttpClient client = null;
			var httpClientHandler = new HttpClientHandler();
			// Accept-Encoding is requested only when the handler can decompress. Otherwise a plain
			// client is used and the server is not asked to compress.
			if (httpClientHandler.SupportsAutomaticDecompression)
			{
				httpClientHandler.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;

				client = new HttpClient(httpClientHandler);
				client.DefaultRequestHeaders.AcceptEncoding.Add(StringWithQualityHeaderValue.Parse("gzip"));
				client.DefaultRequestHeaders.AcceptEncoding.Add(StringWithQualityHeaderValue.Parse("deflate"));
			}
			else
				client = new HttpClient();

			client.Timeout = TimeSpan.FromSeconds(10);
			client.DefaultRequestHeaders.ExpectContinue = false;
			return client;
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Whether the account may format publications with placeholders, as the back office says; null when it
		/// gives no answer (no network, an error), so the caller's stored setting decides.
		/// </summary>
		public static Task<bool?> IsPlaceholdersFeatureAllowed()
		{
			// Passing string.Empty selects the string overload of GetAsync, so a failure returns
			// null instead of throwing.
			return new ServiceManager(ControllerType.CitationStyle).GetAsync<bool?>(nameof(IsPlaceholdersFeatureAllowed), CancellationToken.None, string.Empty);
		}

		/// <summary>
		/// With no query, the URL ends in "?garvetroVersion=...". With a query, its string goes
		/// first, giving "?a=1&amp;garvetroVersion=...". Overload resolution prefers the private
		/// single-string Get, so that method fetches the finished URL.
		/// </summary>
		public T Get<T>(string method, ServiceInfoQuery query = null)
		{
			var url = query == null ? string.Format("{0}/api/{1}/{2}?garvetroVersion={3}", ConfigurationManager.AppSettings["BackOfficeUrl"], _controllerType, method, ServiceManager.GarvetroVersion) :
			string.Format("{0}/api/{1}/{2}?{3}&garvetroVersion={4}", ConfigurationManager.AppSettings["BackOfficeUrl"], _controllerType, method, query.BuildQueryString(), ServiceManager.GarvetroVersion);
			return Get<T>(url);
		}

		/// <summary>
		/// A null or empty query string produces the same URL as omitting the query.
		/// </summary>
		public T Get<T>(string method, string query)
		{
			var url = string.IsNullOrEmpty(query) ? string.Format("{0}/api/{1}/{2}?garvetroVersion={3}", ConfigurationManager.AppSettings["BackOfficeUrl"], _controllerType, method, ServiceManager.GarvetroVersion) :
			string.Format("{0}/api/{1}/{2}?{3}&garvetroVersion={4}", ConfigurationManager.AppSettings["BackOfficeUrl"], _controllerType, method, query, ServiceManager.GarvetroVersion);
			return Get<T>(url);
		}

		/// <summary>
		/// A null query becomes an empty string, which the string overload turns into a URL with no
		/// extra parameters.
		/// </summary>
		public async Task<T> GetAsync<T>(string method, CancellationToken cancellationToken, ServiceInfoQuery query = null)
		{
			if (query == null) return await this.GetAsync<T>(method, cancellationToken, string.Empty);
			else return await this.GetAsync<T>(method, cancellationToken, query.BuildQueryString());
		}

		public async Task<T> GetAsync<T>(string method, CancellationToken cancellationToken, string query, bool throwOnError = false)
		{
			// Returns default without building a URL or making any request when no network is
			// reported.
			if (!Net.NetworkInformation.IsNetworkAvailable) return default(T);

			var url = string.IsNullOrEmpty(query) ? string.Format("{0}/api/{1}/{2}?garvetroVersion={3}", ConfigurationManager.AppSettings["BackOfficeUrl"], _controllerType, method, ServiceManager.GarvetroVersion) :
			string.Format("{0}/api/{1}/{2}?{3}&garvetroVersion={4}", ConfigurationManager.AppSettings["BackOfficeUrl"], _controllerType, method, query, ServiceManager.GarvetroVersion);
			try
			{
				Telemetry.TrackTrace("BackOffice GetAsync", SeverityLevel.Verbose, ("url", url));
				
				using var client = this.GetDefaultHttpClient();
				var response = await client.GetAsync(url, cancellationToken);
				if (!this.ValidateResponse(response))
				{
					if (throwOnError) response.EnsureSuccessStatusCode();
					return default;
				}

				var responseString = await response.Content.ReadAsStringAsync();
				var instance = JsonConvert.DeserializeObject<T>(responseString);

				return instance;
			}
			catch (NotConnectedToCloudException) { }
			catch (TaskCanceledException e)
			{
				Telemetry.TrackTrace(e.Message);
			}
			catch (Exception ex)
			{
				Telemetry.TrackException(ex, SeverityLevel.Warning, ExceptionFlow.Eat, ("url", url));
			}

			return default;
		}
		/// <summary>
		/// Blocks the calling thread on the request and on reading the body. Any failure, including
		/// 404, 407 and deserialization errors, yields default(T).
		/// </summary>
		private T Get<T>(string url)
		{
			try
			{
				using var client = this.GetDefaultHttpClient();
				var response = client.GetAsync(url).Result;
				if (!this.ValidateResponse(response))
				{
					return default;
				}

				var responseString = response.Content.ReadAsStringAsync().Result;
				var instance = JsonConvert.DeserializeObject<T>(responseString);

				return instance;
			}
			catch (TaskCanceledException e)
			{
				Telemetry.TrackTrace(e.Message);
			}
			catch (Exception ex)
			{
				Telemetry.TrackException(ex, SeverityLevel.Warning, ExceptionFlow.Eat, ("url", url));
			}

			return default;
		}

		/// <summary>
		/// The asynchronous counterpart of the blocking Get. It takes a finished URL and maps any
		/// failure to default(T).
		/// </summary>
		private async Task<T> GetAsync<T>(string url, CancellationToken cancellationToken)
		{
			try
			{
				using var client = this.GetDefaultHttpClient();
				var response = await client.GetAsync(url, cancellationToken);
				if (!this.ValidateResponse(response))
				{
					return default;
				}

				var responseString = await response.Content.ReadAsStringAsync();
				var instance = JsonConvert.DeserializeObject<T>(responseString);

				return instance;
			}
			catch (TaskCanceledException e)
			{
				Telemetry.TrackTrace(e.Message);
			}
			catch (Exception ex)
			{
				Telemetry.TrackException(ex, SeverityLevel.Warning, ExceptionFlow.Eat, ("url", url));
			}

			return default;
		}

		/// <summary>
		/// The response comes back already validated, so null means 404, 407 or a reported error.
		/// Only reading and deserializing the body are guarded here.
		/// </summary>
		public T GetById<T>(string id)
		{
			var response = GetResponseById(id);
			if (response == null) return default;

			try
			{
				return JsonConvert.DeserializeObject<T>(response.Content.ReadAsStringAsync().Result);
			}
			catch (TaskCanceledException e)
			{
				Telemetry.TrackTrace(e.Message);
			}
			catch (Exception ex)
			{
				Telemetry.TrackException(ex);
			}
			return default;
		}

		public async Task<T> GetByIdAsync<T>(string id, CancellationToken cancellationToken)
		{
			var response = await GetResponseByIdAsync(id, cancellationToken);
			// GetResponseByIdAsync has already validated the response, so this second check
			// re-evaluates the same status. It also updates the proxy flag again.
			if (response == null || !this.ValidateResponse(response)) return default(T);
			return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
		}

		/// <summary>
		/// Returns the undisposed response message instead of a string, leaving the body unread for
		/// the caller to deserialize.
		/// </summary>
		internal HttpResponseMessage GetResponseById(string id, string args = "")
		{
			var url = string.Format("{0}/api/{1}/getById?id={2}&garvetroVersion={3}", ConfigurationManager.AppSettings["BackOfficeUrl"], _controllerType, id, ServiceManager.GarvetroVersion);
			// args is appended verbatim after garvetroVersion, so it must begin with "&", e.g.
			// "&lang=de".
			if (!string.IsNullOrEmpty(args)) url += args;

			ApplicationInsights.Telemetry.TrackTrace("BackOffice GetAsync", SeverityLevel.Verbose, ("url", url));
			
			try
			{
				using var client = this.GetDefaultHttpClientWithGZipCompression();
				var task = client.GetAsync(url);
				// Blocks until the request finishes. On completion, the task's Result gives the
				// response directly.
				Task.WaitAll(new Task[] { task });
				// For performance reason we just pass the http response message and deserialize the result in ItemCollection
				if (!this.ValidateResponse(task.Result)) return null;
				return task.Result;
			}
			catch (TaskCanceledException e)
			{
				ApplicationInsights.Telemetry.TrackTrace(e.Message);
			}
			catch (Exception ex)
			{
				ApplicationInsights.Telemetry.TrackException(ex, SeverityLevel.Warning, ExceptionFlow.Eat, ("url", url));
			}

			return null;
		}
		/// <summary>
		/// Builds the same URL as GetResponseById, including the rule that args must start with
		/// "&amp;", but awaits the request instead of blocking.
		/// </summary>
		public async Task<HttpResponseMessage> GetResponseByIdAsync(string id, CancellationToken cancellationToken, string args = "")
		{
			var url = string.Format("{0}/api/{1}/getById?id={2}&garvetroVersion={3}", ConfigurationManager.AppSettings["BackOfficeUrl"], _controllerType, id, ServiceManager.GarvetroVersion);
			if (!string.IsNullOrEmpty(args)) url += args;

			try
			{
				using var client = this.GetDefaultHttpClientWithGZipCompression();
				// For performance reason we just pass the http response message and deserialize the result in ItemCollection
				var response = await client.GetAsync(url, cancellationToken);
				if (!this.ValidateResponse(response)) return null;
				return response;
			}
			catch (TaskCanceledException e)
			{
				ApplicationInsights.Telemetry.TrackTrace(e.Message);
			}
			catch (Exception ex)
			{
				ApplicationInsights.Telemetry.TrackException(ex, SeverityLevel.Warning, ExceptionFlow.Eat, ("url", url));
			}

			return null;
		}

		/// <summary>
		/// Both a failed request and a reported exception give 0, so callers cannot tell an empty
		/// result from an error.
		/// </summary>
		public int GetCount(ServiceInfoQuery query = null)
		{
			var url = query == null ? string.Format("{0}/api/{1}/getCount?garvetroVersion={2}", ConfigurationManager.AppSettings["BackOfficeUrl"], _controllerType, ServiceManager.GarvetroVersion) :
			string.Format("{0}/api/{1}/getCount?{2}&garvetroVersion={3}", ConfigurationManager.AppSettings["BackOfficeUrl"], _controllerType, query.BuildQueryString(), ServiceManager.GarvetroVersion);

			try
			{
				var instance = Get<int>(url);
				return instance;
			}
			catch (Exception ex)
			{
				Telemetry.TrackException(ex, SeverityLevel.Error, ExceptionFlow.Eat, ("url", url));
			}

			return 0;
		}

		/// <summary>
		/// The async helper already maps failures to 0, so this catch handles only exceptions that
		/// escape it.
		/// </summary>
		public async Task<int> GetCountAsync(CancellationToken cancellationToken, ServiceInfoQuery query = null)
		{
			var url = query == null ? string.Format("{0}/api/{1}/getCount?garvetroVersion={2}", ConfigurationManager.AppSettings["BackOfficeUrl"], _controllerType, ServiceManager.GarvetroVersion) :
			string.Format("{0}/api/{1}/getCount?{2}&garvetroVersion={3}", ConfigurationManager.AppSettings["BackOfficeUrl"], _controllerType, query.BuildQueryString(), ServiceManager.GarvetroVersion);

			try
			{
				var instance = await GetAsync<int>(url, cancellationToken);
				return instance;
			}
			catch (Exception ex)
			{
				Telemetry.TrackException(ex, SeverityLevel.Error, ExceptionFlow.Eat, ("url", url));
			}

			return 0;
		}

		/// <summary>
		/// Returns null without a request when offline or when itemsToCheck is empty. Note that
		/// Count() enumerates the sequence once before it is serialized.
		/// </summary>
		public async Task<IEnumerable<T>> GetUpdatesAsync<T>(IEnumerable<T> itemsToCheck, CancellationToken cancellationToken)
		{
			if (!Net.NetworkInformation.IsNetworkAvailable) return null;

			if (itemsToCheck.Count() == 0) return null;

			var url = string.Format("{0}/api/{1}/getUpdates?garvetroVersion={2}", ConfigurationManager.AppSettings["BackOfficeUrl"], _controllerType, ServiceManager.GarvetroVersion);
			try
			{
				using var client = this.GetDefaultHttpClient();
				var jSerializer = JsonSerializer.Create(new JsonSerializerSettings());
				// Serialized as a JSON array with default settings, and the response is read back
				// as a sequence of the same type T.
				var content = new StringContent(JArray.FromObject(itemsToCheck, jSerializer).ToString());
				content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
				var response = await client.PostAsync(url, content, cancellationToken);
				if (!this.ValidateResponse(response)) return null;
				var responseString = await response.Content.ReadAsStringAsync();
				var instance = JsonConvert.DeserializeObject<IEnumerable<T>>(responseString);
				return instance;
			}
			catch (NotConnectedToCloudException) { }
			catch (TaskCanceledException e)
			{
				Telemetry.TrackTrace(e.Message);
			}
			catch (Exception ex)
			{
				Telemetry.TrackException(ex, SeverityLevel.Warning, ExceptionFlow.Eat, ("url", url));
			}

			return default;
		}

		/// <summary>
		/// Unlike the batch citation-style calls, every failure here is caught and reported, and
		/// the method returns default(T).
		/// </summary>
		internal T Post<T>(string method, object postObject)
		{
			try
			{
				var url = string.Format("{0}/api/{1}/{2}?garvetroVersion={3}&auth={4}", ConfigurationManager.AppSettings["BackOfficeUrl"], _controllerType, method, ServiceManager.GarvetroVersion, _authenticationToken);

				using var client = this.GetDefaultHttpClient();
				var content = new StringContent(JsonConvert.SerializeObject(postObject), Encoding.UTF8, "application/json");
				var task = client.PostAsync(url, content);

				var response = task.Result;
				if (!this.ValidateResponse(response)) return default;

				var responseString = response.Content.ReadAsStringAsync();
				return JsonConvert.DeserializeObject<T>(responseString.Result);
			}
			catch (TaskCanceledException e)
			{
				Telemetry.TrackTrace(e.Message);
			}
			catch (Exception ex)
			{
				Telemetry.TrackException(ex, SeverityLevel.Error);
			}

			return default;
		}

		/// <summary>
		/// The query is built before the try block, so a null query throws to the caller instead of
		/// returning null.
		/// </summary>
		public async Task<IEnumerable<T>> RunQueryAsync<T>(ServiceInfoQuery query, CancellationToken cancellationToken)
		{
			var url = string.Format("{0}/api/{1}/get?{2}&garvetroVersion={3}", ConfigurationManager.AppSettings["BackOfficeUrl"], _controllerType, query.BuildQueryString(), ServiceManager.GarvetroVersion);
			try
			{
				using var client = this.GetDefaultHttpClient();
				var response = await client.GetAsync(url, cancellationToken);
				if (!this.ValidateResponse(response)) return null;
				var responseString = await response.Content.ReadAsStringAsync();
				var instance = JsonConvert.DeserializeObject<IEnumerable<T>>(responseString);

				return instance;
			}
			catch (TaskCanceledException e)
			{
				Telemetry.TrackTrace(e.Message);
			}
			catch (Exception ex)
			{
				Telemetry.TrackException(ex);
			}

			return default;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Returns true for success, and false for 404 or 407. For any other status,
		/// EnsureSuccessStatusCode throws and the exception is rethrown after reporting, so callers
		/// must catch it or let it propagate.
		/// </summary>
		private bool ValidateResponse(HttpResponseMessage response)
		{
			try
			{
				if (response.StatusCode == System.Net.HttpStatusCode.NotFound)
				{
					Telemetry.TrackTrace("HttpClient.Response: NotFound");
					return false;
				}
				else if (response.StatusCode == HttpStatusCode.ProxyAuthenticationRequired)
				{
					Telemetry.TrackTrace("HttpResponse. ProxyAuthenticationRequired", SeverityLevel.Verbose, ("ReasonPhrase", response.ReasonPhrase));
					ProxyAuthenticationRequired = true;
					return false;
				}
				// Cleared before the status check, so an ordinary error such as a 500 also resets
				// the proxy flag.
				ProxyAuthenticationRequired = false;
				response.EnsureSuccessStatusCode();
			}
			catch (Exception ex)
			{
				Telemetry.TrackException(ex, SeverityLevel.Error);

				// Guards the extra trace for a null response, which makes the first status read
				// throw NullReferenceException into this catch.
				if (response != null)
				{
					Telemetry.TrackTrace("HttpResponse failed", SeverityLevel.Verbose, ("StatusCode", response.StatusCode), ("ReasonPhrase", response.ReasonPhrase));
				}

				throw;
			}

			return true;
		}

		#endregion
	}
}
