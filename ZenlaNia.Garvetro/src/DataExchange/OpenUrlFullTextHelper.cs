/*
 * Finds and downloads full-text PDFs for references. FindPdfLinkAsync turns a resolver URL into
 * candidate PDF links by trying host-specific handlers, configured provider rules, HTML meta tags
 * and regex scraping, then asks IsFullTextLink to probe each candidate. DownloadPdf saves one link
 * to a file, and the list overload merges several downloads into a single PDF. Most requests go
 * through CreateWebRequest, which adds the EZProxy login wrapper and cookies from OpenUrlManager,
 * this instance's container and SessionCookies. Several entry points first call ValidateUrl to
 * reject blacklisted URLs and normalise DOI links. Most methods rethrow
 * OperationCanceledException, while other failures are logged through Telemetry and become null or
 * false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;
using System.Threading;
using ZenlaNia.Garvetro.BackOffice;
using pdftron.PDF;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using System.Web;
using ZenlaNia.ApplicationInsights;

namespace ZenlaNia.Garvetro.DataExchange
{
    /// <summary>
    /// Requests made through one instance share the cookie container, SessionCookies and the
    /// EZProxy and SSL flags read by CreateWebRequest, so cookies collected by one call can reach
    /// later calls.
    /// </summary>
    public class OpenUrlFullTextHelper
    {
        #region Variables

        #region _cookies
        /// <summary>
        /// Becomes the request's cookie container when OpenUrlManager.AuthenticationCookies is
        /// null. The POST in GetPdfFromJStor also uses it, so cookies set by responses to earlier
        /// requests on this instance are sent again.
        /// </summary>
        CookieContainer _cookies = new CookieContainer();
        #endregion

        #region SessionCookies
        /// <summary>
        /// Added to every non-FTP request built without the proxy. IsFullTextLink fills it with the
        /// cookies of a ScienceDirect probe, so the download that follows carries the same session.
        /// </summary>
        public List<Cookie> SessionCookies { get; set; } = new List<Cookie>();
        #endregion

        #region Bag
        public Dictionary<string, string> Bag = new Dictionary<string, string>();
        #endregion
       
        #endregion

        #region Constructors
        public OpenUrlFullTextHelper() { }
        #endregion

        #region Properties

        #region TransformerManager
        /// <summary>
        /// Handed to EbscoHostClient.GetPdfLinkAsync by both EBSCO branches of FindPdfLinkAsync.
        /// </summary>
        public ITransformerRepository TransformerManager { get; set; }
        #endregion

        #region IsEZProxy
        /// <summary>
        /// Only enables the proxy check. CreateWebRequest still goes direct unless authentication
        /// cookies exist and the target host differs from the proxy host.
        /// </summary>
        public bool IsEZProxy { get; set; }
        #endregion

        #region SuppressSSLCheck
        /// <summary>
        /// Passed to each HttpWebRequestEx.Create call in this class. Requests built with
        /// WebRequest.Create do not use it.
        /// </summary>
        public bool SuppressSSLCheck { get; set; }
        #endregion

        #endregion

        #region Methodes

        #region CreateWebRequest
        /// <summary>
        /// Chooses between a proxied and a direct request. The proxy path wraps the target in
        /// EZProxyUrl's login URL and sends only the authentication cookies. The direct path sends
        /// either the authentication cookies or the shared _cookies container, plus SessionCookies.
        /// FTP URLs never go through the proxy and get no user agent or cookies.
        /// </summary>
        private HttpWebRequestEx CreateWebRequest(string url)
        {
            HttpWebRequestEx request;
            // The check is a case-insensitive prefix test, so any URL starting with "ftp" counts,
            // whatever follows.
            var isFtpRequest = url.ToLowerInvariant().StartsWith("ftp");

            var shouldUseEzProxy = false;

            if (IsEZProxy)
            {
                try
                {
                    Uri uri;
                    // A relative URL parses here, but reading its Host throws
                    // InvalidOperationException, which the catch below turns into a direct
                    // request.
                    if (Uri.TryCreate(url, UriKind.RelativeOrAbsolute, out uri))
                    {
                        // An empty or malformed EZProxyUrl throws here and also falls back to a
                        // direct request. Requests to the proxy's own host are never wrapped
                        // again, and an empty cookie list disables the proxy.
                        var uri2 = new Uri(OpenUrlManager.EZProxyUrl);

                        //create authenticated Webreqeust
                        shouldUseEzProxy = !uri.Host.Contains(uri2.Host) && OpenUrlManager.AuthenticationCookies != null && OpenUrlManager.AuthenticationCookies.Count > 0;
                    }

                }
                catch (OperationCanceledException)
                {
                    // Cancellation must reach the caller instead of being swallowed as a proxy
                    // failure like the exceptions below.
                    throw;
                }
                catch (Exception)
                {
                    // Any parsing failure only disables the proxy; the request is still built
                    // directly from the original URL.
                    shouldUseEzProxy = false;
                }
            }

            //Create With EZProxy
            if (shouldUseEzProxy && !isFtpRequest)
            {
                var ezProxyUrl = OpenUrlManager.EZProxyUrl;

                // A URL that already contains "login?url=" is taken as an existing proxy link and
                // used unchanged, so it is not wrapped twice. The other branches join the target
                // to EZProxyUrl according to how that setting ends, for example a setting ending
                // in "/login" gets "?url=" and then the target.
                if (url.Contains("login?url="))
                {
                    ezProxyUrl = url;
                }
                else if(ezProxyUrl.EndsWith("?"))
                {
                    ezProxyUrl += "url=" + url;
                }
                else if(ezProxyUrl.EndsWith("/login"))
                {
                    ezProxyUrl += "?url=" + url;
                }
                else if(ezProxyUrl.EndsWith("/"))
                {
                    ezProxyUrl += "login?url=" + url;
                }
                else
                {
                    ezProxyUrl += "/login?url=" + url;
                }

                // If EZProxyUrl itself ends in "login?url=", the final branch above appends
                // "/login?url=" again. This collapses the repeated part back to a single
                // "login?url=".
                if (ezProxyUrl.Contains("login?url=/login?url="))
                {
                    ezProxyUrl = ezProxyUrl.Replace("login?url=/login?url=", "login?url=");
                }

                Telemetry.TrackTrace("Create WebRequest via EZProxy", SeverityLevel.Verbose, ("ezProxyUrl", ezProxyUrl));

                request = HttpWebRequestEx.Create(ezProxyUrl,SuppressSSLCheck);

                request.UserAgent = "Mozilla/5.0 (Windows NT 6.3; Win64; x64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/44.0.2403.30 Safari/537.36";
                // Proxied requests get a fresh container holding only the authentication cookies,
                // so _cookies and SessionCookies are not sent on this path.
                request.CookieContainer = new CookieContainer();

                foreach (var cookie in OpenUrlManager.AuthenticationCookies)
                {
                    request.CookieContainer.Add(cookie);
                }
            }
            else
            {
                //Create without EZProxy
                request = HttpWebRequestEx.Create(url, SuppressSSLCheck);

                // FTP requests skip the user agent and all cookie handling.
                if (!isFtpRequest)
                {
                    request.UserAgent = "Mozilla/5.0 (Windows NT 6.3; Win64; x64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/44.0.2403.30 Safari/537.36";

                    // A non-null list, even an empty one, gets a private container, so cookies
                    // from these responses are not kept in _cookies.
                    if (OpenUrlManager.AuthenticationCookies != null)
                    {
                        request.CookieContainer = new CookieContainer();
                        foreach (var cookie in OpenUrlManager.AuthenticationCookies)
                        {
                            request.CookieContainer.Add(cookie);
                        }
                    }
                    else
                    {
                        Telemetry.TrackTrace("Create WebRequest without EZProxy", SeverityLevel.Verbose, ("url", url));

                        // The shared container collects cookies set by responses, and later direct
                        // requests from this instance send them again.
                        request.CookieContainer = _cookies;
                    }

                    // SessionCookies are added to whichever container was chosen above.
                    foreach (var cookie in SessionCookies)
                    {
                        request.CookieContainer.Add(cookie);
                    }
                }
            }

            return request;
        }
        #endregion

        #region GetPdfFromArxiv
        /// <summary>
        /// Loads the page directly, without proxy or cookies, and returns the citation_pdf_url meta
        /// value. The result is an empty string when the tag is absent, and null when the request
        /// fails.
        /// </summary>
        internal string GetPdfFromArxiv(string url)
        {
            try
            {
                HttpWebRequestEx request = HttpWebRequestEx.Create(url, SuppressSSLCheck);
                request.UserAgent = "Mozilla/5.0 (Windows NT 6.3; Win64; x64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/44.0.2403.30 Safari/537.36";

                using (var response = request.GetResponse())
                using (var sr = new StreamReader(response.GetResponseStream()))
                {
                    string abstractPage = sr.ReadToEnd();

                    // For a tag such as name="citation_pdf_url" content="X", the lazy patterns
                    // stop at the first content attribute after the name and capture X.
                    return Regex.Match(abstractPage, "citation_pdf_url.+?content=\"(?<PDF>.+?)\"").Groups["PDF"].Value;
                }
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Failures are logged at Critical and reported to the caller only as null.
                Telemetry.TrackException(ex, SeverityLevel.Critical);
            }
            return null;
        }
        #endregion

        #region GetPmcPdfFromPubMedId
        /// <summary>
        /// Converts a PubMed id to a PMC id through PubMedClient and hands it to
        /// GetPMCPdfFromPMCIdOnlineAddress. Returns null for an empty id, a missing PMC id or any
        /// non-cancellation failure.
        /// </summary>
        internal string GetPMCPdfFromPubMedIdOnlineAddress(string pubmedId, CancellationToken token)
        {
            try
            {
                if (string.IsNullOrEmpty(pubmedId))
                    return null;

                // Checked before the PubMedClient lookup so a cancelled caller does not wait on
                // it.
                token.ThrowIfCancellationRequested();

                var pmcId = PubMedClient.GetPMCIdFromPubMedId(pubmedId);
                if (string.IsNullOrEmpty(pmcId))
                    return null;
                return GetPMCPdfFromPMCIdOnlineAddress(pmcId, token);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex) //Call may fail if internet connection is slow. 
            {
                Telemetry.TrackException(ex, SeverityLevel.Error);
            }
            return null;
        }
        #endregion

        #region GetPmcPdfFromPMCId
        /// <summary>
        /// Searches the PMC site for the id and returns the first article link that ends in
        /// "?report=reader", prefixed with the NCBI host. Returns null when no such link exists or
        /// the request fails.
        /// </summary>
        internal string GetPMCPdfFromPMCIdOnlineAddress(string pmcid, CancellationToken token)
        {
            try
            {
                // The prefix test ignores case. "12345" becomes "PMC12345", while "pmc12345" is
                // kept as it is.
                if (!pmcid.ToLowerInvariant().StartsWith("pmc"))
                    pmcid = "PMC" + pmcid;

                // A plain WebRequest is used here, so neither the proxy, the cookies nor
                // SuppressSSLCheck apply.
                var request = WebRequest.Create("http://www.ncbi.nlm.nih.gov/pmc/?term=" + pmcid);
                using (var response = request.GetResponse().GetResponseStream())
                {
                    token.ThrowIfCancellationRequested();

                    using (var sr = new StreamReader(response))
                    {
                        string ident = pmcid;
                        // The id is placed straight into the pattern. For "PMC12345" each match is
                        // a "/pmc/articles/PMC12345…" path running up to the next double quote.
                        foreach (Match m in Regex.Matches(sr.ReadToEnd(), "(?<URL>\\/pmc\\/articles\\/" + ident + ".+?)\""))
                        {
                            string pdfUrl = m.Groups["URL"].Value;
                            // Other article links on the search page are skipped; only the reader
                            // view is returned.
                            if (pdfUrl.EndsWith("?report=reader"))
                            {
                                return "http://www.ncbi.nlm.nih.gov" + pdfUrl;
                            }
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            //Call may fail if internet connection is slow. 
            catch (Exception ex)
            {
                Telemetry.TrackException(ex, SeverityLevel.Error);
            }
            return null;
        }
        #endregion

        #region DownloadPdf
        /// <summary>
        /// Downloads one URL to path and returns true only after a file is written. PMC URLs first
        /// try PubMedClient's direct download, then the article page's PDF link. The general loop
        /// retries transient failures, rejects HTML and XML responses, and buffers the whole body
        /// before writing.
        /// </summary>
        public bool DownloadPdf(string url, string path, CancellationToken token, BackOffice.OpenUrlResolveResultInfo result)
        {
            // Blacklisted URLs fail here. The call also rewrites dx.doi.org links to doi.org
            // before the checks below.
            if (!ValidateUrl(ref url))
                return false;

            //Stupid 'r3data.org/oai/' site has Links to 'books.google.com/books/oai' which lead to a Google books page and another stupid oai-page
            if (url.IndexOf("books.google.com") != -1)
                return false;

            // IsPMCRequest returns false while _isSingleRequest is set, so the PMC handling is
            // skipped then.
            if (IsPMCRequest(url))
            {
                // PMCRegex yields only the digits. For ".../pmc/articles/PMC12345/" the group is
                // "12345".
                string pmcid = PMCRegex.Match(url).Groups["PMC"].Value;

                // The test is case-sensitive. Without "PMC" in the URL, the digits are treated as
                // a PubMed id and converted.
                if (!url.Contains("PMC"))
                    //Query webservice for PMCid
                    pmcid = PubMedClient.GetPMCIdFromPubMedId(pmcid);

                // If no PMC id was found, the original URL goes through the general download loop
                // below.
                if (!string.IsNullOrEmpty(pmcid))
                {
                    // Nur verwenden, wenn die neue Funktion nicht funktioniert
                    var isFallbackRequired = false;

                    // Versuche Pubmed Central von NCBI zu ziehen
                    var data = PubMedClient.DownloadPDFFromPubmedCentral(pmcid, token);
                    // Bytes from PubMedClient are written without any content-type check.
                    if (data != null)
                    {
                        File.WriteAllBytes(path, data);
                        return true;
                    }
                    else
                    {
                        // This request is not inside a try block, so a WebException here reaches
                        // the caller instead of producing false.
                        var redirectUri = CreateWebRequest("https://www.ncbi.nlm.nih.gov/pmc/articles/PMC" + pmcid + "/");
                        using (var response = redirectUri.GetResponse())
                        using (var sr = new StreamReader(response.GetResponseStream()))
                        {

                            // Takes the first "/pmc/articles/PMC<id>/pdf/…pdf" path in the article
                            // HTML. That path replaces url, and the loop below downloads it.
                            var link = Regex.Match(sr.ReadToEnd(), "/pmc/articles/PMC" + pmcid + "/pdf/.+?.pdf").Value;
                            if (!string.IsNullOrEmpty(link))
                            {
                                url = "https://www.ncbi.nlm.nih.gov" + link;
                            }
                            else
                                isFallbackRequired = true;
                        }
                    }

                    // Without a PDF path on the article page, the method gives up rather than
                    // downloading the original PMC URL.
                    if (isFallbackRequired)
                        return false;
                }
            }

            // Transient errors (timeout, cancelled request, closed connection) get up to three
            // retries 500 ms apart. An HTTP protocol error gets one retry that no longer asks for
            // application/pdf.
            int maxretries = 0;
            bool useGetRequestMethod = false;

            while (true)
            {
                try
                {
                    token.ThrowIfCancellationRequested();
                    // A new request is built on every attempt, since a request object is not
                    // reused after a failure.
                    HttpWebRequestEx request = CreateWebRequest(url);

                    // result can be null (FetchPubmedArticleLinkoutServiceAsync passes null), in
                    // which case the header is still set. It is left out for ScienceDirect and
                    // after a protocol error.
                    if (request.IsHttpWebRequest && useGetRequestMethod == false && result?.Source != FullTextProvider.ScienceDirect)
                    {
                        request.Accept = "application/pdf";
                    }

                    // A null handle from BeginGetResponse ends the download with false and no
                    // retry.
                    IAsyncResult awaiter = request.BeginGetResponse(token);
                    if (awaiter == null)
                        return false;

                    WebResponse response = null;
                    try
                    {
                        response = request.EndGetResponse(awaiter);
                        // Only HTTP responses are checked. An HTML or text/xml content type
                        // returns false, so such a page is never saved as the PDF.
                        if (response is HttpWebResponse)
                        {
                            if (response.ContentType.ToLower().IndexOf("html") != -1)
                            {
                                return false;
                            }
                            if (response.ContentType.ToLower().IndexOf("text/xml") != -1)
                            {
                                return false;
                            }
                        }

                        using (var resStream = response.GetResponseStream())
                        {
                            // The body is read into memory in 4 KB chunks and written only when
                            // complete, so a failed or timed-out read never produces a partial
                            // file at path.
                            byte[] buffer = new byte[4096];
                            int bytesRead;

                            using (var ms = new MemoryStream())
                            {
                                while (true)
                                {
                                    awaiter = resStream.BeginRead(buffer, 0, buffer.Length, null, null);
                                    // The read's wait handle is left undisposed: a read that ends at once can hand back a
                                    // shared completed result (Mono), whose handle the next download waits on again.
                                    {
                                        // WaitAny returns 0 when the read finishes, 1 when the
                                        // token is signalled, and WaitTimeout after 10 seconds.
                                        // Any non-zero result returns false, so cancellation
                                        // during a read yields false instead of an exception.
                                        if (WaitHandle.WaitAny(new WaitHandle[] { awaiter.AsyncWaitHandle, token.WaitHandle }, TimeSpan.FromSeconds(10)) != 0)
                                        {
                                            return false;
                                        }
                                    }
                                    token.ThrowIfCancellationRequested();

                                    // A zero-byte read marks the end of the stream.
                                    bytesRead = resStream.EndRead(awaiter);
                                    if (bytesRead == 0)
                                        break;

                                    ms.Write(buffer, 0, bytesRead);
                                }

                                File.WriteAllBytes(path, ms.ToArray());
                            }
                            buffer = null;
                        }
                    }
                    finally
                    {
                        // Runs on every exit, including the content-type rejections, so the
                        // connection is released.
                        if (response != null)
                            response.Close();
                    }
                }
                catch (WebException e)
                {
                    // The retry budget is shared by the three statuses. After three retries, a
                    // fourth transient failure returns false unless it is a protocol error.
                    if ((e.Status == WebExceptionStatus.Timeout || e.Status == WebExceptionStatus.RequestCanceled || e.Status == WebExceptionStatus.ConnectionClosed) && maxretries < 3)
                    {
                        Thread.Sleep(500);
                        maxretries++;
                        continue;
                    }
                    // One retry without the Accept header. A second protocol error returns false.
                    if (e.Status == WebExceptionStatus.ProtocolError && useGetRequestMethod == false)
                    {
                        useGetRequestMethod = true;
                        continue;
                    }
                    return false;
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    // Errors other than web errors and cancellation are logged and end the
                    // download immediately without retry.
                    Telemetry.TrackException(ex, SeverityLevel.Error);
                    return false;
                }
                // Reached only after the file was written.
                break;
            }
            return true;
        }

        /// <summary>
        /// Downloads every URL in order into a private temporary folder, then joins the files page
        /// by page into one PDF at path. Any failed download or error returns false. Cancellation
        /// also returns false here instead of throwing, unlike the single-URL overload.
        /// </summary>
        public bool DownloadPdf(List<string> urls, string path, CancellationToken token, BackOffice.OpenUrlResolveResultInfo result)
        {
            // A random folder name keeps concurrent merges from overwriting each other's parts.
            string tempDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

            try
            {
                System.IO.Directory.CreateDirectory(tempDir);

                var deleteList = new List<string>();

                for (int i = 0; i < urls.Count(); i++)
                {
                    // Files are named by index, for example "0.pdf" and "1.pdf", so the merge
                    // order follows the order of urls.
                    var fileName = Path.Combine(tempDir, i.ToString() + ".pdf");

                    // The first failed part aborts the whole merge; the finally block removes the
                    // parts already downloaded.
                    if (DownloadPdf(urls[i], fileName, token, result) == false)
                        return false;

                    deleteList.Add(fileName);
                }

                token.ThrowIfCancellationRequested();

                //Merge PDF
                using (var doc = new PDFDoc())
                {
                    // Initialises the security handler of the new empty target document before
                    // pages are inserted.
                    doc.InitSecurityHandler();

                    var deleteCount = deleteList.Count();

                    for (var i = 0; i < deleteCount; i++)
                    {
                        // Each part is opened from its temporary file and disposed after its pages
                        // are copied.
                        using (PDFDoc doc2 = new PDFDoc(deleteList[i]))
                        {
                            // Inserting after the last page places the pages of each file in order.
                            // Parts that have several pages are appended whole.
                            doc.InsertPages(doc.GetPageCount() + 1, doc2, 1, doc2.GetPageCount(), PDFDoc.InsertFlag.e_none);
                        }
                        // Checked after each part so a long merge can stop between files.
                        token.ThrowIfCancellationRequested();
                    }

                    // Saving with e_remove_unused drops objects that no inserted page references.
                    doc.Save(path, pdftron.SDF.SDFDoc.SaveOptions.e_remove_unused);
                }

                return true;
            }
            catch (OperationCanceledException)
            {
                return false;
            }
            catch (Exception ex)
            {
                Telemetry.TrackException(ex, SeverityLevel.Critical);
                return false;
            }
            finally
            {
                // Runs on every exit path, so the downloaded parts never outlive the call.
                System.IO.Directory.Delete(tempDir, true);
            }
        }
        #endregion

        #region GetPdfFromJStor
        /// <summary>
        /// Builds the direct PDF link from the "/stable/" id and returns it marked as a JSTOR
        /// direct link. With download set, it also loads that link and posts the page's CSRF token
        /// to the verify endpoint on the same cookie container. Returns null for blacklisted URLs,
        /// URLs without an id, or an empty page; a failed POST is only logged.
        /// </summary>
        internal BackOffice.OpenUrlResolveResultInfo GetPdfFromJStor(string url, bool download, CancellationToken token)
        {
            if (!ValidateUrl(ref url))
                return null;

            var result = new BackOffice.OpenUrlResolveResultInfo();

            // The greedy group takes everything after "/stable/". For a path ending
            // "/stable/12345" the id is "12345" and the link ends "/stable/pdf/12345.pdf".
            var id = Regex.Match(url, "/stable/(?<ID>.+)").Groups["ID"].Value;
            if (string.IsNullOrEmpty(id))
                return null;

            result.IsDirectPDFLink = true;

            result.URL = "http://www.jstor.org/stable/pdf/" + id + ".pdf";

            result.Source = FullTextProvider.JSTOR;

            if (download)
            {
                try
                {
                    string srUrl = result.URL;

                    token.ThrowIfCancellationRequested();

                    // GetHttpResponseText may rewrite srUrl after redirects. Its
                    // "isFullTextPdfUrl" marker counts as a non-empty response here.
                    var response = GetHttpResponseText(ref srUrl, token);
                    if (string.IsNullOrEmpty(response))
                        return null;

                    token.ThrowIfCancellationRequested();

                    // The single "." after "value=" consumes the opening quote, and the token runs
                    // up to the next single quote. With no match the posted token is empty.
                    string postToken = Regex.Match(response, "csrfmiddlewaretoken.+?value=.(?<TOKEN>.+?)'").Groups["TOKEN"].Value;
                    string verificationLink = "http://www.jstor.org/tc/verify?origin=/stable/pdf/" + id + ".pdf";
                    var postData = Encoding.ASCII.GetBytes("csrfmiddlewaretoken=" + postToken);

                    // The POST shares _cookies, which the preceding fetch also uses when
                    // OpenUrlManager has no authentication cookies.
                    var request = (HttpWebRequest)WebRequest.Create(verificationLink);
                    request.Method = "POST";
                    request.UserAgent = "Mozilla/5.0 (Windows NT 6.3; Win64; x64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/44.0.2403.30 Safari/537.36";
                    request.CookieContainer = _cookies;
                    request.ContentType = "application/x-www-form-urlencoded";
                    // The length must be set before the body is written to the request stream.
                    request.ContentLength = postData.Length;

                    using (var newStream = request.GetRequestStream())
                    {
                        newStream.Write(postData, 0, postData.Length);
                    }

                    // Bestätigung an den Server senden, dass die Person auch den Inhalt herunterladen möchte.
                    using (var response2 = (HttpWebResponse)request.GetResponse())
                    {
                    }
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    // Errors in the confirmation step are logged, and the already filled result is
                    // still returned.
                    Telemetry.TrackException(ex);
                }
            }
            return result;
        }
        #endregion

        #region FetchPubmedArticleLinkoutService
        /// <summary>
        /// Queries the PubMed elink service for LinkOut links of one id and returns the parsed XML,
        /// or null when the request or parsing fails.
        /// </summary>
        XDocument FetchPubmedArticleLinkoutService(string pubmedId, CancellationToken token)
        {
            try
            {
                var queryUri = "http://eutils.ncbi.nlm.nih.gov/entrez/eutils/elink.fcgi?dbfrom=pubmed&id=" + pubmedId + "&cmd=llinks";
                token.ThrowIfCancellationRequested();

                using (var httpResponse = CreateWebRequest(queryUri).GetResponse())
                {
                    // Whatever GetResponse returns for this request is treated as the whole
                    // result, without a status check.
                    if (httpResponse == null)
                        return null;

                    token.ThrowIfCancellationRequested();

                    using (var httpResponseStream = httpResponse.GetResponseStream())
                    {
                        return XDocument.Load(httpResponseStream);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Telemetry.TrackException(ex, SeverityLevel.Error);
            }
            return null;
        }

        /// <summary>
        /// Walks the "Full Text Sources" categories of the LinkOut XML and tries each provider's
        /// first Url. Only providers flagged "full-text online" or "full-text pdf" are used, and
        /// PMC links are skipped. Each link goes through FindPdfLinkAsync, with a Europe PMC
        /// fallback, and the first successful download returns true.
        /// </summary>
        internal async Task<bool> FetchPubmedArticleLinkoutServiceAsync(string pubmedId, string pdfFileName, CancellationToken token)
        {
            try
            {
                var document = FetchPubmedArticleLinkoutService(pubmedId, token);
                if (document == null)
                    return false;

                //PUBMED
                var fullTextNodes = document.Descendants(XName.Get("Category")).Where(i => i.Value == "Full Text Sources");
                // Where never returns null, so only the Any test decides. A document without such
                // categories returns false.
                if (fullTextNodes == null || fullTextNodes.Any() == false)
                    return false;

                foreach (var node in fullTextNodes)
                {
                    token.ThrowIfCancellationRequested();

                    // Url and Attribute elements are searched under the element that contains the
                    // Category, so each node is judged by its own link entry.
                    var parent = node.Parent;
                    var linkout = parent.Descendants(XName.Get("Url")).FirstOrDefault();
                    if (linkout == null)
                        continue;

                    // Check if linkout should be downloaded
                    bool matchesDownloadLinkPattern = false;
                    // Either flag is enough; the scan stops at the first one found.
                    foreach (var attribute in parent.Descendants(XName.Get("Attribute")))
                    {
                        if (attribute.Value == "full-text online")
                        {
                            matchesDownloadLinkPattern = true;
                            break;
                        }

                        if (attribute.Value == "full-text pdf")
                        {
                            matchesDownloadLinkPattern = true;
                            break;
                        }
                    }

                    if (linkout != null && matchesDownloadLinkPattern && !IsPMCRequest(linkout.Value))
                    {
                        // A fresh result is passed, so the Source check and the result changes in
                        // FindPdfLinkAsync start from defaults.
                        string downloadLink = await FindPdfLinkAsync(new BackOffice.OpenUrlResolveResultInfo { URL = linkout.Value }, token);

                        // Fallbacks
                        if (downloadLink == null && linkout.Value.Contains("europepmc.org/abstract/"))
                        {
                            // The abstract page is read directly and the first "PMC…" text before
                            // a double quote is taken. For "PMC12345\"" that gives "PMC12345".
                            // With no match this linkout is skipped.
                            using (var response = System.Net.WebRequest.Create(linkout.Value).GetResponse().GetResponseStream())
                            using (var sr = new StreamReader(response))
                            {
                                var pmc = Regex.Match(sr.ReadToEnd(), "(?<P>PMC.+?)\"").Groups["P"].Value;
                                if (string.IsNullOrEmpty(pmc))
                                    continue;

                                downloadLink = await FindPdfLinkAsync(new BackOffice.OpenUrlResolveResultInfo { URL = "http://europepmc.org/articles/" + pmc }, token);
                            }
                        }


                        if (downloadLink != null)
                        {
                            // A download passes null as result, so DownloadPdf sends the
                            // application/pdf Accept header.
                            if (!string.IsNullOrEmpty(downloadLink) && DownloadPdf(downloadLink, pdfFileName, token, null))
                            {
                                return true;
                            }
                            // A failed download moves on to the next provider unless cancellation
                            // was requested.
                            token.ThrowIfCancellationRequested();
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Telemetry.TrackException(ex, SeverityLevel.Error);
            }

            return false;
        } 
        #endregion

        #region FindMetaDataPdfUrl
        /// <summary>
        /// Returns the content of the first meta tag named citation_pdf_url or wkhealth_pdf_url, in
        /// document order. The result is an empty string if that tag has no double-quoted content,
        /// and null if no tag matches or the scan fails.
        /// </summary>
        internal string FindMetaDataPdfUrl(string source)
        {
            try
            {
                // "." does not match a newline by default, so only meta tags written on a single
                // line are seen.
                foreach (Match t in Regex.Matches(source, "<meta.+?>"))
                {
                    // The "." after "name=" accepts either quote character. For content="X" the
                    // value X is returned as written, without resolving relative paths.
                    if (Regex.IsMatch(t.Value, "name=.citation_pdf_url"))
                    {
                        return Regex.Match(t.Value, "content=\"(?<U>.+?)\"").Groups["U"].Value;
                    }
                    else if (Regex.IsMatch(t.Value, "name=.wkhealth_pdf_url"))
                    {
                        return Regex.Match(t.Value, "content=\"(?<U>.+?)\"").Groups["U"].Value;
                    }
                }
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Scan errors are logged at Verbose and reported only as null.
                Telemetry.TrackException(ex, SeverityLevel.Verbose);
                return null;
            }
            return null;
        }
        #endregion
       

        /// <summary>
        /// Turns result.URL into a confirmed PDF link or null. It tries the EBSCO and Elsevier
        /// clients, provider rules, URLs ending in "pdf", and the page HTML (meta tags, host rules,
        /// download patterns). Every candidate except PMC, EBSCO, Elsevier and informationr.net
        /// links is checked by IsFullTextLink. result is updated in place (URL, Source,
        /// IsDirectPDFLink, EmbeddedPdf, DownloadLinkPattern), and any exception, including
        /// cancellation, gives null.
        /// </summary>
        public async Task<string> FindPdfLinkAsync(OpenUrlResolveResultInfo result, CancellationToken token)
        {
            try
            {
                string url = result.URL;
                // A relative or malformed URL throws here, before validation, and the catch below
                // returns null.
                Uri uri = new Uri(result.URL);
                string downloadLinkPattern = result.DownloadLinkPattern;

                if (!ValidateUrl(ref url))
                    return null;

                // PMC links are returned unprobed; DownloadPdf handles them itself.
                if (IsPMCRequest(url))
                {
                    return url;
                }

                var pdfFileLink = new List<string>();

                // Tried on the original URL first; an empty result from either client falls
                // through to the rules below.
                if (EbscoHostClient.IsEbscoHostUrl(url))
                {
                    var ebscoHostUrl = await new EbscoHostClient().GetPdfLinkAsync(url, TransformerManager, token);

                    if (!string.IsNullOrEmpty(ebscoHostUrl))
                    {
                        result.URL = ebscoHostUrl;
                        result.Source = FullTextProvider.EBSCO;
                        result.IsDirectPDFLink = true;
                        return ebscoHostUrl;
                    }
                }
                else if (ElsevierRepo.Matches(url))
                {
                    var repo = new ElsevierRepo();

                    var downloadUrl = (await repo.GetPdfLink(url)).Item1;

                    if(!string.IsNullOrEmpty(downloadUrl))
                    {
                        url = downloadUrl;
                        result.URL = url;
                        result.Source = FullTextProvider.ScienceDirect;
                        result.IsDirectPDFLink = true;
                        return url;
                    }
                }

                // Providers are checked in order against the current url. A replacement rewrites
                // url, and later patterns are matched against the rewritten text. A direct-link
                // provider ends the scan with that url as the only candidate.
                foreach (var blacklistItem in OpenUrlManager.LookupFullTextInfo.Providers)
                {
                    if (Regex.IsMatch(url, blacklistItem.UrlPattern))
                    {
                        if (!string.IsNullOrEmpty(blacklistItem.UrlReplacement))
                        {
                            url = Regex.Replace(url, blacklistItem.UrlPattern, blacklistItem.UrlReplacement, RegexOptions.IgnoreCase | RegexOptions.Multiline);

                            if (blacklistItem.IsDirectLink)
                            {
                                pdfFileLink.Add(url);
                                goto dropThrough;
                            }
                        }

                        // A direct-link provider without a download pattern accepts the URL as it
                        // stands, with or without a rewrite.
                        if (blacklistItem.IsDirectLink && string.IsNullOrEmpty(blacklistItem.DownloadLinkPattern))
                        {
                            pdfFileLink.Add(url);
                            goto dropThrough;
                        }
                    }
                }

                // The test is case-sensitive and has no dot, so a path ending in "epdf" also
                // counts as a PDF.
                if (url.EndsWith("pdf"))
                {
                    pdfFileLink.Add(url);
                }
                else
                {
                    if (url.IndexOf("informationr.net") != -1)
                    {
                        return "http://" + url.Substring(url.IndexOf("informationr.net"));
                    }

                    // Load HTML of linkpage
                    var httpSource = GetHttpResponseText(ref url, token);
                    // GetHttpResponseText follows redirects and updates url. Its marker means the
                    // address already serves a PDF or is a PMC page.
                    if (httpSource == "isFullTextPdfUrl")
                    {
                        return url;
                    }
                    if (string.IsNullOrEmpty(httpSource))
                        return null;

                    // Rebuilt from the address after redirects, so relative links found later
                    // resolve against the final host.
                    uri = new Uri(url);

                    if (url.Contains("//ieeexplore"))
                    {
                        // For ".../document/12345/" the number is "12345", giving a stamp.jsp link
                        // on the same host. If no provider has that name, the exception handler
                        // makes the method return null.
                        var number = Regex.Match(url, "document/(?<NUMBER>\\d+)").Groups["NUMBER"].Value;
                        if (!string.IsNullOrEmpty(number))
                        {
                            var link = uri.Scheme + "://" + uri.Host + "/stamp/stamp.jsp?arnumber=" + number;
                            var provider = OpenUrlManager.LookupFullTextInfo.Providers.FirstOrDefault(i => i.Name == "IEEExplore (EmbeddedPdf)");
                            result.EmbeddedPdf = provider.EmbeddedPdf;
                            result.DownloadLinkPattern = provider.DownloadLinkPattern;
                            pdfFileLink.Add(link);
                            goto dropThrough;
                        }
                    }

                    // Checked again because the redirect may have led to an EBSCO or Elsevier
                    // address that the first check did not see.
                    if (EbscoHostClient.IsEbscoHostUrl(url))
                    {
                        var ebscoHostUrl = await new EbscoHostClient().GetPdfLinkAsync(url, TransformerManager, token);

                        if (!string.IsNullOrEmpty(ebscoHostUrl))
                        {
                            result.URL = ebscoHostUrl;
                            result.Source = FullTextProvider.EBSCO;
                            result.IsDirectPDFLink = true;
                            return ebscoHostUrl;
                        }
                    }
                    else if (ElsevierRepo.Matches(url))
                    {
                        var repo = new ElsevierRepo();

                        var downloadUrl = (await repo.GetPdfLink(url)).Item1;

                        if (!string.IsNullOrEmpty(downloadUrl))
                        {
                            url = downloadUrl;
                            result.URL = url;
                            result.Source = FullTextProvider.ScienceDirect;
                            result.IsDirectPDFLink = true;
                            return url;
                        }
                    }
                    else if (url.StartsWith("https://link.springer.com/"))
                    {
                        // The last path segment is URL-decoded, so "10.1007%2Fabc" becomes
                        // "10.1007/abc". If it is a DOI, the link becomes the content/pdf URL for
                        // that DOI.
                        var segmentUri = new Uri(url);
                        var last = HttpUtility.UrlDecode(segmentUri.Segments.Last());

                        if (ReferenceIdentifierSupport.DoiImportRegex.IsMatch(last))
                        {
                            url = $"https://link.springer.com/content/pdf/{last}.pdf";
                            pdfFileLink.Add(url);
                            goto dropThrough;
                        }
                    }

                    // MetaInformation
                    var downloadLink = FindMetaDataPdfUrl(httpSource);
                    // A meta-tag link takes precedence over download patterns. Every matching
                    // provider replacement is applied to it in turn.
                    if (!string.IsNullOrEmpty(downloadLink))
                    {
                        foreach (var blacklistItem in OpenUrlManager.LookupFullTextInfo.Providers)
                        {
                            if (Regex.IsMatch(downloadLink, blacklistItem.UrlPattern))
                            {
                                if (!string.IsNullOrEmpty(blacklistItem.UrlReplacement))
                                {
                                    downloadLink = Regex.Replace(downloadLink, blacklistItem.UrlPattern, blacklistItem.UrlReplacement, RegexOptions.IgnoreCase | RegexOptions.Multiline);
                                }
                            }
                        }

                        pdfFileLink.Add(downloadLink);
                    }
                    else
                    {
                        // The first matching provider that has a download pattern supplies it and
                        // ends the search, overriding the one taken from result.
                        foreach (var providerFulltextInfo in OpenUrlManager.LookupFullTextInfo.Providers)
                        {
                            if (Regex.IsMatch(url, providerFulltextInfo.UrlPattern))
                            {
                                if (!string.IsNullOrEmpty(providerFulltextInfo.DownloadLinkPattern))
                                {
                                    downloadLinkPattern = providerFulltextInfo.DownloadLinkPattern;
                                    break;
                                }

                                if (!string.IsNullOrEmpty(providerFulltextInfo.UrlReplacement))
                                {
                                    url = Regex.Replace(url, providerFulltextInfo.UrlPattern, providerFulltextInfo.UrlReplacement, RegexOptions.IgnoreCase | RegexOptions.Multiline);

                                    if (providerFulltextInfo.IsDirectLink)
                                    {
                                        pdfFileLink.Add(url);
                                        goto dropThrough;
                                    }

                                    // At this point the provider's pattern is known to be empty.
                                    // Assigning it clears any pattern taken from result, so the
                                    // page is not scraped.
                                    downloadLinkPattern = providerFulltextInfo.DownloadLinkPattern;
                                    break;
                                }
                            }
                        }

                        if (!string.IsNullOrEmpty(downloadLinkPattern))
                        {
                            // The pattern is lowercased and matched without case. Its group name
                            // is therefore lowercase, and "downloadlink" finds it even when
                            // configured as DOWNLOADLINK.
                            var pdfLinkMatch = Regex.Match(httpSource, downloadLinkPattern.ToLowerInvariant(), RegexOptions.IgnoreCase).Groups["downloadlink"].Value;

                            if (!string.IsNullOrEmpty(pdfLinkMatch))
                            {
                                // Decodes HTML entities from the page source, such as "&amp;" in
                                // query strings.
                                pdfFileLink.Add(HttpUtility.HtmlDecode(pdfLinkMatch));
                            }
                        }
                    }
                }

            dropThrough:

                foreach (var pdfLink in pdfFileLink.Distinct())
                {
                    // Candidates are tried in insertion order with duplicates removed.
                    var link = pdfLink;

                    // A protocol-relative link such as "//host/a.pdf" takes the page's scheme. It
                    // then starts with a scheme, so the root-relative check below does not apply
                    // to it.
                    if (link.StartsWith("//"))
                        link = uri.Scheme + ":" + link;

                    // A root-relative path is joined to the page's scheme, host and port. Other
                    // relative paths stay unchanged and fail IsFullTextLink's absolute-URL check.
                    if (link.StartsWith("/"))
                    {
                        link = uri.GetLeftPart(UriPartial.Authority) + link;
                    }

                    // IsFullTextLink may rewrite link to the real download address; the rewritten
                    // value is what gets returned.
                    if (IsFullTextLink(ref link, result, token))
                    {
                        if (result.Source == FullTextProvider.LocalOpenUrlResolver)
                        {
                            result.URL = link;
                        }

                        return link;
                    }
                }

                // When no candidate passes, a local resolver result records the last page address
                // reached.
                if (uri != null && result.Source == FullTextProvider.LocalOpenUrlResolver)
                {
                    result.URL = uri.ToString();
                }

                return null;
            }
            catch (Exception ex)
            {
                // Logs and returns null for every exception, cancellation included.
                Telemetry.TrackException(ex);
                return null;
            }
        }

        #region GetHttpResponseText
        /// <summary>
        /// Returns the body of an HTML response and updates url to the request's final address.
        /// Other outcomes: the marker "isFullTextPdfUrl" for PDF or PMC responses, url itself for
        /// FTP, an empty string for blacklisted URLs, and null on failure. Callers treat any
        /// non-empty value other than the marker as page text.
        /// </summary>
        public string GetHttpResponseText(ref string url, CancellationToken token)
        {
            if (!ValidateUrl(ref url))
                return string.Empty;

            string response = null;
            int retries = 0;

            while (true)
            {
                try
                {
                    token.ThrowIfCancellationRequested();
                    var uri = new Uri(url);
                    // FTP addresses are not requested; the URL itself comes back in place of page
                    // text.
                    if (string.Compare(uri.Scheme, "ftp", StringComparison.InvariantCultureIgnoreCase) == 0)
                        return url;

                    var httpRequest = CreateWebRequest(url);
                    var awaiter = httpRequest.BeginGetResponse(token);
                    if (awaiter == null)
                        return null;

                    WebResponse httpResponse = null;
                    try
                    {
                        token.ThrowIfCancellationRequested();
                        httpResponse = httpRequest.EndGetResponse(awaiter);

                        // A PMC address also sets url to that address, so the caller can use the
                        // PMC link directly.
                        if (IsPMCRequest(httpRequest.Address.ToString()))
                        {
                            url = httpRequest.Address.ToString();
                            return "isFullTextPdfUrl";
                        }

                        if (httpResponse == null)
                            return null;

                        // Content types containing "pdf", or "application/force-download", count
                        // as a PDF without reading the body. url is not updated on this path.
                        if ((httpResponse != null && httpResponse.ContentType.IndexOf("pdf") != -1) || httpResponse.ContentType == "application/force-download")
                        {
                            return "isFullTextPdfUrl";
                        }

                        using (var sr = new StreamReader(httpResponse.GetResponseStream()))
                        {
                            response = sr.ReadToEnd();
                        }
                    }
                    finally
                    {
                        // Closes the response on every path, including the early marker returns.
                        if (httpResponse != null)
                            httpResponse.Close();
                    }

                    // Only a page that was read updates url, so relative links are later resolved
                    // against where the request actually ended.
                    url = httpRequest.Address.ToString();
                }
                catch (WebException ex)
                {
                    // Only timeouts are retried, up to three times 500 ms apart. Other web errors
                    // leave the loop without logging and return null.
                    if (ex.Status == WebExceptionStatus.Timeout && retries < 3)
                    {
                        Thread.Sleep(500);
                        retries++;
                        continue;
                    }
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    Telemetry.TrackException(ex);
                }
                break;
            }

            return response;
        }
        #endregion

        #region GetRedirectUri
        /// <summary>
        /// Returns the response URI after redirects. FTP URLs return their own parsed Uri without a
        /// request. Timeouts are retried up to three times, and other failures give null. No
        /// blacklist check is made here.
        /// </summary>
        public Uri GetRedirectUri(string url, CancellationToken token)
        {
            int retries = 0;
            while (true)
            {
                try
                {
                    token.ThrowIfCancellationRequested();
                    var u = new Uri(url);
                    if (string.Compare(u.Scheme, "ftp", StringComparison.InvariantCultureIgnoreCase) == 0)
                        return u;

                    var httpRequest = CreateWebRequest(url);
                    var awaiter = httpRequest.BeginGetResponse(token);
                    if (awaiter == null)
                        return null;

                    token.ThrowIfCancellationRequested();
                    using (var httpResponse = httpRequest.EndGetResponse(awaiter))
                    {
                        return httpResponse.ResponseUri;
                    }
                }
                catch (WebException e)
                {
                    // Same budget as GetHttpResponseText: three retries on timeout, then null.
                    if (e.Status == WebExceptionStatus.Timeout && retries < 3)
                    {
                        Thread.Sleep(500);
                        retries++;
                        continue;
                    }
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    Telemetry.TrackException(ex);
                }
                break;
            }

            return null;
        }
        #endregion

        #region IsFullTextLink

        /// <summary>
        /// Decides whether link serves full text and may rewrite it to the address to download.
        /// Cheap rules run first: provider shortcuts, validation, decoding, filename and host
        /// filters, then configured providers. Otherwise it sends a HEAD request, or GET where a
        /// body is needed, and judges the content type, the provider, or host-specific page
        /// scraping. It may also set result.EmbeddedPdf and DownloadLinkPattern and add cookies to
        /// SessionCookies.
        /// </summary>
        public bool IsFullTextLink(ref string link, BackOffice.OpenUrlResolveResultInfo result, CancellationToken token)
        {
            try
            {
                // These two provider cases are accepted before any validation or request.
                if (result.Source == FullTextProvider.RightFind)
                    return true;


                if (result.IsDirectPDFLink && result.Source == FullTextProvider.EBSCO)
                    return true;

                // The blacklist check and DOI rewrite run before the absolute-URL test; a relative
                // link returns false.
                if (!ValidateUrl(ref link))
                    return false;

                if (!Uri.TryCreate(link, UriKind.Absolute, out Uri isAbsoluteUrl))
                    return false;

                // Decoding happens after the absolute check, and the decoded form is what callers
                // receive through ref.
                link = HttpUtility.UrlDecode(link);

                //Ignore 'internal-pdf:' links beacuase we can't navigate to these URLs
                if (link.StartsWith("internal-pdf://"))
                {
                    Telemetry.TrackTrace("Ignored 'internal-pdf': " + link);
                    return false;
                }

                // Known non-article PDFs and links containing "userimages" are rejected by name.
                if (link.EndsWith("jnprdf-masthead.pdf") || link.EndsWith("jnprdf-eab.pdf") || link.EndsWith("authguide.pdf") || link.IndexOf("userimages") != -1)
                    return false;

                // ".jpg" and ".png" must end a line, while ".gif" anywhere in the link rejects it.
                if (Regex.IsMatch(link, "\\.jpg$|\\.png$|\\.gif", RegexOptions.Multiline))
                    return false;

                // UrlDecode turns "+" into a space, so both "+html" and " html" are removed to get
                // the article address.
                if (Regex.IsMatch(link, "http://radiology.rsna.*?/content/") || Regex.IsMatch(link, "http://www.ajronline.*?/content/"))
                {
                    link = link.Replace("+html", string.Empty).Replace(" html", string.Empty);
                    return true;
                }

                if (link.Contains("about/policies") || link.Contains("License Agreement"))
                {
                    return false;
                }

                if (IsPMCRequest(link))
                {
                    return true;
                }

                Telemetry.TrackTrace("Check full text link", SeverityLevel.Verbose, ("link", link));

                // Up to three timeout retries. A protocol error or a null response handle switches
                // to GET once. Some hosts' checks below also loop back to read the body with GET.
                int maxretries = 0;
                bool useGetRequestMethod = false;

                while (true)
                {
                    try
                    {
                        // Benutzdefiniert
                        var retVal = false;
                        // All matching providers are checked. An EmbeddedPdf provider stops the
                        // scan, clears any direct-link result and copies its settings into result.
                        // Otherwise any matching direct-link provider accepts the link without a
                        // request.
                        foreach (FulltextProviderBlacklistInfo customFulltextInfo in OpenUrlManager.LookupFullTextInfo.Providers)
                        {
                            if (!Regex.IsMatch(link, customFulltextInfo.UrlPattern)) continue;

                            if (customFulltextInfo.EmbeddedPdf)
                            {
                                result.EmbeddedPdf = customFulltextInfo.EmbeddedPdf;
                                result.DownloadLinkPattern = customFulltextInfo.DownloadLinkPattern;
                                retVal = false;
                                break;
                            }

                            if (customFulltextInfo.IsDirectLink)
                            {
                                retVal = true;
                            }
                        }
                        if (retVal) return true;

                        token.ThrowIfCancellationRequested();

                        var request = CreateWebRequest(link);
                        // Non-HTTP requests and ScienceDirect links keep their defaults. Otherwise
                        // the first attempt is a HEAD request, and embedded-PDF links always use
                        // GET because their body is scraped below.
                        if (request.IsHttpWebRequest && result.Source != FullTextProvider.ScienceDirect)
                        {
                            request.Accept = "application/pdf";

                            if (!result.EmbeddedPdf)
                            {
                                if (useGetRequestMethod == false)
                                    request.Method = "HEAD";
                            }
                            else
                                useGetRequestMethod = true;
                        }

                        var awaiter = request.BeginGetResponse(token);

                        // A null handle gets one retry as GET, then the link is rejected.
                        if (awaiter == null)
                        {
                            if (useGetRequestMethod == false)
                            {
                                useGetRequestMethod = true;
                                continue;
                            }
                            return false;
                        }

                        WebResponse response = null;

                        token.ThrowIfCancellationRequested();

                        using (response = request.EndGetResponse(awaiter))
                        {
                            // Any FTP response counts as full text.
                            if (response is FtpWebResponse)
                            {
                                return true;
                            }

                            // Generic binary responses are accepted as well as any "pdf" content
                            // type.
                            if (response.ContentType.Contains("pdf") || response.ContentType.Contains("application/octet-stream"))
                            {
                                return true;
                            }

                            // ScienceDirect links are accepted whatever they return. The cookies
                            // for this URI are copied into SessionCookies so that later requests
                            // through CreateWebRequest send them.
                            if (result.Source == FullTextProvider.ScienceDirect)
                            {
                                foreach (var cookie in request.CookieContainer.GetCookies(request.RequestUri))
                                {
                                    SessionCookies.Add(cookie as Cookie);
                                }

                                return true;
                            }

                            token.ThrowIfCancellationRequested();

                            // The pattern is used as configured, so its group must be named
                            // exactly "DOWNLOADLINK". A match replaces link.
                            if (result.EmbeddedPdf && !string.IsNullOrEmpty(result.DownloadLinkPattern))
                            {
                                using (var sr = new StreamReader(response.GetResponseStream()))
                                {
                                    var downloadLinkMatch = Regex.Match(sr.ReadToEnd(), result.DownloadLinkPattern).Groups["DOWNLOADLINK"].Value;
                                    if (!string.IsNullOrEmpty(downloadLinkMatch))
                                    {
                                        link = downloadLinkMatch;
                                        return true;
                                    }
                                }
                            }

                            // A HEAD response has no body, so it is closed and the loop repeats
                            // with GET. The page is then searched for the src of the element with
                            // id pdfDocument. Failing that, a "doi/pdf/" link is rewritten to
                            // "doi/pdfdirect/".
                            if (Regex.IsMatch(link, "onlinelibrary.wiley.com"))
                            {
                                if (useGetRequestMethod == false)
                                {
                                    response.Close();
                                    useGetRequestMethod = true;
                                    continue;
                                }
                                using (var sr = new StreamReader(response.GetResponseStream()))
                                {
                                    var regResult = Regex.Match(sr.ReadToEnd(), "id=.pdfDocument.+?src=.(?<URL>.+?)\"").Groups["URL"].Value;
                                    if (!string.IsNullOrEmpty(regResult))
                                    {
                                        link = regResult;
                                        return true;
                                    }
                                    else if (Regex.IsMatch(link, "doi/pdf/"))
                                    {
                                        link = link.Replace("doi/pdf/", "doi/pdfdirect/");
                                        return true;
                                    }
                                }
                            }

                            // Same HEAD-then-GET step. A "doi/pdfplus/…" path on the page is
                            // joined to the link's scheme and host.
                            if (Regex.IsMatch(link, "emeraldinsight.com.*?/.+?\\.pdf"))
                            {
                                if (useGetRequestMethod == false)
                                {
                                    response.Close();
                                    useGetRequestMethod = true;
                                    continue;
                                }
                                using (var sr = new StreamReader(response.GetResponseStream()))
                                {
                                    var regResult = Regex.Match(sr.ReadToEnd(), "(?<URL>doi/pdfplus/.+?)\"\\>").Groups["URL"].Value;
                                    if (!string.IsNullOrEmpty(regResult))
                                    {
                                        var u = new Uri(link);
                                        link = u.Scheme + "://" + u.Host + "/" + regResult;
                                        return true;
                                    }
                                }
                            }
                            // Same HEAD-then-GET step. An href to "temp/Biomed….pdf" is joined to
                            // the link's scheme and host.
                            if (Regex.IsMatch(link, "biomedj.org"))
                            {
                                if (useGetRequestMethod == false)
                                {
                                    response.Close();
                                    useGetRequestMethod = true;
                                    continue;
                                }
                                using (var sr = new StreamReader(response.GetResponseStream()))
                                {
                                    var regResult = Regex.Match(sr.ReadToEnd(), "href=.(?<URL>temp/Biomed.+?.pdf).\\>").Groups["URL"].Value;
                                    if (!string.IsNullOrEmpty(regResult))
                                    {
                                        var u = new Uri(link);
                                        link = u.Scheme + "://" + u.Host + "/" + regResult;
                                        return true;
                                    }
                                }
                            }
                        }
                        // Any response not matched by the rules above rejects the link.
                        return false;
                    }
                    catch (OperationCanceledException)
                    {
                        throw;
                    }
                    catch (WebException ex)
                    {

                        // A timeout repeats the same request method. A protocol error, such as a
                        // host refusing HEAD, gets one retry as GET.
                        if (ex.Status == WebExceptionStatus.Timeout && maxretries < 3)
                        {
                            Thread.Sleep(500);
                            maxretries++;
                            continue;
                        }
                        if (ex.Status == WebExceptionStatus.ProtocolError && useGetRequestMethod == false)
                        {
                            useGetRequestMethod = true;
                            continue;
                        }
                        // Other web errors leave the loop and return false without logging.
                        break;
                    }
                }
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Telemetry.TrackException(ex);
            }

            return false;
        }
        #endregion
        /// <summary>
        /// True only for NCBI URLs where PMCRegex finds digits after "/pmc/". While
        /// _isSingleRequest is set it returns false for every URL.
        /// </summary>
        private bool IsPMCRequest(string url)
        {
            if (_isSingleRequest)
                return false;

            if (url.IndexOf("ncbi.nlm") == -1)
                return false;

            return !string.IsNullOrEmpty(PMCRegex.Match(url).Groups["PMC"].Value);
        }

        /// <summary>
        /// Static, so setting it turns off PMC detection for every instance at once.
        /// </summary>
        public static bool _isSingleRequest = false;
        /// <summary>
        /// The lazy part consumes as few characters as possible before the digits.
        /// ".../pmc/articles/PMC12345/" gives "12345".
        /// </summary>
        public static Regex PMCRegex = new Regex(@"ncbi.nlm.nih.gov\/pmc\/.+?(?<PMC>\d+)", RegexOptions.IgnoreCase);
        #region ValidateUrl
        public bool ValidateUrl(ref string url)
        {
            try
            {
                foreach (FulltextProviderBlacklistInfo blacklistItem in OpenUrlManager.LookupFullTextInfo.Blacklist)
                {
                    if (Regex.IsMatch(url, blacklistItem.UrlPattern, RegexOptions.IgnoreCase))
                    {
                        Telemetry.TrackTrace("Ignore URL", SeverityLevel.Verbose, ("Name", blacklistItem.Name), ("url", url));

                        return false;
                    }
                }

                url = url.Replace("http://dx.doi.org", "https://doi.org");
                url = url.Replace("https://dx.doi.org", "https://doi.org");
            }
            catch (Exception ex)
            {
                Telemetry.TrackException(ex, SeverityLevel.Critical);
                return false;
            }
            return true;
        }
        #endregion

        #endregion
    }
}
