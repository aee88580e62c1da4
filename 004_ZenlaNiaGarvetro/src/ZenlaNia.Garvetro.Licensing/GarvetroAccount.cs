using System.Net.Http;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using ZenlaNia.Azure;
using ZenlaNia.Azure.Storage;

namespace ZenlaNia.Garvetro.Licensing
{
	/// <summary>
	/// The user's Garvetro account: who is signed in and the client for the Garvetro web API.
	/// Signing in is the web service's part, which is not rebuilt here (a sign-in service): the
	/// first commit holds no sign-in, so the account is signed out and the cloud paths report that.
	/// </summary>
	public static class GarvetroAccount
	{
		static HttpClient _webApiClient;

		/// <summary>The signed-in user; null while signed out.</summary>
		public static GarvetroUserInfo UserInfo { get; private set; }

		/// <summary>The bearer token of the signed-in user; null while signed out.</summary>
		public static string AccessToken { get; private set; }

		public static bool IsLoggedIn => UserInfo != null && !string.IsNullOrEmpty(AccessToken);

		public static bool IsLoggedInAndConnected => IsLoggedIn && NetworkInterface.GetIsNetworkAvailable();

		/// <summary>True while the desktop's first sign-in of this user runs (its settings are not in the cloud yet).</summary>
		public static bool IsFirstDesktopLogin { get; private set; }

		/// <summary>The contact key of the signed-in user.</summary>
		public static string ContactKey => UserInfo?.ContactKey;

		/// <summary>The data center of the signed-in user's projects.</summary>
		public static string DataCenterShortName => UserInfo?.DataCenterShortName;

		/// <summary>The client for the Garvetro web API, with the user's token.</summary>
		public static HttpClient WebApiClient => LazyInitializer.EnsureInitialized(ref _webApiClient, () => GarvetroWebApiClient.Create(accessToken: AccessToken));

		/// <summary>A token of an earlier sign-in is kept for the next start.</summary>
		public static bool HasCachedToken() => !string.IsNullOrEmpty(AccessToken);

		/// <summary>Signs out: the token, the user and the web API client are dropped.</summary>
		public static Task LogoutAsync()
		{
			AccessToken = null;
			UserInfo = null;
			IsFirstDesktopLogin = false;
			Interlocked.Exchange(ref _webApiClient, null)?.Dispose();
			return Task.CompletedTask;
		}
	}

	/// <summary>The signed-in user as the web API describes it.</summary>
	public class GarvetroUserInfo
	{
		public string ContactKey { get; set; }

		public string DataCenterShortName { get; set; }

		/// <summary>Where the user's engine and UI settings are kept in the cloud.</summary>
		public AzureBlobAccess UserSettingsAccess { get; set; }
	}
}
