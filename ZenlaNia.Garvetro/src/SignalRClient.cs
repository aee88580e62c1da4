/*
 * Keeps one process-wide SignalR hub connection to the cloud authority and turns hub pushes into
 * callbacks keyed by message label or job id. The connection is built on first access of
 * Connection, which also wires its lifecycle events and registers the Send handler that feeds
 * ProcessMessage. Disconnect unwires those handlers and nulls the field, so the next access builds
 * a fresh connection with the access token current at that moment. ConnectAsync resets, starts and
 * polls until connected, then joins the user group; TryReconnect retries Start with a delay,
 * guarded by _isReconnecting. Each connection event is logged to telemetry and re-raised as a
 * static event with a null sender.
 */
using Microsoft.AspNet.SignalR.Client;
using Newtonsoft.Json;
using ZenlaNia.ApplicationInsights;
using ZenlaNia.Azure;
using ZenlaNia.Garvetro.Licensing;
using ZenlaNia.Garvetro.Shared.Connect.SignalR;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;

namespace ZenlaNia.Garvetro
{
    public static class SignalRClient
    {
        #region Fields

        /// <summary>
        /// Built once, when the type is first used, from the authority constant.
        /// </summary>
        private static readonly string Url = UrlBuilder.Combine(UrlConstants.Authority);
        /// <summary>
        /// Subscription returned by the hub proxy's Send registration; disposing it in Disconnect
        /// detaches ProcessMessage from the old proxy.
        /// </summary>
        private static IDisposable _hubProxyDisposable;
        /// <summary>
        /// Set only while TryReconnect's loop runs, so a second call returns at once instead of
        /// starting a parallel loop.
        /// </summary>
        private static bool _isReconnecting = false;
        /// <summary>
        /// Backing field for Connection; Disconnect checks it directly so that checking does not
        /// create a new connection.
        /// </summary>
        private static HubConnection _connection;

        #endregion

        #region Events

        /// <summary>
        /// Static events have no instance, so every raise passes null as the sender.
        /// </summary>
        public static event EventHandler ConnectionClosed;

        private static void OnConnectionClosed() => ConnectionClosed?.Invoke(null, EventArgs.Empty);

        /// <summary>
        /// Used to cancel running connect operatins
        /// </summary>
        public static CancellationToken ConnectCancellationToken { get; private set; }

        #endregion

        public static event EventHandler ConnectionSlow;

        private static void OnConnectionSlow() => ConnectionSlow?.Invoke(null, EventArgs.Empty);



        #region Events

        /// <summary>
        /// Raised from Connection_Error after the error has been logged, with the original
        /// exception wrapped in the event args.
        /// </summary>
        public static event ConnectionErrorHandler Error;

        private static void OnError(Exception exception) => Error?.Invoke(null, new ConnectionErrorEventArgs(exception));

        #endregion

        #region Properties

        /// <summary>
        /// Reflects only this class's own TryReconnect loop, not the library's automatic reconnect,
        /// which shows up as ConnectionState.Reconnecting.
        /// </summary>
        public static bool IsReconnecting => _isReconnecting;

        #endregion

        public static event EventHandler Reconnected;

        private static void OnReconnected() => Reconnected?.Invoke(null, EventArgs.Empty);


        public static event EventHandler Reconnecting;

        private static void OnReconnecting() => Reconnecting?.Invoke(null, EventArgs.Empty);


        /// <summary>
        /// Using "StateChange" to tell consumers that the connection state has changed (Disconnected, Connected, ...).
        /// Used for CONNECTION and NOT CONNECTIVITY state tracking.
        /// </summary>
        public static event ConnectionStateChangedHandler StateChanged;

        /// <summary>
        /// The null check runs here, but the delegate handed to Environment.SendEvent reads
        /// StateChanged again when it is invoked.
        /// </summary>
        private static void OnStateChanged(StateChange stateChange)
        {
            if(StateChanged != null)
                Environment.SendEvent(d => StateChanged(null, new ConnectionStateChangedEventArgs(stateChange)));
        }

        #region Methods
        /// <summary>
        /// Ensured lazy initialisation
        /// </summary>
        private static HubConnection Connection => LazyInitializer.EnsureInitialized(ref _connection, InitHub);

        /// <summary>
        /// Initializes the hub and wires all events to its hub
        /// </summary>
        /// <returns>Connection for SignalR Client</returns>
        private static HubConnection InitHub()
        {
            // The access token goes into the query string and is read only here, so a changed
            // token takes effect only after Disconnect forces a rebuild.
            var connection = new HubConnection(Url, "access_token=" + GarvetroAccount.AccessToken)
            {
                Proxy = WebRequest.DefaultWebProxy
            };

            // These six subscriptions must match the six removals in Disconnect, or handlers from
            // a discarded connection would keep firing.
            connection.Closed += Connection_Closed;
            connection.ConnectionSlow += Connection_ConnectionSlow;
            connection.Error += Connection_Error;
            connection.Reconnected += Connection_Reconnected;
            connection.Reconnecting += Connection_Reconnecting;
            connection.StateChanged += Connection_StateChanged;

            // Assigning HubProxy here means it stays null until Connection has been read at least
            // once.
            HubProxy = connection.CreateHubProxy("GarvetroWebSignalRHub");

            // Every server call to Send, with a label and a string dictionary, is routed to
            // ProcessMessage.
            _hubProxyDisposable = HubProxy.On<string, IDictionary<string, string>>(nameof(SignalREvent.Send),
                                                                                   (label, properties) =>
                                                                                       ProcessMessage(label,
                                                                                                      properties));
            return connection;
        }

        /// <summary>
        /// Get the Id of the client
        /// </summary>
        public static string ConnectionId => Connection?.ConnectionId;

        /// <summary>
        /// Our Web API Proxy
        /// </summary>
        private static IHubProxy HubProxy { get; set; }

        /// <summary>
        /// Get the actual state of the connection (connecting, connected, ...)
        /// </summary>
        public static ConnectionState State => Connection?.State ?? ConnectionState.Disconnected;

        /// <summary>
        /// Adds a client to a group
        /// </summary>
        /// <param name="projectKey">The project key, which should be identical with the group name</param>
        public static void AddClientToProjectGroup(string projectKey)
        {
            // Guards on the cloud connectivity state rather than the hub connection state, unlike
            // AddClientToUserGroup.
            if (CloudConnectivity.CurrentConnectivityState == CloudConnectivityState.Disconnected) return;
            InvokeHub(new SignalRPayload(projectKey), "AddClientToProjectGroupDesktop");
        }

        /// <summary>
        /// The returned task is not awaited, so a failed join is not observed here.
        /// </summary>
        private static void AddClientToUserGroup()
        {
            if (Connection.State == ConnectionState.Disconnected) return;
            HubProxy.Invoke(nameof(AddClientToUserGroup));
        }
   

        /// <summary>
        /// Connects to the cloud
        /// </summary>
        public static async Task ConnectAsync(CancellationToken cancellationToken, int timeout = 10000)
        {
            //Reset connection
            if(Connection.State != ConnectionState.Disconnected)
                Disconnect(true);

            // Checked after the reset, so calling this in offline mode still tears down an
            // existing connection.
            if (GarvetroEngine.IsOfflineModeActive) return;
            if (Connection.State == ConnectionState.Connected) return;

            try
            {
                // Start's task is not awaited; completion is detected by polling State below
                // instead.
                Connection.Start();

                try
                {
                    var startTime = DateTime.Now;

                    // Polls every 100 ms; with the default timeout of 10000 ms that is at most
                    // about 100 checks before giving up.
                    while (Connection.State != ConnectionState.Connected)
                    {
                        // Cancellation throws OperationCanceledException, which the inner catch
                        // does not take, so it reaches the outer catch and is logged as a failed
                        // connection.
                        cancellationToken.ThrowIfCancellationRequested();

                        //Timeout
                        if (DateTime.Now >= startTime.AddMilliseconds(timeout))
                            throw new TaskCanceledException();

                        await Task.Delay(100);
                    }

                    // Reached only once State is Connected; on timeout the user group is not
                    // joined.
                    AddClientToUserGroup();

                    Telemetry.TrackTrace("Connected to SignalR", "ConnectionId", Connection.ConnectionId, SeverityLevel.Information);
                }
                catch (TaskCanceledException)
                {
                }
            }
            catch (Exception exception)
            {
                // Failures are logged and swallowed; callers learn the outcome only from State or
                // the StateChanged event.
                Telemetry.TrackException(exception, message: "Connection to SignalR failed.");
            }
        }

        /// <summary>
        /// Send a disconnect request to the Web API
        /// </summary>
        public static void Disconnect(bool clearCallbacks = true)
        {
            // ConnectAsync always passes true, so reconnecting through it drops every registered
            // callback.
            if (clearCallbacks) GenericSignalRCallbackFactory.ClearCallbacks();

            _hubProxyDisposable?.Dispose();

            if (_connection == null) return;

            try
            {
                Connection.Closed -= Connection_Closed;
                Connection.ConnectionSlow -= Connection_ConnectionSlow;
                Connection.Error -= Connection_Error;
                Connection.Reconnected -= Connection_Reconnected;
                Connection.Reconnecting -= Connection_Reconnecting;
                Connection.StateChanged -= Connection_StateChanged;

                // Only a connection that has received an id is stopped (with a 5 second wait) and
                // disposed; one that never got an id is just dropped.
                if (!String.IsNullOrEmpty(Connection.ConnectionId))
                {
                    Connection.Stop(TimeSpan.FromSeconds(5));
                    Connection.Dispose();
                }

                // Clearing the field makes the next read of Connection call InitHub again.
                _connection = null;
                CloudConnectivity.CurrentConnectivityState = CloudConnectivityState.Disconnected;
            }
            catch (Exception exception)
            {
                // Logged without rethrowing; if an unsubscribe, Stop or Dispose throws, the field
                // is left as it was.
                Telemetry.TrackException(exception, message: null);
            }
        }

        /// <summary>
        /// Invoke a hub method with payload
        /// </summary>
        /// <param name="payload">Data which will be passed</param>
        /// <param name="method">The method, which will be invoked. If empty, the caller method name will be used.</param>
        private static void InvokeHub(SignalRPayload payload = null, [System.Runtime.CompilerServices.CallerMemberName] string method = null)
        {
            try
            {
                // The Invoke task is not awaited, so only exceptions raised before it is returned
                // reach the catch below.
                HubProxy.Invoke(method, payload);
            }
            catch (InvalidOperationException exception)
            {
                // Turns the library's InvalidOperationException into the application's
                // not-connected exception for callers such as AddClientToProjectGroup.
                throw new NotConnectedToCloudException(exception);
            }
        }

        /// <summary>
        /// Process incoming messages
        /// </summary>
        /// <param name="label">Message identifer to sort our messages</param>
        /// <param name="properties">Parameter to pass data</param>
        private static void ProcessMessage(string label, IDictionary<string, string> properties)
        {
            switch (label)
            {
                case nameof(SignalREvent.BroadcastSettingChange):

                    // Forwards the whole property dictionary; the project key is looked up a
                    // second time and passed as null when absent.
                    GenericSignalRCallbackFactory.ExecuteCallbacks(label, properties, properties.TryGetValue(nameof(SignalRPayload.ProjectKey), out var _setttingsBroadCastChangeProjectKey) ? properties[nameof(SignalRPayload.ProjectKey)] : null);

                    break;

                case nameof(SignalREvent.UpdateLocalRepository):

                    if (properties?.TryGetValue(nameof(SignalRPayload.ProjectKey), out var _updateLRProjectKey) == true)
                    {
                        // A missing or non-numeric changeset becomes -1, e.g. "42" yields 42 while
                        // "abc" or no entry yields -1.
                        if (!properties.TryGetValue(nameof(SignalRPayload.Changeset), out var _updateLRChangeset) || !long.TryParse(_updateLRChangeset, out var _updateLRChangesetNumber))
                            _updateLRChangesetNumber = -1;

                        GenericSignalRCallbackFactory.ExecuteCallbacks(label, _updateLRChangesetNumber, _updateLRProjectKey);
                    }

                    break;

                case nameof(SignalREvent.ToggleProjectSaveEnabledDisabled):

                    // All three keys are required; bool.Parse accepts only true or false in any
                    // letter case, and any other value throws out of the handler.
                    if (properties?.TryGetValue(nameof(SignalRPayload.ProjectKey), out var _projectSaveEnableDisabledProjectKey) == true && 
                        properties.TryGetValue(nameof(SignalRPayload.ContactKey), out var _projectSaveEnableDisabledContactKey) &&
                        properties.TryGetValue(nameof(SignalRPayload.IsProjectSaveEnabled), out var _projectSaveEnableDisabledValue))
                    {
                        GenericSignalRCallbackFactory.ExecuteCallbacks(label, new KeyValuePair<string, bool>(_projectSaveEnableDisabledContactKey, bool.Parse(_projectSaveEnableDisabledValue)), _projectSaveEnableDisabledProjectKey);
                    }
                    
                    break;

                case nameof(SignalREvent.UpdateProjectUsers):

                    if (properties?.TryGetValue(nameof(SignalRPayload.ProjectKey), out var _updateProjectUsersProjectKey) == true)
                    {
                        if (properties.TryGetValue(nameof(SignalRPayload.ProjectUsers), out var _projectUsers))
                        {
                            // The ProjectUsers value is a JSON array deserialized into
                            // CloudUserInfo objects before being passed on.
                            var users = JsonConvert.DeserializeObject<IEnumerable<CloudUserInfo>>(_projectUsers);
                            GenericSignalRCallbackFactory.ExecuteCallbacks(label, users, _updateProjectUsersProjectKey);
                        }
                    }

                    break;

                case nameof(SignalREvent.ReceivedChatMessage):
                    if (properties?.TryGetValue(nameof(SignalRPayload.ProjectKey), out var _receivedChatMessagProjectKey) == true)
                    {
                        if (properties.TryGetValue(nameof(SignalRPayload.ChatMessage), out var _chatMessage))
                        {
                            // The chat message arrives as a JSON string and is deserialized into
                            // one ChatMessage.
                            var message = JsonConvert.DeserializeObject<ChatMessage>(_chatMessage);
                            GenericSignalRCallbackFactory.ExecuteCallbacks(label, message, _receivedChatMessagProjectKey);
                        }
                    }

                    break;

                case nameof(SignalREvent.ProjectDeleted):

                    // Uses the literal key name and the two-argument ExecuteCallbacks form, so the
                    // key itself is the only payload.
                    if (properties?.TryGetValue("ProjectKey", out var projectKey) == true)
                    {
                        GenericSignalRCallbackFactory.ExecuteCallbacks(label, projectKey);
                    }

                    break;

                case nameof(SignalREvent.ProjectRoleChanged):

                    if (properties?.TryGetValue(nameof(SignalRPayload.ProjectKey), out var _projectRoleChangedProjectKey) == true)
                    {
                        // Like ConvertToUtc, this passes the raw property dictionary on for the
                        // callback to read.
                        GenericSignalRCallbackFactory.ExecuteCallbacks(label, properties, _projectRoleChangedProjectKey);
                    }

                    break;

                // All three membership labels share one handler and pass the contact key as the
                // payload.
                case nameof(SignalREvent.ProjectMemberInvited):
                case nameof(SignalREvent.ProjectMemberAdded):
                case nameof(SignalREvent.ProjectMemberRemoved):
                    if (properties?.TryGetValue(nameof(SignalRPayload.ProjectKey), out var _projectMemberProjectKey) == true)
                    {
                        properties.TryGetValue(nameof(SignalRPayload.ContactKey), out var _contactKey);

                        // Returning here ends the method just as break would, since nothing
                        // follows the switch.
                        if (String.IsNullOrEmpty(_contactKey) || String.IsNullOrEmpty(_projectMemberProjectKey))
                            return;

                        GenericSignalRCallbackFactory.ExecuteCallbacks(label, _contactKey, _projectMemberProjectKey);
                    }

                    break;

                case nameof(SignalREvent.OnlineUsersChanged):
                    // Unlike the other cases, this does not test properties for null before the
                    // lookup.
                    if (!properties.TryGetValue(nameof(SignalRPayload.ProjectKey), out var changedProjectKey))
                        return;

                    // The project key serves both as the payload and as the key that selects the
                    // callbacks.
                    GenericSignalRCallbackFactory.ExecuteCallbacks(label, changedProjectKey, changedProjectKey);
                    break;

                case nameof(SignalREvent.ConvertToUtc):

                    if (properties?.TryGetValue(nameof(SignalRPayload.ProjectKey), out var _convertToUtcProjectKey) == true)
                    {
                        GenericSignalRCallbackFactory.ExecuteCallbacks(label, properties, _convertToUtcProjectKey);
                    }

                    break;

                // Any other label is matched by its JobId value, so job callbacks are registered
                // under the job id rather than a label.
                default:

                    //Check by JobId
                    if (properties?.TryGetValue("JobId", out var _jobId) == true)
                    {
                        GenericSignalRCallbackFactory.ExecuteCallbacks(_jobId, properties);
                    }

                    break;
            }
        }

        /// <summary>
        /// Same connectivity guard and payload shape as AddClientToProjectGroup, calling the
        /// matching desktop hub method.
        /// </summary>
        public static void RemoveClientFromProjectGroup(string projectKey)
        {
            if (CloudConnectivity.CurrentConnectivityState == CloudConnectivityState.Disconnected) return;
            InvokeHub(new SignalRPayload(projectKey), "RemoveClientFromProjectGroupDesktop");
        }

        /// <summary>
        /// Skipped when already connected, when the library is reconnecting, when this loop is
        /// already running, or in offline mode.
        /// </summary>
        public static async Task TryReconnect(CancellationToken cancellationToken, int reconnectDelay = 15000)
        {
            //Return if it's not necessary
            if (State == ConnectionState.Connected || State == ConnectionState.Reconnecting || IsReconnecting ||
                GarvetroEngine.IsOfflineModeActive) return;

            _isReconnecting = true;

            try
            {
                // A failed Start waits reconnectDelay (15 seconds by default) before the next try;
                // a successful Start loops straight back to check State.
                while (State != ConnectionState.Connected)
                {
                    // Cancellation escapes to the caller as OperationCanceledException; the
                    // finally block still clears the flag.
                    cancellationToken.ThrowIfCancellationRequested();

                    try
                    {
                        if (Connection == null)
                            break;

                        if (Connection.State == ConnectionState.Disconnected)
                            await Connection.Start();
                    }
                    catch
                    {
                        await Task.Delay(reconnectDelay);
                    }
                }
            }
            finally
            {
                _isReconnecting = false;
            }
        }

        #endregion

        #region Connection Events

        private static void Connection_Closed() => OnConnectionClosed();

        private static void Connection_StateChanged(StateChange stateChange)
        {
            // Logs the current State read from the connection, not the new state carried by
            // stateChange.
            Telemetry.TrackTrace("SignalRClient connection state changed.", "State", State);
            OnStateChanged(stateChange);
        }

        private static void Connection_Reconnected()
        {
            Telemetry.TrackTrace("SignalRClient has reconnected.");
            OnReconnected();
        }

        private static void Connection_Reconnecting()
        {
            Telemetry.TrackTrace("SignalRClient is reconnecting.");
            OnReconnecting();
        }

        private static void Connection_Error(Exception error)
        {
            // Timeouts are logged as warning traces, other errors as exceptions at Information
            // level.
            if (error is TimeoutException)
                Telemetry.TrackTrace(error.Message, SeverityLevel.Warning);
            else
                Telemetry.TrackException(error, SeverityLevel.Information);

            OnError(error);
        }

        private static void Connection_ConnectionSlow()
        {
            Telemetry.TrackTrace("SignalRClient connection is slow.");
            OnConnectionSlow();
        }

        #endregion
    }

    /// <summary>
    /// Carries the library's StateChange, which holds both the old and the new state.
    /// </summary>
    public class ConnectionStateChangedEventArgs : EventArgs
    {
        public ConnectionStateChangedEventArgs(StateChange stateChange)
        {
            StateChange = stateChange;
        }

        public StateChange StateChange { get; }
    }

    public class ConnectionErrorEventArgs : EventArgs
    {
        public ConnectionErrorEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; }
    }

    /// <summary>
    /// Only Write(string) is overridden, and each such call becomes one Warning trace.
    /// </summary>
    public class SignalRTraceWriter : System.IO.TextWriter
    {
        #region Properties

        /// <summary>
        /// TextWriter requires an encoding; UTF-8 is reported but no bytes are written.
        /// </summary>
        public override Encoding Encoding => System.Text.Encoding.UTF8;

        #endregion

        #region Methods

        public override void Write(string value) => Telemetry.TrackTrace(value, SeverityLevel.Warning);

        #endregion
    }
}
