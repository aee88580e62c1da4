using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;

namespace ZenlaNia.ApplicationInsights
{
    /// <summary>
    /// The one telemetry client of a process (Instance). Every item is stamped by the
    /// configuration's telemetry initializers, handed to PostProcess (the local log), and passed on
    /// to the configured channel only if IsCEIPRelevant accepts it and an instrumentation key is
    /// configured. No key is shipped, so nothing leaves the machine.
    /// </summary>
    public abstract class TelemetryClientBase
    {
        private readonly TelemetryConfiguration _configuration;
        private readonly TelemetryClient _telemetryClient;

        /// <summary>
        /// With no configuration, the one read from ApplicationInsights.config beside the program
        /// is used (initializers and channel named there).
        /// </summary>
        protected TelemetryClientBase(TelemetryConfiguration configuration)
        {
#pragma warning disable CS0618
            _configuration = configuration ?? TelemetryConfiguration.Active;
#pragma warning restore CS0618
            _telemetryClient = new TelemetryClient(_configuration);
            ApplicationVersion = Assembly.GetEntryAssembly()?.GetName().Version;
        }

        public static TelemetryClientBase Instance { get; set; }

        /// <summary>
        /// The version of the running program; null when there is no entry assembly.
        /// </summary>
        public Version ApplicationVersion { get; set; }

        public abstract TelemetryScope GlobalScope { get; }

        public abstract TelemetryScope GetCurrentScope();
        public abstract string GetCurrentSessionId();
        public abstract string GetCurrentOperationId();
        public abstract string GetCurrentOperationName();
        public abstract string GetCurrentClientVersion();

        protected abstract T GetValueFromContextOrDefault<T>(string name);

        public virtual bool IsCEIPRelevant(ITelemetry value)
        {
            return true;
        }

        protected virtual void PostProcess(ITelemetry telemetry)
        {
        }

        public void Track(ITelemetry telemetry)
        {
            _telemetryClient.Initialize(telemetry);
            PostProcess(telemetry);

            if (!string.IsNullOrEmpty(_configuration.InstrumentationKey) && IsCEIPRelevant(telemetry))
                _telemetryClient.Track(telemetry);
        }

        public void TrackException(Exception exception, SeverityLevel severityLevel, ExceptionFlow flow, string message, (string Name, object Value)[] properties)
        {
            var telemetry = new ExceptionTelemetry(exception)
            {
                SeverityLevel = (Microsoft.ApplicationInsights.DataContracts.SeverityLevel)severityLevel,
            };

            if (message != null)
                telemetry.Message = message;

            telemetry.Properties["ExceptionFlow"] = flow.ToString();
            AddProperties(telemetry.Properties, properties);
            Track(telemetry);
        }

        public void TrackTrace(string message, SeverityLevel severityLevel, (string Name, object Value)[] properties)
        {
            var telemetry = new TraceTelemetry(message, (Microsoft.ApplicationInsights.DataContracts.SeverityLevel)severityLevel);
            AddProperties(telemetry.Properties, properties);
            Track(telemetry);
        }

        public void TrackTrace(SasTraceTelemetry trace)
        {
            var telemetry = new TraceTelemetry(trace.Message, (Microsoft.ApplicationInsights.DataContracts.SeverityLevel)trace.SeverityLevel);

            if (trace.TimeStamp != default)
                telemetry.Timestamp = trace.TimeStamp;

            foreach (var property in trace.Properties)
                telemetry.Properties[property.Key] = property.Value;

            Track(telemetry);
        }

        /// <summary>
        /// Recorded as a dependency call, the kind of item the local log writes for outgoing calls.
        /// </summary>
        public void TrackRequest(SasRequestTelemetry request)
        {
            var telemetry = new DependencyTelemetry
            {
                Type = "Http",
                Name = request.Url?.AbsolutePath,
                Target = request.Url?.Host,
                Data = request.Url?.ToString(),
                Timestamp = request.TimeStamp,
                Duration = request.Duration,
                Success = request.Success,
            };

            Track(telemetry);
        }

        private static void AddProperties(IDictionary<string, string> target, (string Name, object Value)[] properties)
        {
            if (properties == null)
                return;

            foreach (var property in properties)
                target[property.Name] = property.Value?.ToString();
        }
    }
}
