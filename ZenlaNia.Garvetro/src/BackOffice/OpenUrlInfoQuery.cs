/*
 * Builds the query string from the optional name and culture filters, percent-escaping each value
 * and omitting blank ones.
 */
using System.Text;

namespace ZenlaNia.Garvetro.BackOffice
{
    /// <summary>
    ///     Represents information about an open URL.
    /// </summary>
    public class OpenUrlInfoQuery : GarvetroResourceInfoQuery
    {
        #region Methods

        internal override string BuildQueryString()
        {
            StringBuilder sb = new StringBuilder();
            if (!string.IsNullOrWhiteSpace(Name))
            {
                sb.AppendFormat("name={0}&", System.Uri.EscapeDataString(Name));
            }

            if (!string.IsNullOrWhiteSpace(Culture))
            {
                sb.AppendFormat("culture={0}&", System.Uri.EscapeDataString(Culture));
            }

            // Each pair ends with '&', so trimming drops the last one; with neither filter set,
            // the result is empty.
            return sb.ToString().TrimEnd('&');
        }
        #endregion
    }
}
