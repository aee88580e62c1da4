/*
 * Serializes transformer search filters into a URL query string of '&'-joined pairs. Text filters
 * are percent-escaped, enums are sent as integers, and unset filters are omitted. The transformer
 * type is always written, as one repeated pair per contained flag, or as 0 when unset.
 */
using System;
using System.Linq;
using System.Text;

namespace ZenlaNia.Garvetro.BackOffice
{
    /// <summary>
    ///     Represents information about transformers to request from the BackOffice Service.
    /// </summary>
    public class TransformerInfoQuery : GarvetroResourceInfoQuery
    {
        #region Properties

        public TransformerAccess? Access { get; set; }
        public string DatabaseName { get; set; }
        public InformationProviderType InformationProvider { get; set; }
        public bool? SupportIsbnRequest { get; set; }
        public bool? SupportLocationRequest { get; set; }
        public BackOfficeEntityStatus? Status { get; set; }
        public TransformerType TransformerType { get; set; }
        #endregion

        #region Methods

        internal override string BuildQueryString()
        {
            var sb = new StringBuilder();
            if (ConcentrationArea != default)
            {
                sb.AppendFormat("concentrationArea={0}&", ((int)ConcentrationArea).ToString());
            }

            if (!string.IsNullOrWhiteSpace(Name))
            {
                sb.AppendFormat("name={0}&", Uri.EscapeDataString(Name));
            }

            if (!string.IsNullOrWhiteSpace(Culture))
            {
                sb.AppendFormat("culture={0}&", Uri.EscapeDataString(Culture));
            }

            if (InformationProvider != default)
            {
                sb.AppendFormat("provider={0}&", ((int)InformationProvider).ToString());
            }

            // Only an explicit true is sent, formatted as "True"; false and null both leave the
            // parameter out.
            if (SupportIsbnRequest == true)
            {
                sb.AppendFormat("supportIsbnRequest={0}&", SupportIsbnRequest);
            }

            if (SupportLocationRequest == true)
            {
                sb.AppendFormat("supportLocationRequest={0}&", SupportLocationRequest);
            }

            // Nullable enums mark unset with null rather than the default, so a value of 0 is
            // still sent once it has been set.
            if (Access.HasValue)
            {
                sb.AppendFormat("Access={0}&", ((int)Access.Value).ToString());
            }

            if (Status.HasValue)
            {
                sb.AppendFormat("Status={0}&", ((int)Status.Value).ToString());
            }

            if (!string.IsNullOrWhiteSpace(DatabaseName))
            {
                sb.AppendFormat("databaseName={0}&", Uri.EscapeDataString(DatabaseName));
            }

            if (TransformerType != default)
            {
                var types = Enum.GetValues(typeof(TransformerType));
                // Each nonzero member whose bits are all present becomes its own pair; for
                // example, a value combining members 1 and 4 yields
                // transformerType=1&transformerType=4.
                foreach (TransformerType item in types)
                {
                    if (item != default && TransformerType.HasFlag(item))
                    {
                        sb.AppendFormat("transformerType={0}&", ((int)item).ToString());
                    }
                }

                return sb.ToString().TrimEnd('&');
            }

            // With no type set, 0 is written explicitly and without a trailing '&', so this string
            // needs no trimming.
            sb.AppendFormat("transformerType={0}", ((int)TransformerType).ToString());

            return sb.ToString();
        }
        #endregion
    }
}
