using System.Text;

namespace ZenlaNia.Azure
{
    public static class UrlBuilder
    {
        /// <summary>
        /// Joins the parts with exactly one "/" between them. A part that starts with "?" is a
        /// query and is appended as it is. Empty parts are skipped.
        /// </summary>
        public static string Combine(params string[] parts)
        {
            var url = new StringBuilder();

            foreach (var part in parts)
            {
                if (string.IsNullOrEmpty(part))
                    continue;

                if (url.Length == 0 || part.StartsWith("?"))
                {
                    url.Append(url.Length == 0 ? part.TrimEnd('/') : part);
                    continue;
                }

                url.Append('/').Append(part.Trim('/'));
            }

            return url.ToString();
        }
    }
}
