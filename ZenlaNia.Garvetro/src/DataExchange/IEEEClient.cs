/*
 * Looks up the DOI of an IEEE Xplore document by fetching its page and reading the DOI from the
 * page source.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZenlaNia.ApplicationInsights;
using ZenlaNia.Garvetro;

namespace ZenlaNia.Garvetro.DataExchange
{
    public class IEEEClient
    {
        public static async Task<string> GetDoi(string ieeeId)
        {
            try
            {
                using (var httpClient = new System.Net.Http.HttpClient())
                {
                    var response = await httpClient.GetAsync($"https://ieeexplore.ieee.org/document/{ieeeId}");
                    var source = await response.Content.ReadAsStringAsync();
                    // Captures the first quoted "doi" value that begins with 10. No match returns
                    // an empty string, while null means the request or read threw.
                    var doi = Regex.Match(source, "\"doi\":\"(10.+?)\"").Groups[1].Value;
                    return doi;
                }
            }
            catch (Exception ex)
            {
                Telemetry.TrackException(ex);
            }
            return null;
        }
    }
}
