using System;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xunit;
using ZenlaNia.Azure;

namespace Garvetro.Tests.Part006
{
    public class GarvetroWebApiClientTests
    {
        // W1: a project client calls the API on a local server with the product's headers; a
        // non-2xx answer becomes GarvetroWebApiException, an unreachable server
        // NotConnectedToCloudException.
        [Fact]
        public async Task ProjectClient_SendsHeaders_AndMapsErrors()
        {
            var url = "http://localhost:" + FreePort() + "/api/";
            var listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            try
            {
                var server = Task.Run(() =>
                {
                    var first = listener.GetContext();
                    var headers = first.Request.Headers;
                    var seen = string.Join("|", first.Request.Url.AbsolutePath, headers["Authorization"], headers["ProjectKey"], headers["DataCenter"], headers["ApiVersion"], string.IsNullOrEmpty(headers["OperationId"]));
                    first.Response.StatusCode = 200;
                    first.Response.Close();

                    var second = listener.GetContext();
                    second.Response.StatusCode = 410;
                    second.Response.Close();
                    return seen;
                });

                using (var client = GarvetroWebApiClient.CreateProjectClient("P1", "eu"))
                {
                    client.BaseAddress = new Uri(url);
                    client.SetBearerAuthentication("token-1");
                    var response = await client.GetFromGarvetroApiAsync("GetProjectMembers");
                    Assert.True(response.IsSuccessStatusCode);

                    var error = await Assert.ThrowsAsync<GarvetroWebApiException>(() => client.GetFromGarvetroApiAsync("GetProjectMembers"));
                    Assert.Equal(HttpStatusCode.Gone, error.StatusCode);
                }

                Assert.Equal("/api/GetProjectMembers|Bearer token-1|P1|eu|1.0.0.0|False", await server);
            }
            finally
            {
                listener.Close();
            }

            using (var offline = GarvetroWebApiClient.Create("http://localhost:" + FreePort() + "/api/"))
                await Assert.ThrowsAsync<NotConnectedToCloudException>(() => offline.GetFromGarvetroApiAsync("ping"));
        }

        private static int FreePort()
        {
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            var port = ((IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();
            return port;
        }
    }
}
