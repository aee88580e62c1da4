using System;

namespace ZenlaNia.ApplicationInsights
{
    /// <summary>
    /// The static entry point to telemetry that all of the program calls. It hands every item to
    /// Client, which DesktopTelemetryClient.Initialize sets; before that, items are dropped.
    /// Traces without a severity are Information, exceptions without one are Error.
    /// </summary>
    public static class Telemetry
    {
        public static TelemetryClientBase Client { get; set; }

        #region Context

        public static TelemetryScope GetCurrentScope()
        {
            return Client?.GetCurrentScope() ?? TelemetryScope.None;
        }

        public static string GetCurrentSessionId()
        {
            return Client?.GetCurrentSessionId();
        }

        public static string GetCurrentOperationId()
        {
            return Client != null ? Client.GetCurrentOperationId() : CallContext2.GetData("OperationId") as string;
        }

        public static string GetCurrentOperationName()
        {
            return Client != null ? Client.GetCurrentOperationName() : CallContext2.GetData("OperationName") as string;
        }

        /// <summary>
        /// The operation id and name flow with the current logical call (see CallContext2); without
        /// a client they are read from there directly.
        /// </summary>
        public static void SetCurrentOperationId(string operationId)
        {
            CallContext2.SetData("OperationId", operationId);
        }

        public static void SetCurrentOperationName(string operationName)
        {
            CallContext2.SetData("OperationName", operationName);
        }

        #endregion

        #region Exceptions

        public static void TrackException(Exception exception, params (string Name, object Value)[] properties)
        {
            Client?.TrackException(exception, SeverityLevel.Error, ExceptionFlow.None, null, properties);
        }

        public static void TrackException(Exception exception, SeverityLevel severityLevel, params (string Name, object Value)[] properties)
        {
            Client?.TrackException(exception, severityLevel, ExceptionFlow.None, null, properties);
        }

        public static void TrackException(Exception exception, SeverityLevel severityLevel, ExceptionFlow flow, params (string Name, object Value)[] properties)
        {
            Client?.TrackException(exception, severityLevel, flow, null, properties);
        }

        /// <summary>
        /// A message given here replaces the exception's own message in the telemetry.
        /// </summary>
        public static void TrackException(Exception exception, SeverityLevel severityLevel = SeverityLevel.Error, ExceptionFlow flow = ExceptionFlow.None, string message = null)
        {
            Client?.TrackException(exception, severityLevel, flow, message, null);
        }

        /// <summary>The properties are those of an anonymous object: new { Name = value, ... }.</summary>
        public static void TrackException(Exception exception, object properties)
        {
            Client?.TrackException(exception, SeverityLevel.Error, ExceptionFlow.None, null, ToProperties(properties));
        }

        public static void Warning(Exception exception)
        {
            Client?.TrackException(exception, SeverityLevel.Warning, ExceptionFlow.None, null, null);
        }

        public static void Error(Exception exception, (string Name, object Value)[] properties, string message)
        {
            Client?.TrackException(exception, SeverityLevel.Error, ExceptionFlow.None, message, properties);
        }

        #endregion

        #region Traces

        public static void TrackTrace(string message, params (string Name, object Value)[] details)
        {
            Client?.TrackTrace(message, SeverityLevel.Information, details);
        }

        public static void TrackTrace(string message, SeverityLevel severityLevel, params (string Name, object Value)[] details)
        {
            Client?.TrackTrace(message, severityLevel, details);
        }

        public static void TrackTrace(string message, string propertyName, object propertyValue, SeverityLevel severityLevel = SeverityLevel.Information)
        {
            Client?.TrackTrace(message, severityLevel, new[] { (propertyName, propertyValue) });
        }

        /// <summary>The properties are those of an anonymous object: new { Name = value, ... }.</summary>
        public static void TrackTrace(string message, object properties)
        {
            Client?.TrackTrace(message, SeverityLevel.Information, ToProperties(properties));
        }

        static (string Name, object Value)[] ToProperties(object properties)
        {
            if (properties == null) return null;
            var infos = properties.GetType().GetProperties();
            var result = new (string Name, object Value)[infos.Length];
            for (var i = 0; i < infos.Length; i++) result[i] = (infos[i].Name, infos[i].GetValue(properties));
            return result;
        }

        public static void TrackTrace(SasTraceTelemetry telemetry)
        {
            Client?.TrackTrace(telemetry);
        }

        /// <summary>
        /// Diagnostic details about an inconsistency found at run time, named after where it was
        /// found.
        /// </summary>
        public static void TrackDiagnostics(string name, params (string Name, object Value)[] details)
        {
            Client?.TrackTrace("Diagnostics: " + name, SeverityLevel.Warning, details);
        }

        #endregion

        public static void TrackRequest(SasRequestTelemetry request)
        {
            Client?.TrackRequest(request);
        }
    }
}
