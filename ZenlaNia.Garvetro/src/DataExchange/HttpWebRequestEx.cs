/*
 * Wraps a WebRequest so that HTTP redirects are followed by hand rather than by the framework,
 * keeping cookies across hops. Create builds the request with automatic redirects off, fixed
 * headers and a new cookie container. The caller then uses either GetResponse, or BeginGetResponse
 * followed by EndGetResponse. Both hand any HTTP response to CheckRedirect, which may replace the
 * wrapped request once per hop. After that, property reads describe the last request made, not the
 * first one.
 */
using System;
using System.Net;
using System.Threading;
using ZenlaNia.ApplicationInsights;

namespace ZenlaNia.Garvetro.DataExchange;

/// <summary>
/// Wrapper class for <see cref="HttpWebRequest" />
/// </summary>
public class HttpWebRequestEx
{
    /// <summary>
    /// The wrapped request. CheckRedirect replaces it for each redirect it follows, so Address,
    /// RequestUri and CookieContainer track the latest hop.
    /// </summary>
    private WebRequest       _request = null;

    /// <summary>
    /// Instances come only from Create, which guarantees that _request is set.
    /// </summary>
    private HttpWebRequestEx()
    {
    }

    /// <summary>
    /// Accept, Address, CookieContainer and UserAgent follow one pattern: they forward only when
    /// the wrapped request is an HttpWebRequest. Otherwise the getter returns null and the setter
    /// does nothing.
    /// </summary>
    public string Accept
    {
        get
        {
            if (IsHttpWebRequest)
                return (_request as HttpWebRequest).Accept;
            return null;
        }
        set
        {
            if (IsHttpWebRequest)
                (_request as HttpWebRequest).Accept = value;
        }
    }

    public Uri Address
    {
        get
        {
            if(IsHttpWebRequest)
                return (_request as HttpWebRequest).Address;
            return null;
        }
    }

    public CookieContainer CookieContainer
    {
        get
        {
            if (IsHttpWebRequest)
                return (_request as HttpWebRequest).CookieContainer;
            return null;
        }
        set
        {
            if (IsHttpWebRequest)
                (_request as HttpWebRequest).CookieContainer = value;
        }
    }

    public bool IsHttpWebRequest => _request is HttpWebRequest;

    /// <summary>
    /// Unlike the HTTP-only properties, Method forwards to any WebRequest. A redirect hop builds a
    /// new request, so it does not carry over a Method value the caller set.
    /// </summary>
    public string Method
    {
        get
        {
            return _request.Method;
        }
        set
        {
            _request.Method = value;
        }
    }

    /// <summary>
    /// A budget for the whole instance. Each followed redirect lowers it by one, and it is never
    /// reset, so the total is 40 redirects across every response fetched through this object.
    /// </summary>
    private int _maxRedirectCount = 40;

    public Uri RequestUri
    {
        get { return _request.RequestUri; }
    }

    public string UserAgent
    {
        get
        {
            if (IsHttpWebRequest)
                return (_request as HttpWebRequest).UserAgent;
            return null;
        }
        set
        {
            if (IsHttpWebRequest)
                (_request as HttpWebRequest).UserAgent = value;
        }
    }
    public bool SuppressSSLCheck { get; set; }

    /// <summary>
    /// Returns null if the token is already cancelled. Otherwise it blocks the caller until the
    /// response completes, the token is cancelled, or the timeout elapses.
    /// </summary>
    public IAsyncResult BeginGetResponse(CancellationToken token)
    {
        if (token.IsCancellationRequested)
            return null;

        ValidateSSLCheck();
        // With the default of 10 seconds, this sets Timeout to 10 * 1000 = 10000 milliseconds, the
        // same span the wait below allows.
        _request.Timeout = _defaultTimeoutInSeconds * 1000;

        var beginGetResponse = _request.BeginGetResponse(null, null);
        using (var h = beginGetResponse.AsyncWaitHandle)
        {
            // WaitAny returns 0 when the response handle signals, 1 when the token fires, and
            // WaitHandle.WaitTimeout when 10 seconds pass.
            var signaled = WaitHandle.WaitAny(new WaitHandle[] { h, token.WaitHandle },
                                              TimeSpan.FromSeconds(_defaultTimeoutInSeconds));

            // On cancellation or timeout the request is aborted, yet the IAsyncResult is still
            // returned to the caller.
            if (signaled != 0)
            {
                // If a response has already arrived, it is fetched and closed before the abort.
                if (_request is HttpWebRequest && (_request as HttpWebRequest).HaveResponse)
                    (_request as HttpWebRequest).GetResponse().Close();
                _request.Abort();
            }
        }

        return beginGetResponse;
    }

    /// <summary>
    /// Static, so every instance shares it. It sets both the request timeout and the wait in
    /// BeginGetResponse.
    /// </summary>
    private static int _defaultTimeoutInSeconds = 10;

    /// <summary>
    /// Recursive: each call follows one redirect, then checks the new response the same way. It
    /// returns the first response that is not a redirect, the response at which the budget runs
    /// out, or null on failure.
    /// </summary>
    private HttpWebResponse CheckRedirect(HttpWebResponse response)
    {

        if (response == null)
            return null;

        var r = response;
        // The bounds are exclusive, so this matches status codes 301 through 307.
        if ((int)r.StatusCode > 300 && (int)r.StatusCode < 308 /*redirected*/)
        {
            var newUrl = string.Empty;
            try
            {
                newUrl = response.Headers[HttpResponseHeader.Location];

                Telemetry.TrackTrace("Redirect",
                                     SeverityLevel.Verbose,
                                     ("Url", newUrl));

                if (newUrl.IndexOf("://", StringComparison.Ordinal) == -1)
                    newUrl = new Uri(response.ResponseUri, newUrl).ToString();

                response.Dispose();
                // The cookies must be captured before _request is replaced, so that the session
                // carries over to the next hop.
                var cookies = CookieContainer;
                _request = WebRequest.Create(newUrl) as HttpWebRequest;
                _request.Timeout = 10000;
                (_request as HttpWebRequest).AllowAutoRedirect = false;
                (_request as HttpWebRequest).UserAgent = "Mozilla/5.0 (Windows NT 6.3; Win64; x64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/44.0.2403.30 Safari/537.36";
                (_request as HttpWebRequest).CookieContainer = cookies;
                (_request as HttpWebRequest).Headers[HttpRequestHeader.AcceptLanguage] = "en-US,en;q=0.5";

                ValidateSSLCheck();

                // This hop is fetched synchronously, even when the first response came from
                // BeginGetResponse.
                response = _request.GetResponse() as HttpWebResponse;

                _maxRedirectCount--;
                if (_maxRedirectCount == 0)
                    return response;

                return CheckRedirect(response);
            }
            catch (Exception ex)
            {
                // Any failure, such as a missing Location header or a network error, is logged and
                // swallowed. The caller then receives null.
                Telemetry.TrackException(ex,
                                         SeverityLevel.Warning,
                                         ExceptionFlow.Eat,
                                         ("url", newUrl));
                return null;
            }
        }
        else
        {
            return response;
        }
    }

    /// <summary>
    /// A non-HTTP response is returned unchanged. An HTTP response may be replaced by the final
    /// redirect target, or by null.
    /// </summary>
    public WebResponse EndGetResponse(IAsyncResult asyncResult)
    {
        var response = _request.EndGetResponse(asyncResult);
        if (response is HttpWebResponse)
            return CheckRedirect(response as HttpWebResponse);
        return response;
    }

    /// <summary>
    /// Behaves like EndGetResponse but fetches synchronously; the same null result is possible.
    /// </summary>
    public WebResponse GetResponse()
    {
        var response = _request.GetResponse();
        if (response is HttpWebResponse)
            return CheckRedirect(response as HttpWebResponse);
        return response;
    }

    private void ValidateSSLCheck()
    {
        if (_request is HttpWebRequest && SuppressSSLCheck)
        {
            (_request as HttpWebRequest).ServerCertificateValidationCallback += (sender, certificate, chain, sslPolicyErrors) =>
                                                                                {
                                                                                    return true;
                                                                                };
        }
    }

    /// <summary>
    /// Turns off automatic redirects so that CheckRedirect controls them, and gives each instance
    /// its own CookieContainer.
    /// </summary>
    public static HttpWebRequestEx Create(string url, bool suppressSSLCheck = false)
    {
        var request = WebRequest.Create(url);

        if (request is HttpWebRequest)
        {
            (request as HttpWebRequest).AllowAutoRedirect = false;
            (request as HttpWebRequest).UserAgent = "Mozilla/5.0 (Windows NT 6.3; Win64; x64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/44.0.2403.30 Safari/537.36";
            (request as HttpWebRequest).Headers[HttpRequestHeader.AcceptLanguage] = "en-US,en;q=0.5";
            (request as HttpWebRequest).CookieContainer = new CookieContainer();

            if (suppressSSLCheck)
            {
                (request as HttpWebRequest).ServerCertificateValidationCallback += (sender, certificate, chain, sslPolicyErrors) =>
                                                                                    {
                                                                                        return true;
                                                                                    };
            }
        }
        return new HttpWebRequestEx()
               {
                _request         = request,
                SuppressSSLCheck = suppressSSLCheck
               };
    }
}
