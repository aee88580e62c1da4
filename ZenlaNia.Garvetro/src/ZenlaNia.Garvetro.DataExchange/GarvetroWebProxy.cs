using System;
using System.Net;

namespace ZenlaNia.Garvetro.DataExchange
{
	/// <summary>
	/// The proxy the user or the administrator set for web requests. The password is kept
	/// encrypted (<see cref="CryptographyHelper"/>), since the object is stored with the settings.
	/// </summary>
	public class GarvetroWebProxy
	{
		public WebProxyType ProxyType { get; set; }

		public string Host { get; set; }

		public string Port { get; set; }

		public string UserName { get; set; }

		public string EncryptedPassword { get; set; }

		/// <summary>Applied to <see cref="ServicePointManager.Expect100Continue"/> by <see cref="SetAsDefault"/>.</summary>
		public bool Expect100Continue { get; set; }

		public void SetWebProxy(WebProxyType proxyType, string host, string port, string userName, string password)
		{
			ProxyType = proxyType;
			Host = host;
			Port = port;
			UserName = userName;
			EncryptedPassword = CryptographyHelper.EncryptWithoutPadding(password);
		}

		/// <summary>
		/// The user name and password, when a user name is set. With <paramref name="encode"/> both are
		/// escaped for use in a URL.
		/// </summary>
		public bool GetAuthentication(out string username, out string password, bool encode = false)
		{
			username = UserName;
			password = CryptographyHelper.DecryptWithoutPadding(EncryptedPassword) ?? string.Empty;

			if (string.IsNullOrEmpty(username)) return false;

			if (encode)
			{
				username = Uri.EscapeDataString(username);
				password = Uri.EscapeDataString(password);
			}
			return true;
		}

		/// <summary>Makes this proxy the one of all later web requests of the process.</summary>
		public void SetAsDefault()
		{
			IWebProxy proxy;

			if (ProxyType == WebProxyType.CustomProxy && !string.IsNullOrEmpty(Host))
			{
				var address = string.IsNullOrEmpty(Port) ? Host : Host + ":" + Port;
				var webProxy = new WebProxy(address, true);
				webProxy.Credentials = GetAuthentication(out string username, out string password) ? new NetworkCredential(username, password) : CredentialCache.DefaultNetworkCredentials;
				proxy = webProxy;
			}
			else
			{
				proxy = WebRequest.GetSystemWebProxy();
				proxy.Credentials = CredentialCache.DefaultNetworkCredentials;
			}

			WebRequest.DefaultWebProxy = proxy;
			ServicePointManager.Expect100Continue = Expect100Continue;
		}
	}
}
