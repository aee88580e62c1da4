/*
 * Delegate types for connection state-change and connection-error events, each with typed
 * arguments.
 */
using Microsoft.AspNet.SignalR.Client;

namespace ZenlaNia.Garvetro
{
    public delegate void ConnectionStateChangedHandler(object sender, ConnectionStateChangedEventArgs e);
    public delegate void ConnectionErrorHandler(object sender, ConnectionErrorEventArgs e);
}
