namespace System
{
	internal static class UriExtensions
	{
		/// <summary>The uri with its escaped characters (%20 and the like) written out, as a uri of the given kind.</summary>
		public static Uri Unescape(this Uri uri, UriKind uriKind)
		{
			return new Uri(Uri.UnescapeDataString(uri.OriginalString), uriKind);
		}
	}
}
