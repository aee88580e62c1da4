/*
 * Keeps licenses in a ConcurrentCollection base and reports whether a valid license exists,
 * overall or of a given license type. Internal members add and remove licenses only through the
 * base's protected methods.
 */
using System.Collections.Concurrent;
using System.Linq;
using ZenlaNia.Collections;

namespace ZenlaNia.Garvetro.Licensing
{
    public class LicenseCollection : ConcurrentCollection<GarvetroLicense>
    {
        public bool AnyValidLicense => this.Any(i => i.IsValid);

        /// <summary>
        /// Yields default when no license is valid.
        /// </summary>
        internal GarvetroLicense FirstValidLicense => this.FirstOrDefault(i => i.IsValid);

        internal void AddInternal(GarvetroLicense license)
        {
            AddProtected(license);
        }

        internal void RemoveInternal(GarvetroLicense license)
        {
            RemoveProtected(license);

        }

        internal void RemoveAllLicensesOfType<T>() where T : GarvetroLicense
        {
            // Matches are copied into a list first, so removal never runs while the collection
            // itself is being enumerated.
            var licenses = this.OfType<T>()?.ToList();
            if(licenses is null)
                return;
            foreach (var license in licenses)
                RemoveProtected(license);
        }

        internal bool HasValidLicenseOfType<T>() where T : GarvetroLicense => this.OfType<T>().Any(i => i.IsValid);
    }
}
