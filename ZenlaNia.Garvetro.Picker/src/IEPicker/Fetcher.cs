/*
 * Queries the backoffice search API by ISBN or DOI and turns the answer into ReferenceData
 * objects. Each fetch builds a URL from BaseUrl and lets GetResponse run a blocking HTTP GET that
 * deserializes a JSON list of JsonResult. It then parses each item's Xml string into a
 * ReferenceData that also keeps the raw XML. GetResponse calls ValidateProxy first, which
 * configures the process-wide WebRequest.DefaultWebProxy only on the first request of each
 * instance. Failures are traced and end in an empty or partial list rather than an exception.
 */
namespace ZenlaNia.Garvetro.IEPicker
{
  using System;
  using System.IO;
  using System.Net;
  using System.Net.Http;
  using System.Windows;
  using System.Collections.Generic;
  using System.Runtime.InteropServices;
  using System.Web.Script.Serialization;
  using System.Xml;
  using System.Web;

  /// <summary>
  /// Class that holds the code to fetch data from backoffice
  /// </summary>
  [ComVisible(false)]
  internal class Fetcher
  {
    #region Private Members

    /// <summary>
    /// Set at the start of ValidateProxy, so the proxy setup runs once per Fetcher instance even if
    /// it failed.
    /// </summary>
    private bool _proxyChecked;

    #endregion

    #region Constructor

    #endregion

    #region Properties

    /// <summary>
    /// Base URL used for requests; the setting GARVETRO_BACKOFFICE_URL (environment) points it at another host
    /// </summary>
    internal static string BaseUrl => System.Environment.GetEnvironmentVariable("GARVETRO_BACKOFFICE_URL") ?? "https://backoffice5.garvetro.example";
    #endregion

    #region Methods
    /// <summary>
    /// Fetch References from a Web Service
    /// </summary>
    /// <param name="isbn"></param>
    /// <returns></returns>
    internal List<ReferenceData> FetchByIsbn(TransformerData transformer, string isbn)
    {
      List<ReferenceData> references = new List<ReferenceData>();
      try
      {
        ServicePointManager.Expect100Continue = true;
        // A null transformer or Id throws here and is caught, which gives an empty list.
        var url = string.Format("{0}/api/onlinesearch/FetchByIsbn?isbn={1}&transformerId={2}&format=Xml", BaseUrl, isbn, transformer.Id.ToLowerInvariant());

        // GetResponse returns null on any failure, which ends the fetch with an empty list.
        var jsonResults = GetResponse<List<JsonResult>>(url);
        if (jsonResults == null)
          return references;

        foreach (var jsonResult in jsonResults)
        {
          var xml = jsonResult.Xml;
          // A null Xml makes StringReader throw; the catch below then returns only the references
          // parsed before it.
          using (var reader = new StringReader(xml))
          using (var xmlReader = XmlReader.Create(reader))
          {
            var referenceData = new ReferenceData(xmlReader);
            referenceData.RawData = xml;
            references.Add(referenceData);
          }
        }
      }
      catch (Exception ex)
      {
        PickerEngine.Trace(ex, "FetchByIsbn");
      }
      return references;
    }

    internal List<ReferenceData> FetchByDoi(TransformerData transformer, string doi)
    {
      List<ReferenceData> references = new List<ReferenceData>();
      try
      {
        ServicePointManager.Expect100Continue = true;
        // UrlEncode keeps characters like '&' or '#' inside the DOI from ending the query
        // parameter.
        var url = string.Format("{0}/api/onlinesearch/FetchByDoi?doi={1}&transformerId={2}&format=Xml", BaseUrl, HttpUtility.UrlEncode(doi), transformer.Id.ToLowerInvariant());
        var jsonResults = GetResponse<List<JsonResult>>(url);
        if (jsonResults == null)
          return references;

        foreach (var jsonResult in jsonResults)
        {
          var xml = jsonResult.Xml;
          using (var reader = new StringReader(xml))
          using (var xmlReader = XmlReader.Create(reader))
          {
            var referenceData = new ReferenceData(xmlReader);
            referenceData.RawData = xml;
            references.Add(referenceData);
          }
        }
      }
      catch (Exception ex)
      {
        PickerEngine.Trace(ex, "FetchByDoi");
      }
      return references;
    }
    /// <summary>
    /// Gets the JSON response from the backoffice
    /// </summary>
    /// <param name="url"></param>
    /// <returns></returns>
    T GetResponse<T>(string url)
    {
      try
      {
        // Proxy setup happens before the HttpClient is created.
        ValidateProxy();

        using (var httpClient = new HttpClient())
        {
          // Twenty seconds; a slower answer makes the wait throw and ends in the catch below.
          httpClient.Timeout = new TimeSpan(0, 0, 20);
          var getContentTask = httpClient.GetAsync(url);
          // Blocks the calling thread; failures surface as an AggregateException that is caught
          // below.
          getContentTask.Wait();
          var httpResponse = getContentTask.Result;
          // A non-success status throws, so an error response is never deserialized.
          httpResponse.EnsureSuccessStatusCode();

          var stringContentTask = httpResponse.Content.ReadAsStringAsync();
          stringContentTask.Wait();
          var javaScriptSerializer = new JavaScriptSerializer();
          return javaScriptSerializer.Deserialize<T>(stringContentTask.Result);
        }
      }
      catch (Exception ex)
      {
        // Every failure is shown to the user in a message box before it is traced. The caller gets
        // default(T), which is null for a list.
        System.Windows.Forms.MessageBox.Show(ex.Message);
        PickerEngine.Trace(ex, "GetResponse");
      }
      return default(T);
    }

    /// <summary>
    /// Looks for a file 'ProxySettings.txt' in the common application data folder
    /// <para>If the file exists, it uses it to set the proxy settings</para>
    /// <para>Otherwise it uses the system web proxy</para>
    /// </summary>
    void ValidateProxy()
    {
      try
      {
        if (_proxyChecked)
          return;
        _proxyChecked = true;

        var specialPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
        var proxySettingsFilePath = Path.Combine(specialPath, @"ZenlaNia Software\Garvetro Picker\Internet Explorer\ProxySettings.txt");
        // Without the settings file, the system proxy is used with the current user's default
        // network credentials.
        if (!File.Exists(proxySettingsFilePath))
        {
          WebRequest.DefaultWebProxy = WebRequest.GetSystemWebProxy();
          if (WebRequest.DefaultWebProxy != null)
          {
            WebRequest.DefaultWebProxy.Credentials = CredentialCache.DefaultNetworkCredentials;
          }

          return;
        }

        var host = string.Empty;
        // Port stays 80 unless a Port line is read.
        var port = 80;
        var password = string.Empty;
        var username = string.Empty;

        var proxyLines = File.ReadAllLines(proxySettingsFilePath);
        foreach (var proxyLine in proxyLines)
        {
          // Lines without '=' are skipped. For "Port = 8080" the key is "Port" and the value is
          // "8080"; values that trim to empty are skipped too.
          if (proxyLine.IndexOf("=") == -1)
            continue;

          // Get key/value
          var key = proxyLine.Split('=')[0].Trim();
          // All the text after the first '=' is the value, so a password may hold '='.
          var value = proxyLine.Substring(proxyLine.IndexOf('=') + 1).Trim();
          // Process key/value
          if (string.IsNullOrEmpty(value))
            continue;

          // Each accepted key is traced with its value, and the password is masked as three
          // asterisks.
          PickerEngine.Trace(string.Format("{0}: {1}", key, key == "Password" ? "***" : value), "ValidateProxy");
          // Unknown keys are ignored here. A value that Convert cannot parse for Port or
          // Expect100Continue throws, and the catch then stops reading the rest of the file.
          switch (key)
          {
            case "Expect100Continue":
              ServicePointManager.Expect100Continue = Convert.ToBoolean(value);
              break;
            case "Host":
              host = value;
              break;
            case "Password":
              password = value;
              break;
            case "Port":
              port = Convert.ToInt32(value);
              break;
            case "Username":
              username = value;
              break;
          }

          // Runs after every accepted line, so the proxy reflects the keys read so far and the
          // last accepted line decides the final setting. With no Host yet, the system proxy gets
          // the username and password read so far.
          if (string.IsNullOrEmpty(host))
          {
            WebRequest.DefaultWebProxy = WebRequest.GetSystemWebProxy();
            WebRequest.DefaultWebProxy.Credentials = new NetworkCredential(username, password);
          }
          else
          {
            // A Host switches to an explicit proxy, and credentials are attached only when a
            // username was read.
            WebRequest.DefaultWebProxy = new WebProxy(host, Convert.ToInt32(port));

            if (!string.IsNullOrEmpty(username))
            {
              WebRequest.DefaultWebProxy.Credentials = new NetworkCredential(username, password);
            }
          }
        }
      }
      catch (Exception ex)
      {
        PickerEngine.Trace(ex, "ValidateProxy");
      }
    }
    #endregion

    #region Json Result=

    /// <summary>
    /// Represents a Json Message
    /// </summary>
    public class JsonResult
    {
      /// <summary>
      /// Backs Xml, the XML text of one search result, which the fetch methods parse into
      /// ReferenceData.
      /// </summary>
      private string _xml;
      /// <summary>
      /// Initializes a new instance of <see cref="JsonResult"/>
      /// </summary>
      public JsonResult()
      {
      }

      /// <summary>
      /// Gets ror sets the Content of the Message.
      /// </summary>
      public string Xml
      {
        get { return _xml; }
        set { _xml = value; }
      }
    }
    #endregion
  }
}
