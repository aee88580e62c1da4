using System;
using System.Net;
using System.Net.Http;

namespace ZenlaNia.Azure
{
    /// <summary>
    /// The web API answered with a status code outside 2xx.
    /// </summary>
    public class GarvetroWebApiException : Exception
    {
        public GarvetroWebApiException(HttpResponseMessage response)
            : base($"The web API answered {(int)response.StatusCode} {response.ReasonPhrase} to {response.RequestMessage?.Method} {response.RequestMessage?.RequestUri}.")
        {
            StatusCode = response.StatusCode;
        }

        public HttpStatusCode StatusCode { get; }
    }
}
