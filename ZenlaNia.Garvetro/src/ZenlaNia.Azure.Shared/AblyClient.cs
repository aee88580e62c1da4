// Plain stand-in for the client of the maker's real-time cloud channel service (Ably), which is
// not rebuilt: sign-in and cloud services are out of reach here. It never connects, so it has no
// connection id, and entering a project channel reports that the cloud is not connected.
using System.Threading.Tasks;
using ZenlaNia.Garvetro;

namespace ZenlaNia.Azure.Shared
{
	public class AblyClient
	{
		/// <summary>Whether the client is meant to be connected (it is closed in offline mode).</summary>
		public bool IsOpen { get; private set; } = true;

		/// <summary>The id of the live connection; there is none.</summary>
		public string ConnectionId => null;

		public void Close() => IsOpen = false;

		public void Connect() => IsOpen = true;

		public Task EnterProjectChannelAsync(Project project) => throw new NotConnectedToCloudException();

		/// <summary>There is no cloud token to refresh.</summary>
		public Task RefreshAccessTokenAsync() => Task.CompletedTask;
	}
}
