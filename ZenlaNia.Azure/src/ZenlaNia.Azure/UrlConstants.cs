using System.Configuration;

namespace ZenlaNia.Azure
{
    public static class UrlConstants
    {
        /// <summary>
        /// Scheme and host of the Garvetro web API (its routes lie under "api"), from the
        /// appSetting GarvetroWebApiAuthority; without it, a server on this machine.
        /// </summary>
        public static string Authority => ConfigurationManager.AppSettings["GarvetroWebApiAuthority"] ?? "http://localhost:5080";
    }
}
