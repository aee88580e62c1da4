// Plain stand-in for the connectivity watch over the maker's real-time cloud channel (Ably). The
// cloud and its sign-in are not rebuilt, so no connection is ever made: once checked, the state is
// Disconnected, and whatever needs the connection is told so.
using System.Threading.Tasks;
using ZenlaNia.Azure;

namespace ZenlaNia.Garvetro
{
	/// <summary>
	/// The state of the connection to the cloud. The first four share their values with the SignalR
	/// client's ConnectionState (see Extensions.ToCloudConnectivityState).
	/// </summary>
	public enum CloudConnectivityState
	{
		/// <summary>Not settled yet (the client is connecting).</summary>
		Pending = 0,
		Connected = 1,
		Reconnecting = 2,
		Disconnected = 3,
		/// <summary>The user works offline on purpose.</summary>
		Offline = 4,
		/// <summary>The Shell's name for <see cref="Connected"/>.</summary>
		Online = Connected
	}

	/// <summary>Raised by <see cref="CloudConnectivity.ConnectivityChanged"/>.</summary>
	public class CloudConnectivityChangedEventArgs : System.EventArgs
	{
		public CloudConnectivityChangedEventArgs(CloudConnectivityState oldState, CloudConnectivityState newState)
		{
			OldState = oldState;
			NewState = newState;
		}

		public CloudConnectivityState NewState { get; }

		public CloudConnectivityState OldState { get; }
	}

	public static class AblyConnectivity
	{
		public static CloudConnectivityState CurrentConnectivityState { get; private set; } = CloudConnectivityState.Pending;

		/// <summary>Settles a pending state. Without a signed-in account there is nothing to connect to.</summary>
		public static Task CheckAblyConnectionAsync()
		{
			CurrentConnectivityState = CloudConnectivityState.Disconnected;
			return Task.CompletedTask;
		}

		/// <exception cref="NotConnectedToCloudException">The cloud is not connected.</exception>
		public static void EnsureIsConnected()
		{
			if (CurrentConnectivityState != CloudConnectivityState.Connected)
				throw new NotConnectedToCloudException();
		}
	}
}
