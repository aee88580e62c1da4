using System;
using System.Net;
using System.Threading.Tasks;
using Garvetro.Tests.DataExchange;
using Xunit;
using ZenlaNia.Azure;

namespace Garvetro.Tests.Part006
{
    public class GarvetroWebApiClientTests
    {
        // A project client calls the API on a local server with the product's headers; a
        // non-2xx answer becomes GarvetroWebApiException, an unreachable server
        // NotConnectedToCloudException.
        [Fact]
        public async Task ProjectClient_SendsHeaders_AndMapsErrors()
        {
            string seen = null;
            var server = new LocalServer(request =>
            {
                // The first request is recorded and answered with 200. Every later one gets 410
                // Gone, so the second call must throw.
                if (seen != null) return (410, null, null);
                var headers = request.Headers;
                // The last field is False only when a non-empty OperationId was sent.
                seen = string.Join("|", request.Url.AbsolutePath, headers["Authorization"], headers["ProjectKey"], headers["DataCenter"], headers["ApiVersion"], string.IsNullOrEmpty(headers["OperationId"]));
                return (200, null, null);
            });
            using (server)
            using (var client = GarvetroWebApiClient.CreateProjectClient("P1", "eu"))
            {
                // The trailing slash makes the relative name resolve under /api/, not replace it.
                client.BaseAddress = new Uri(server.Address + "/api/");
                client.SetBearerAuthentication("token-1");
                var response = await client.GetFromGarvetroApiAsync("GetProjectMembers");
                Assert.True(response.IsSuccessStatusCode);

                var error = await Assert.ThrowsAsync<GarvetroWebApiException>(() => client.GetFromGarvetroApiAsync("GetProjectMembers"));
                Assert.Equal(HttpStatusCode.Gone, error.StatusCode);
            }
            Assert.Equal("/api/GetProjectMembers|Bearer token-1|P1|eu|1.0.0.0|False", seen);

            // The server is gone: nothing answers at its address.
            using (var offline = GarvetroWebApiClient.Create(server.Address + "/api/"))
                await Assert.ThrowsAsync<NotConnectedToCloudException>(() => offline.GetFromGarvetroApiAsync("ping"));
        }
    }
}
