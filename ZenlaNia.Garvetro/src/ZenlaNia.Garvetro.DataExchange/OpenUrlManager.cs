using System.Collections.Generic;
using System.Net;
using ZenlaNia.Garvetro.BackOffice;

namespace ZenlaNia.Garvetro.DataExchange
{
	/// <summary>
	/// What the full-text lookup shares across its requests: the library's EZproxy address, the
	/// cookies of the sign-in at that proxy (null until the user has signed in), and the provider
	/// rules of the lookup.
	/// </summary>
	public static class OpenUrlManager
	{
		public static string EZProxyUrl { get; set; }

		public static List<Cookie> AuthenticationCookies { get; set; }

		public static LookupFullTextInfo LookupFullTextInfo { get; set; } = new LookupFullTextInfo();
	}
}
