/*
 * Fills each telemetry item's context from DesktopTelemetryClient.Instance with the component
 * version, operation id and name, session id, a "Client Version" property and the OS version
 * string. For Local scope it also sets the user id, taken from a context built once and cached.
 * Instance is dereferenced without a null check, so DesktopTelemetryClient.Initialize must have
 * run first.
 */
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;
using Microsoft.ApplicationInsights.Extensibility.Implementation;
using System;
using System.Collections.Concurrent;

namespace ZenlaNia.ApplicationInsights
{
    public class DesktopTelemetryInitializer : ITelemetryInitializer
    {
        #region Private Fields

        /// <summary>
        /// Created on the first Local-scope item and reused afterwards. It is not cleared if the
        /// scope changes.
        /// </summary>
        private TelemetryContext _traceContext;

        #endregion

        public DesktopTelemetryInitializer()
        {

        }

        #region Public Methods
        public void Initialize(ITelemetry telemetry)
        {
            // When ApplicationVersion is null, the item's existing Version is left as it was.
            if (DesktopTelemetryClient.Instance.ApplicationVersion != null)
                telemetry.Context.Component.Version = DesktopTelemetryClient.Instance.ApplicationVersion.ToString();

            telemetry.Context.Operation.Id = DesktopTelemetryClient.Instance.GetCurrentOperationId();
            telemetry.Context.Operation.Name = DesktopTelemetryClient.Instance.GetCurrentOperationName();
            telemetry.Context.Session.Id = DesktopTelemetryClient.Instance.GetCurrentSessionId();
            // Written on every call, even when the context slot is empty and the value is null.
            telemetry.Context.GlobalProperties["Client Version"] = DesktopTelemetryClient.Instance.GetCurrentClientVersion();
            telemetry.Context.Device.OperatingSystem = Environment.OSVersion.VersionString;

            if (DesktopTelemetryClient.Instance.GetCurrentScope() == TelemetryScope.Local)
            {
                if (_traceContext == null)
                    _traceContext = InitializeTraceContext(telemetry);

                telemetry.Context.User.Id = _traceContext.User.Id;
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Builds a new context whose user id is Environment.UserDomainName. Only User.Id is read
        /// from it.
        /// </summary>
        private TelemetryContext InitializeTraceContext(ITelemetry telemetry)
        {
            return new TelemetryContext()
            {
                User =
                {
                    Id = Environment.UserDomainName
                }
            };
        }

        #endregion
    }
}
