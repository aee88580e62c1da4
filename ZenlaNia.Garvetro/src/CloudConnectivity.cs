/*
 * Tracks whether the app is connected to the cloud by mirroring the SignalR client's connection
 * state into one static value. EnsureObserving sets the first value and subscribes to the client's
 * state changes. After that, every change to the value goes through the CurrentConnectivityState
 * setter, which raises ConnectivityChanged through Environment.SendEvent. TryConnectAsync,
 * ValidateConnection and the reconnect task helpers also update the value from login and
 * connection checks, and can start or stop a CloudReconnectTask that runs in the engine's
 * background tasks.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ZenlaNia.Garvetro.Licensing;

namespace ZenlaNia.Garvetro
{
	public static class CloudConnectivity
	{
		private static CloudConnectivityState _currentConnectivityState;

		public static event EventHandler<CloudConnectivityChangedEventArgs> ConnectivityChanged;

		public static CloudConnectivityState CurrentConnectivityState
		{
			get => _currentConnectivityState;
			internal set
			{
				// Assigning the same state again is ignored, so subscribers only hear about real
				// transitions.
				if (_currentConnectivityState == value) return;
				var oldState = _currentConnectivityState;
				_currentConnectivityState = value;
				OnConnectivityChanged(oldState);
			}
		}

		public static bool                IsObserving    { get; private set; }
		public static bool                IsReconnecting => CloudReconnectTask.IsReconnectionRunning;
		public static CloudReconnectTask  ReconnectionTask => GarvetroEngine.BackgroundTasks.OfType<CloudReconnectTask>().FirstOrDefault();

		public static void EnsureObserving()
		{
			if (IsObserving) return;

			if (GarvetroAccount.IsLoggedIn)
			{
				// The field is written directly here, so this initial value raises no
				// ConnectivityChanged event.
				_currentConnectivityState = SignalRClient.State.ToCloudConnectivityState();
			}
			else
			{
				_currentConnectivityState = CloudConnectivityState.Disconnected;
			}

			SignalRClient.StateChanged += SignalRClient_StateChanged;
			IsObserving = true;
		}

		public static void StopObserving()
		{
			if (!IsObserving) return;
			SignalRClient.StateChanged -= SignalRClient_StateChanged;
			IsObserving = false;
		}

		public static async Task StopReconnectionTaskAsync()
		{
			if (!IsReconnecting) return;

			GarvetroEngine.BackgroundTasks.OfType<CloudReconnectTask>().FirstOrDefault()?.Cancel();
			// Cancel only signals the task, so this polls every 200 ms until the running flag
			// clears.
			while (IsReconnecting)
			{
				await Task.Delay(200);
			}
		}

		public static async Task<bool> TryConnectAsync(CancellationToken cancellationToken, int timeout = 10000, bool throwExceptions = false)
		{
			try
			{
                await SignalRClient.ConnectAsync(cancellationToken, timeout);
				CurrentConnectivityState = SignalRClient.State.ToCloudConnectivityState();
				// Success means the client's state maps to Connected after ConnectAsync returns,
				// not just that no exception was thrown.
				return (_currentConnectivityState == CloudConnectivityState.Connected);
			}
			catch
			{
				// Any failure, including a timeout or cancellation, first disconnects the client.
				// A bare throw then rethrows the original exception.
				SignalRClient.Disconnect(false);
				if (throwExceptions) throw;
				return false;
			}
		}

		public static void StartReconnectionTask()
		{
			if (CloudReconnectTask.IsReconnectionRunning) return;
			new CloudReconnectTask().Start();
		}

		private static void OnConnectivityChanged(CloudConnectivityState oldState)
		{
			// Only oldState is captured. The new state is read from the field when the callback
			// runs, so it shows the value at dispatch time.
			if (ConnectivityChanged != null) Environment.SendEvent(new SendOrPostCallback(i => ConnectivityChanged.Invoke(null, new CloudConnectivityChangedEventArgs(oldState, _currentConnectivityState))));
		}

		private static void SignalRClient_StateChanged(object sender, ConnectionStateChangedEventArgs e)
		{
			// While a reconnect task runs and the state is already Disconnected, non-Connected
			// transitions are dropped, so the state stays Disconnected until the client reports
			// Connected.
			if (CloudReconnectTask.IsReconnectionRunning && CurrentConnectivityState == CloudConnectivityState.Disconnected && e.StateChange.NewState != Microsoft.AspNet.SignalR.Client.ConnectionState.Connected) return;
			CurrentConnectivityState = e.StateChange.NewState.ToCloudConnectivityState();
		}

		public static void ValidateConnection(bool startReconnectionTask = false)
		{
			if (GarvetroAccount.IsLoggedInAndConnected)
			{
				CurrentConnectivityState = CloudConnectivityState.Connected;
			}
			else
			{
				CurrentConnectivityState = CloudConnectivityState.Disconnected;
				if (startReconnectionTask) StartReconnectionTask();
			}
		}
	}

	public static class Extensions
	{
		public static CloudConnectivityState ToCloudConnectivityState(this Microsoft.AspNet.SignalR.Client.ConnectionState state)
		{
			// Converts by numeric value, so each CloudConnectivityState member must share its
			// number with the matching SignalR ConnectionState member.
			return (CloudConnectivityState)(int)state;
		}
	}
}
