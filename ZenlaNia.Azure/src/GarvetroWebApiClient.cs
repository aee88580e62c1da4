/*
 * Builds HttpClient instances for the cloud API and sends requests through them with telemetry and
 * error mapping. Create and CreateWithBasicAuthentication set a base address, credentials and
 * per-client headers for session, API version and client version, and CreateProjectClient adds
 * project headers on top of Create. The Get, Post and Send extension methods all funnel into the
 * cancellable SendToGarvetroApiAsync overload. That overload refreshes the bearer token, may start
 * a new operation id, stamps per-request headers, tracks the call and turns failures into
 * exceptions.
 */
using ZenlaNia.ApplicationInsights;
using System;
using System.Net.Http.Headers;
using System.Net.Http;
using System.Security.Claims;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using IdentityModel.Client;
using System.Threading;

namespace ZenlaNia.Azure
{
    /// <summary>
    /// Its Message is always the lost-connection caption, whichever constructor built the
    /// exception.
    /// </summary>
    public class NotConnectedToCloudException : ApplicationException
    {
        public override string Message
        {
            get
            {
                return Resources.Strings.DesktopAlert_LostCloudConnection_Caption;
            }
        }

        public NotConnectedToCloudException()
        {
        }

        public NotConnectedToCloudException(Exception innerExcpetion) : base(Resources.Strings.DesktopAlert_LostCloudConnection_Caption, innerExcpetion)
        {
        }
    }

    public static class GarvetroWebApiClient
    {
        /// <summary>
        /// Relative request URIs resolve against BaseAddress, so the fallback ends in a slash:
        /// "api/" plus "projects" gives ".../api/projects", while "api" plus "projects" would give
        /// ".../projects".
        /// </summary>
        public static HttpClient Create(string url = null, string projectKey = null, string accessToken = null)
        {
            if (string.IsNullOrEmpty(url))
                url = UrlBuilder.Combine(UrlConstants.Authority, "api") + "/";

            var client = new HttpClient
            {
                BaseAddress = new Uri(url)
            };

            // Ten minutes, far above the 100-second HttpClient default; a timeout surfaces as a
            // cancellation exception, not as NotConnectedToCloudException.
            client.Timeout = new TimeSpan(0, 10, 0);

            // A null token here makes SetBearerAuthentication fall back to the current principal's
            // claim; with neither, no Authorization header is set.
            client.SetBearerAuthentication(accessToken);
            client.SetProjectKey(projectKey);

            client.SetSessionId();
            client.SetApiVersion();
            client.SetClientVersion();

            return client;
        }

        /// <summary>
        /// Unlike Create, every argument is required, and an empty string raises
        /// ArgumentNullException just like null; no project key or bearer token is set here.
        /// </summary>
        public static HttpClient CreateWithBasicAuthentication(string url, string clientId, string clientSecret)
        {
            if (string.IsNullOrEmpty(url))
                throw new ArgumentNullException("url");

            if (string.IsNullOrEmpty(clientId))
                throw new ArgumentNullException("clientId");

            if (string.IsNullOrEmpty(clientSecret))
                throw new ArgumentNullException("clientSecret");

            var client = new HttpClient
            {
                BaseAddress = new Uri(url)
            };

            client.SetBasicAuthentication(clientId, clientSecret);

            client.SetSessionId();
            client.SetApiVersion();
            client.SetClientVersion();

            return client;
        }

        /// <summary>
        /// A client for the calls on one cloud project: the default API address, the project key
        /// and the project's data center as headers, and the current user's access token.
        /// </summary>
        public static HttpClient CreateProjectClient(string projectKey, string dataCenterShortName)
        {
            // Uses the default API address and the current user's token, since only the project
            // key is passed.
            var client = Create(projectKey: projectKey);

            if (!string.IsNullOrEmpty(dataCenterShortName))
                client.DefaultRequestHeaders.Add("DataCenter", dataCenterShortName);

            return client;
        }

        /// <summary>
        /// The overloads without a token pass CancellationToken.None, so such a call ends only on a
        /// response, a failure or the client Timeout.
        /// </summary>
        public static async Task<HttpResponseMessage> GetFromGarvetroApiAsync(this HttpClient client, string requestUri, bool createNewOperationId = true)
        {
            return await GetFromGarvetroApiAsync(client, requestUri, CancellationToken.None, createNewOperationId);
        }

        public static async Task<HttpResponseMessage> GetFromGarvetroApiAsync(this HttpClient client, string requestUri, CancellationToken cancellationToken, bool createNewOperationId = true)
        {
            var requestMessage = new HttpRequestMessage(HttpMethod.Get, requestUri);

            return await SendToGarvetroApiAsync(client, requestMessage, cancellationToken, createNewOperationId);
        }

        public static async Task<HttpResponseMessage> PostToGarvetroApiAsJsonAsync<T>(this HttpClient client, string requestUri, T value, bool createNewOperationId = true)
        {
            return await PostToGarvetroApiAsJsonAsync(client, requestUri, value, CancellationToken.None, createNewOperationId);
        }

        public static async Task<HttpResponseMessage> PostToGarvetroApiAsJsonAsync<T>(this HttpClient client, string requestUri, T value, CancellationToken cancellationToken, bool createNewOperationId = true)
        {
            var requestMessage = new HttpRequestMessage(HttpMethod.Post, requestUri);
            // The value is serialized with Json.NET as UTF-8 JSON; a null value is sent as the
            // literal null.
            requestMessage.Content = new StringContent(JsonConvert.SerializeObject(value), Encoding.UTF8, "application/json");

            return await SendToGarvetroApiAsync(client, requestMessage, cancellationToken, createNewOperationId);
        }

        public static async Task<HttpResponseMessage> SendToGarvetroApiAsync(this HttpClient client, HttpRequestMessage requestMessage, bool createNewOperationId = true)
        {
            return await SendToGarvetroApiAsync(client, requestMessage, CancellationToken.None, createNewOperationId);
        }

        public static async Task<HttpResponseMessage> SendToGarvetroApiAsync(this HttpClient client, HttpRequestMessage requestMessage, CancellationToken cancellationToken, bool createNewOperationId = true)
        {
            // Runs before every send, so a token later placed in the principal's claim is picked
            // up; when the claim is absent, the client's existing Authorization header stays as it
            // is.
            client.SetBearerAuthentication(accessToken: null);

            var start = DateTime.Now;

            // Passing false keeps the current operation id, so several calls can share one id in
            // telemetry.
            if (createNewOperationId)
            {
                Telemetry.SetCurrentOperationId(Guid.NewGuid().ToString());
            }

            // These headers go on the message, not the client, because the operation id and the
            // thread's UI culture can differ between calls.
            requestMessage.Headers.SetTelemetry();
            requestMessage.Headers.SetLanguage();

            try
            {
                var response = await client.SendAsync(requestMessage, cancellationToken);
                var elapsed = DateTime.Now - start;

                // Track the request with Application Insights.
                var rt = new SasRequestTelemetry
                {
                    Duration = elapsed,
                    Url = requestMessage.RequestUri,
                    Success = response.IsSuccessStatusCode,
                    TimeStamp = start
                };

                // Tracking runs before the status check, so failed status codes are recorded too;
                // a SendAsync that throws is not tracked.
                Telemetry.TrackRequest(rt);

                if (!response.IsSuccessStatusCode)
                {
                    throw new GarvetroWebApiException(response);
                }

                return response;
            }
            catch (HttpRequestException)
            {
                // Only HttpRequestException is mapped, and its details are not kept as the inner
                // exception; cancellations and timeouts pass through unchanged.
                throw new NotConnectedToCloudException();
            }
        }

        private static void SetApiVersion(this HttpClient client)
        {
            client.DefaultRequestHeaders.Add("ApiVersion", "1.0.0.0");
        }

        /// <summary>
        /// A null or empty token falls back to the access-token claim of ClaimsPrincipal.Current.
        /// An empty token with no claim stays empty and, being non-null, is still passed to
        /// SetBearerToken.
        /// </summary>
        public static void SetBearerAuthentication(this HttpClient client, string accessToken = null)
        {
            if (string.IsNullOrEmpty(accessToken))
            {
                var claim = System.Security.Claims.ClaimsPrincipal.Current.FindFirst("http://schemas.garvetro.com/identity/claims/accesstoken");

                if (claim != null)
                    accessToken = claim.Value;
            }

            if (accessToken != null)
                client.SetBearerToken(accessToken);
        }

        private static void SetClientVersion(this HttpClient client)
        {
            // Sent as a four-component version string, from the value's ToString(4).
            client.DefaultRequestHeaders.Add("ClientVersion", Environment.InformationalVersion.ToString(4));
        }

        private static void SetProjectKey(this HttpClient client, string projectKey)
        {
            if (!string.IsNullOrEmpty(projectKey))
                client.DefaultRequestHeaders.Add("ProjectKey", projectKey);
        }

        private static void SetSessionId(this HttpClient client)
        {
            // Read once, when the client is built, so later session changes do not reach an
            // existing client.
            client.DefaultRequestHeaders.Add("SessionId", Telemetry.GetCurrentSessionId());
        }

        private static void SetTelemetry(this HttpRequestHeaders headers)
        {
            headers.Add("TelemetryScope", Telemetry.GetCurrentScope().ToString());
            headers.Add("OperationId", Telemetry.GetCurrentOperationId());

            var operationName = Telemetry.GetCurrentOperationName();

            // The OperationName header is only sent when a name is set; the scope and operation id
            // are always sent.
            if (!string.IsNullOrEmpty(operationName))
            {
                headers.Add("OperationName", operationName);
            }
        }

        private static void SetLanguage(this HttpRequestHeaders headers)
        {
            headers.Add("Language", System.Threading.Thread.CurrentThread.CurrentUICulture.Name);
        }
    }
}
