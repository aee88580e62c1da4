/*
 * Asks the Garvetro web API whether an imported organization setting has a version newer than the
 * UpdatedOn timestamp held here. A null result means one of three things: the user is not logged
 * in, the API returned no newer record, or the request failed. Callers cannot tell these cases
 * apart from the result alone.
 */
using ZenlaNia.ApplicationInsights;
using ZenlaNia.Azure;
using System;
using System.Threading.Tasks;

namespace ZenlaNia.Garvetro.Settings
{
  public class OrganizationSettingImportInfo
  {
    #region *** Properties ***
    public string AccountName { get; set; }
    public bool AutoUpdate { get; set; }
    public string Key { get; set; }
    public SettingsImportExportOptions ImportOptions { get; set; }
    public string Name { get; set; }
    public DateTime UpdatedOn { get; set; }
    #endregion

    #region Update
    /// <summary>
    /// Returns an updated OrganizationSetting or 
    /// null, if no update is needed or any exception occurs.
    /// </summary>
    /// <returns></returns>
    public async Task<OrganizationSetting> GetOrganizationSettingUpdateAsync()
    {
      // Without a login, no request is made.
      if (Licensing.GarvetroAccount.IsLoggedIn == false) return null;
      Telemetry.TrackTrace("OrganizationSetting GetUpdateAsync: " + AccountName + ":" + Name);
      OrganizationSetting t;
      // The timestamp is formatted with the invariant culture and a 24-hour pattern, so the query
      // text does not change with the machine's locale.
      string requestUriString = UrlBuilder.Combine(UrlConstants.Authority, "api", "GetOrganizationSetting", "?settingsKey=" + Key + "&updatedOn=" + UpdatedOn.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
      try
      {
        var response = await GarvetroWebApiClient.GetFromGarvetroApiAsync(Licensing.GarvetroAccount.WebApiClient, requestUriString);
        var obj = Newtonsoft.Json.JsonConvert.DeserializeObject<OrganizationSetting>(await response.Content.ReadAsStringAsync());
        // A body of "null" deserializes to null, which is treated as "no newer version".
        if (obj == null)
        {
          Telemetry.TrackTrace("No update found");
          return null;
        }
        Telemetry.TrackTrace($"Update found: {obj.UpdatedOn}");
        t = obj;
      }
      catch (Exception ex)
      {
        // Failures are logged only as warnings and are returned as null, just like the no-update
        // case.
        Telemetry.TrackException(ex, SeverityLevel.Warning);
        return null;
      }

      return t;
    }
    #endregion
  }
}
