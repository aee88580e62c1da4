/*
 * Holds a license key string built by TurboDBLicenseProvider and exposes named fields cut from
 * fixed character positions in it, so these offsets must match the layout the provider checks.
 */
using System.ComponentModel;

namespace FenviRia.TurboDB
{
    public class TurboDBLicense : License
    {
        private string licenseKey = null;
        private TurboDBLicenseProvider owner = null;

        public TurboDBLicense(TurboDBLicenseProvider owner, string key)
        {
            this.owner = owner;
            this.licenseKey = key;
        }

        public override string LicenseKey
        {
            get { return licenseKey; }
        }

        public string UserName
        {
            // Characters 99 to 138; Substring throws if the key is shorter than 139 characters.
            get { return licenseKey.Substring(99, 40); }
        }

        public string CompanyName
        {
            get { return licenseKey.Substring(150, 40); }
        }

        public string SerialNumber
        {
            get { return licenseKey.Substring(87, 12); }
        }

        public override void Dispose()
        {
        }
    }
}
