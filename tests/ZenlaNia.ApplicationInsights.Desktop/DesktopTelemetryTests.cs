using System;
using System.IO;
using Microsoft.ApplicationInsights.DataContracts;
using Xunit;
using ZenlaNia.ApplicationInsights;
using SeverityLevel = ZenlaNia.ApplicationInsights.SeverityLevel;

namespace Garvetro.Tests.Part003
{
    public class DesktopTelemetryTests
    {
        // Initialize from the program's appSetting, stamp items through ApplicationInsights.config's
        // initializer, and write to the local log only while the scope is Local. Runs in its own
        // application domain, which reads the appSetting from its own configuration file.
        [Fact]
        public void Initialize_StampsItems_AndWritesLocalLogOnlyInLocalScope()
        {
            var folder = Path.Combine(Path.GetTempPath(), "telemetry-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var logFile = Path.Combine(folder, "telemetry.log");
            var log4NetConfig = Path.Combine(folder, "log4net.config");
            // The pattern puts the level and the SessionId property on each line, so the asserts
            // can tell which session logged what.
            File.WriteAllText(log4NetConfig,
                "<log4net><appender name='f' type='log4net.Appender.FileAppender'><file value='" + logFile + "'/>" +
                "<layout type='log4net.Layout.PatternLayout'><conversionPattern value='%level [%property{SessionId}] %message%newline'/></layout></appender>" +
                "<root><level value='ALL'/><appender-ref ref='f'/></root></log4net>");
            var appConfig = Path.Combine(folder, "app.config");
            // The new domain's configuration does nothing but name the log4net file.
            File.WriteAllText(appConfig, "<configuration><appSettings><add key='Log4NetConfigFileName' value='" + log4NetConfig + "'/></appSettings></configuration>");

            var domain = AppDomain.CreateDomain("Telemetry", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = appConfig });
            try
            {
                // DoCallBack takes a static method with no state. The result comes back as a
                // string through SetData and GetData.
                domain.DoCallBack(RunInDomain);
                Assert.Equal("op-1|session-1|" + Environment.UserDomainName, domain.GetData("stamp"));
            }
            finally
            {
                AppDomain.Unload(domain);
            }

            // The log is read after the repository was shut down inside the domain and the domain
            // was unloaded, so the appender has closed the file.
            var log = File.ReadAllText(logFile);
            Assert.DoesNotContain("not logged", log);
            Assert.Contains("WARN [session-1] Logging Exception Telemetry", log);
            Assert.Contains("[ExceptionFlow]: Eat", log);
            Assert.Contains("[Url]: http://host/x", log);
            Assert.Contains("INFO [session-1] Logging Track Telemetry", log);
        }

        private static void RunInDomain()
        {
            DesktopTelemetryClient.Initialize();
            var client = DesktopTelemetryClient.Instance;

            client.SetGlobalScope(TelemetryScope.None);
            // With scope None this warning must not reach the log.
            Telemetry.TrackTrace("not logged", SeverityLevel.Warning);

            client.SetGlobalScope(TelemetryScope.Local);
            client.SetCurrentSessionId("session-1");
            Telemetry.SetCurrentOperationId("op-1");
            // The tuple is logged as a "[Url]:" line, and the flow is logged as "[ExceptionFlow]:
            // Eat".
            Telemetry.TrackException(new InvalidOperationException("boom"), SeverityLevel.Warning, ExceptionFlow.Eat, ("Url", "http://host/x"));

            var trace = new TraceTelemetry("stamped");
            // Tracked directly, the trace is stamped by the configured initializer: operation
            // "op-1", session "session-1", and the user's domain name as the user id.
            Telemetry.Client.Track(trace);
            AppDomain.CurrentDomain.SetData("stamp", trace.Context.Operation.Id + "|" + trace.Context.Session.Id + "|" + trace.Context.User.Id);
            log4net.LogManager.ShutdownRepository("ITelemetry");
        }

        [Fact]
        public void IsCEIPRelevant_OnlyWarningsAndAboveOfExceptionsAndTraces()
        {
            // The non-public constructor is used, so no Initialize call and no configuration are
            // needed.
            var client = (DesktopTelemetryClient)Activator.CreateInstance(typeof(DesktopTelemetryClient), true);

            Assert.True(client.IsCEIPRelevant(new TraceTelemetry("t", Microsoft.ApplicationInsights.DataContracts.SeverityLevel.Warning)));
            Assert.False(client.IsCEIPRelevant(new TraceTelemetry("t", Microsoft.ApplicationInsights.DataContracts.SeverityLevel.Information)));
            // A trace without a severity counts as not relevant, and a dependency is never
            // relevant.
            Assert.False(client.IsCEIPRelevant(new TraceTelemetry("t")));
            Assert.True(client.IsCEIPRelevant(new ExceptionTelemetry(new Exception()) { SeverityLevel = Microsoft.ApplicationInsights.DataContracts.SeverityLevel.Critical }));
            Assert.False(client.IsCEIPRelevant(new DependencyTelemetry()));
        }
    }
}
