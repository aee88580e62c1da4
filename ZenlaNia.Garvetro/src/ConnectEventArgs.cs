/*
 * Event arguments that carry a single ConnectStatusInfo, set once in the constructor and exposed
 * read-only through StatusInfo.
 */
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Shared.Connect.SignalR;
using ZenlaNia.Garvetro.Shared.ProjectSettings;
using System;

namespace ZenlaNia.Garvetro
{
    public class ConnectEventArgs : EventArgs
    {
        ConnectStatusInfo _statusInfo;

        public ConnectEventArgs(ConnectStatusInfo statusInfo)
        {
            _statusInfo = statusInfo;
        }

        public ConnectStatusInfo StatusInfo { get { return _statusInfo; } }
    }
}
