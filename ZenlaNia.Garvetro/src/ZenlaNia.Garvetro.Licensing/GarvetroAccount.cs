// Plain stand-in for the user's account with the maker's cloud (sign-in, access token, cloud
// projects). Sign-in is not rebuilt: nobody is ever signed in, and a call that needs the cloud's
// web API is refused with GarvetroAccountMissingException.
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using ZenlaNia.Azure.Storage;

namespace ZenlaNia.Garvetro.Licensing
{
	/// <summary>What the cloud tells about the signed-in user.</summary>
	public class GarvetroUserInfo
	{
		/// <summary>Where the user's settings are kept in the cloud.</summary>
		public AzureBlobAccess UserSettingsAccess { get; set; }

		/// <summary>The data center where the user's new cloud projects are kept.</summary>
		public DataCenter DataCenter { get; set; }
	}

	public static class GarvetroAccount
	{
		public static string AccessToken => null;

		public static string ContactKey => null;

		public static string DataCenterShortName => null;

		public static bool IsFirstDesktopLogin => false;

		public static bool IsLoggedIn => false;

		public static bool IsLoggedInAndConnected => IsLoggedIn && AblyConnectivity.CurrentConnectivityState == CloudConnectivityState.Connected;

		public static GarvetroUserInfo UserInfo => null;

		/// <summary>The signed-in user's cloud projects: none, as nobody is signed in.</summary>
		public static List<CloudProjectEntry> Projects { get; } = new List<CloudProjectEntry>();

		/// <exception cref="GarvetroAccountMissingException">Always: nobody is signed in.</exception>
		public static HttpClient WebApiClient => throw new GarvetroAccountMissingException();

		/// <exception cref="GarvetroAccountMissingException">Always: cloud projects need an account.</exception>
		public static Task<string> GetUniqueCloudProjectName(string projectName) => throw new GarvetroAccountMissingException();

		public static bool HasCachedToken() => false;

		/// <summary>Nobody is signed in, so there is nothing to sign out of.</summary>
		public static Task LogoutAsync() => Task.CompletedTask;
	}
}
