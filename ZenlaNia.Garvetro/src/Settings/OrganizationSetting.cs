/*
 * Represents one organization settings entry whose XML content lives in an Azure blob container
 * and whose record is managed through the Garvetro web API. SaveAsync posts the XML with the
 * entry's metadata and then copies the server's returned record onto this instance, including the
 * blob location and SAS token. DownloadAsync reads those two values back to fetch and parse the
 * blob. DeleteAsync sends only the Key. A freshly created entry therefore has no blob location
 * until SaveAsync has run or the values have come from elsewhere.
 */
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Specialized;
using Newtonsoft.Json;
using ZenlaNia.ApplicationInsights;
using ZenlaNia.Azure;
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;

namespace ZenlaNia.Garvetro.Settings
{
  public class OrganizationSetting
  {
    #region*** Properties ***
    public string AccountName { get; set; }
    /// <summary>
    /// blob name.
    /// </summary>
    public string BlobName { get; set; }
    public string BlobContainerUrl { get; set; }
    public string CampusContractKey { get; set; }
    public OrganizationSettingConsent Consent { get; set; }
    public string Description { get; set; }
    public bool IsPublic { get; set; }
    public string Key { get; set; }
    public DateTime ModifiedOn { get; set; }
    public string Name { get; set; }
    public string SasToken { get; set; }
    public DateTime UpdatedOn { get; set; }
    #endregion

    #region add, update, delete org setting
    /// <summary>
    /// Deletes the organization setting with the Key Key.
    /// </summary>
    /// <param name="token"></param>
    /// <returns></returns>
    public async Task DeleteAsync(CancellationToken token)
    {
      // Deletion is requested with an HTTP GET carrying the key in the query string; the response
      // is not read here, so any error handling rests with SendToGarvetroApiAsync.
      var requestUriString = UrlBuilder.Combine(UrlConstants.Authority, "api", "DeleteOrganizationSetting", "?settingsKey=" + Key);
      var request = new HttpRequestMessage(HttpMethod.Get, new Uri(requestUriString));
      await GarvetroWebApiClient.SendToGarvetroApiAsync(Garvetro.Licensing.GarvetroAccount.WebApiClient, request, token);
    }
    #endregion

    #region DownloadAsync
    /// <returns>An XmlDocument containing Settings.</returns>
    public async Task<XmlDocument> DownloadAsync()
    {
      var doc = new XmlDocument();
      try
      {
        //Download blob
        var blobServiceClient = new BlobContainerClient(new Uri(BlobContainerUrl + SasToken));
        var blob = blobServiceClient.GetBlockBlobClient(BlobName);
        // A missing blob is turned into an exception so that it reaches the same catch block as
        // network or parse failures.
        if (await blob.ExistsAsync())
        {
          var blobProperties = await blob.GetPropertiesAsync();
          using var ms = new MemoryStream();
          await blob.DownloadToAsync(ms);
          // DownloadToAsync leaves the stream position at the end; without rewinding, Load would
          // read nothing and fail.
          ms.Seek(0, SeekOrigin.Begin);
          doc.Load(ms);
        }
        else
        {
          throw new Exception("The blob does not exist.");
        }
      }
      catch (Exception ex)
      {
        // Every failure is logged and reported as a null result, so callers must check for null
        // rather than catch exceptions.
        Telemetry.TrackException(ex);
        return null;
      }

      return doc;
    }
    #endregion

    #region SaveAsync
    /// <summary>
    /// Add or Update the organization setting of Key Key.
    /// </summary>
    /// <param name="xml"></param>
    /// <returns></returns>
    public async Task SaveAsync(string xml)
    {
      // The anonymous object is sent as the JSON body; blobType is always Manual, whatever the
      // Consent property holds.
      var parameter = new { xml = xml, blobType = OrganizationSettingConsent.Manual, CampusContractKey = CampusContractKey, Key = Key, IsPublic = IsPublic, Name = Name, Description = Description };
      var requestUriString = UrlBuilder.Combine(UrlConstants.Authority, "api", "UploadOrganizationSettingsFile");
      var request = new HttpRequestMessage(HttpMethod.Post, new Uri(requestUriString));
      request.Content = new StringContent(JsonConvert.SerializeObject(parameter), Encoding.UTF8, "application/json");
      var response = await GarvetroWebApiClient.SendToGarvetroApiAsync(Licensing.GarvetroAccount.WebApiClient, request, CancellationToken.None);
      // A non-success status throws here, before any property is changed, so the instance keeps
      // its previous values.
      response.EnsureSuccessStatusCode();

      // The server's record is copied back field by field so this instance picks up the assigned
      // Key, blob location and SAS token that DownloadAsync needs.
      var result = JsonConvert.DeserializeObject<OrganizationSetting>(await response.Content.ReadAsStringAsync());
      //Update properties from the response
      AccountName = result.AccountName;
      BlobContainerUrl = result.BlobContainerUrl;
      BlobName = result.BlobName;
      CampusContractKey = result.CampusContractKey;
      Consent = result.Consent;
      Description = result.Description;
      IsPublic = result.IsPublic;
      Key = result.Key;
      ModifiedOn = result.ModifiedOn;
      Name = result.Name;
      SasToken = result.SasToken;
      UpdatedOn = result.UpdatedOn;
    }
    #endregion

    #region override
    public override string ToString()
    {
      return $"{AccountName}: {Name}";
    }
    #endregion
  }
}
