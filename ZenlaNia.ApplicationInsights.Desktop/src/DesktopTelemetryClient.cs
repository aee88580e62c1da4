/*
 * Serves as the desktop telemetry client. Initialize builds the one instance and registers it both
 * as TelemetryClientBase.Instance and as Telemetry.Client. When the app setting
 * "Log4NetConfigFileName" is non-empty, Initialize also creates an "ITelemetry" log4net repository
 * and logger. Session id and scope are process-wide fields, while operation id, operation name and
 * client version are read from named CallContext2 slots. SetGlobalScope turns local logging on
 * only for Local scope, and PostProcess then writes dependency, exception and trace telemetry to
 * log4net as text. The static config name and logger are shared by every caller, so Initialize
 * must run before Instance or logging is used.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting.Messaging;
using System.Text;
using log4net;
using log4net.Config;
using log4net.Core;
using log4net.Repository;
using Microsoft.ApplicationInsights.DataContracts;
using ZenlaNia.ApplicationInsights;

namespace ZenlaNia.ApplicationInsights
{
    public class DesktopTelemetryClient : TelemetryClientBase, IDesktopTelemetryClient
    {
        #region Private Members

        /// <summary>
        /// Set only by Initialize, and only when a config file name is present. While it stays
        /// null, PostProcess still builds each message but writes nothing.
        /// </summary>
        private static ILog _logger;
        /// <summary>
        /// Holds the app setting read in Initialize. When it is null or empty, local logging can
        /// never be switched on.
        /// </summary>
        private static string _log4NetConfigFileName;
        /// <summary>
        /// Starts as a new GUID for each instance. SetCurrentSessionId can replace it later.
        /// </summary>
        private string _globalSessionId = Guid.NewGuid().ToString();
        /// <summary>
        /// Keeps the enum's default value until SetGlobalScope is called.
        /// </summary>
        private TelemetryScope _globalScope;
        private bool _isLocalLogActivated;

        #endregion

        #region Private Constructors

        /// <summary>
        /// Being private, this constructor means instances come only from Initialize.
        /// </summary>
        private DesktopTelemetryClient() : base(null)
        {

        }

        #endregion

        #region Public Properties
        #region Overriding Properties
        public override TelemetryScope GlobalScope => _globalScope;
        #endregion

        public string GlobalSessionId => _globalSessionId;

        #endregion

        #region Static Public Properties

        /// <summary>
        /// Is null if Initialize has not run or if the registered base instance is of another type.
        /// </summary>
        public new static DesktopTelemetryClient Instance => TelemetryClientBase.Instance as DesktopTelemetryClient;

        public bool IsLocalLogActivated
        {
            // Reports false whenever no config file name is known, whatever the stored flag holds.
            get
            {
                if (string.IsNullOrEmpty(_log4NetConfigFileName))
                    return false;
                return _isLocalLogActivated;
            }

            set
            {
                // A request to turn logging on without a config file is silently ignored, so the
                // previous value stays. Turning logging off is always accepted.
                if (value && string.IsNullOrEmpty(_log4NetConfigFileName))
                {
                    return;
                }

                _isLocalLogActivated = value;

                if (_isLocalLogActivated)
                {
                    // Stamps the current session id into log4net's GlobalContext on activation, so
                    // log layouts that reference SessionId pick it up.
                    GlobalContext.Properties["SessionId"] = GlobalSessionId;
                }
            }
        }

        public static string Log4NetConfigFileName
        {
            get
            {
                return _log4NetConfigFileName;
            }
        }
        #endregion

        #region Overriding Methods

        public override TelemetryScope GetCurrentScope()
        {
            return GlobalScope;
        }

        public override string GetCurrentSessionId()
        {
            return GlobalSessionId;
        }

        public override string GetCurrentOperationId()
        {
            // The "as string" cast yields null when the slot is empty or holds a non-string value;
            // the next two methods behave the same way.
            return CallContext2.GetData("OperationId") as string;
        }

        public override string GetCurrentOperationName()
        {
            return CallContext2.GetData("OperationName") as string;
        }

        public override string GetCurrentClientVersion()
        {
            return CallContext2.GetData("ClientVersion") as string;
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Returns default(T) when the slot is empty. A stored value of a different type makes the
        /// cast throw rather than fall back.
        /// </summary>
        protected override T GetValueFromContextOrDefault<T>(string name)
        {
            var value = CallContext2.GetData(name);
            if (value != null)
                return (T)value;

            return default;
        }
        #endregion

        #region Static Public Methods
        public static void Initialize()
        {
            var telemetryClient = new DesktopTelemetryClient();
            TelemetryClientBase.Instance = telemetryClient;
            Telemetry.Client = telemetryClient;
            // The instance is registered before the config is read, so it exists even when no
            // local logging is set up.
            _log4NetConfigFileName = System.Configuration.ConfigurationManager.AppSettings["Log4NetConfigFileName"];

            if (!string.IsNullOrEmpty(_log4NetConfigFileName))
            {
                var repository = LogManager.CreateRepository("ITelemetry");
                _logger = LogManager.GetLogger("ITelemetry", "DesktopTelemetryClient");
                // Set before XmlConfigurator.Configure so that a config file referring to the
                // LogPath property sees the local application data folder when its appenders are
                // built.
                GlobalContext.Properties["LogPath"] = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                XmlConfigurator.Configure(repository, new FileInfo(_log4NetConfigFileName));
            }
        }

        /// <summary>
        /// Only exception and trace telemetry at Warning or above qualify, and a missing severity
        /// counts as Information. For example, a trace with no severity gives Information &lt;
        /// Warning, so false, while an exception at Error gives true. Every other telemetry type
        /// returns false.
        /// </summary>
        public override bool IsCEIPRelevant(Microsoft.ApplicationInsights.Channel.ITelemetry value)
        {
            return value is ExceptionTelemetry ex && (ex.SeverityLevel ?? Microsoft.ApplicationInsights.DataContracts.SeverityLevel.Information) >= Microsoft.ApplicationInsights.DataContracts.SeverityLevel.Warning ||
                   value is TraceTelemetry tr && (tr.SeverityLevel ?? Microsoft.ApplicationInsights.DataContracts.SeverityLevel.Information) >= Microsoft.ApplicationInsights.DataContracts.SeverityLevel.Warning;
        }
        #endregion

        /// <summary>
        /// The scope is stored even when logging cannot be activated. Local requests logging on,
        /// but that only succeeds if a config file name exists; any other scope turns logging off.
        /// </summary>
        public void SetGlobalScope(TelemetryScope value)
        {
            _globalScope = value;

            if (value == TelemetryScope.Local)
            {
                IsLocalLogActivated = true;
            }
            else
            {
                IsLocalLogActivated = false;
            }
        }

        public void SetCurrentSessionId(string id)
        {
            // Updates the log4net property even while local logging is off, because the
            // IsLocalLogActivated setter only writes it on activation.
            GlobalContext.Properties["SessionId"] = id;
            _globalSessionId = id;
        }

        protected override void PostProcess(Microsoft.ApplicationInsights.Channel.ITelemetry telemetry)
        {
            // Nothing is formatted unless local logging is active.
            if (!IsLocalLogActivated)
            {
                return;
            }

            // Dependency telemetry never changes this default, so it always reaches the default
            // branch below and is logged as Info.
            var severityLevel = Microsoft.ApplicationInsights.DataContracts.SeverityLevel.Verbose;
            var sb = new StringBuilder();

            // Appends a "Properties:" header and one line per key/value pair to the shared
            // builder. It writes nothing for a null or empty dictionary.
            void AppendProperties(System.Collections.Generic.IDictionary<string, string> properties)
            {
                if (properties == null || !properties.Any())
                {
                    return;
                }

                sb.AppendLine("Properties:");
                foreach (var kvp in properties)
                {
                    sb.AppendLine($"[{kvp.Key}]: {kvp.Value}");
                }
            };

            // Is set only for exception telemetry. Every other case passes null as log4net's
            // exception argument.
            Exception loggerException = null;

            switch (telemetry)
            {
                case DependencyTelemetry depTelemetry:
                    sb.AppendLine("Logging Dependency Telemetry");
                    sb.AppendLine($"[Type]: {depTelemetry.Type}");
                    sb.AppendLine($"[Name]: {depTelemetry.Name}");

                    if (!string.IsNullOrEmpty(depTelemetry.Target))
                        sb.AppendLine($"[Target]: {depTelemetry.Target}");

                    if (depTelemetry.Success != null)
                        sb.AppendLine($"[Success]: {depTelemetry.Success}");

                    if (!string.IsNullOrEmpty(depTelemetry.ResultCode))
                        sb.AppendLine($"[ResultCode]: {depTelemetry.ResultCode}");

                    // Duration is always written, since it is a TimeSpan value and not optional.
                    sb.AppendLine($"[Duration]: {depTelemetry.Duration}");

                    if (!string.IsNullOrEmpty(depTelemetry.Data))
                        sb.AppendLine($"[Data]: {depTelemetry.Data}");

                    // The context object is written through its ToString.
                    if (depTelemetry.Context != null)
                        sb.AppendLine($"[Context]: {depTelemetry.Context}");

                    if (!string.IsNullOrEmpty(depTelemetry.Sequence))
                        sb.AppendLine($"[Sequence]: {depTelemetry.Sequence}");

                    AppendProperties(depTelemetry.Properties);
                    break;

                case ExceptionTelemetry exTelemetry:
                    loggerException = exTelemetry.Exception;

                    if (exTelemetry.SeverityLevel != null)
                        severityLevel = exTelemetry.SeverityLevel.Value;

                    sb.AppendLine("Logging Exception Telemetry");

                    if (!string.IsNullOrEmpty(exTelemetry.Message))
                        sb.AppendLine($"[Message]: {exTelemetry.Message}");

                    if (exTelemetry.Context != null)
                        sb.AppendLine($"[Context]: {exTelemetry.Context}");

                    if (!string.IsNullOrEmpty(exTelemetry.Sequence))
                        sb.AppendLine($"[Sequence]: {exTelemetry.Sequence}");

                    AppendProperties(exTelemetry.Properties);
                    break;

                case TraceTelemetry trTelemetry:
                    if (trTelemetry.SeverityLevel != null)
                        severityLevel = trTelemetry.SeverityLevel.Value;

                    sb.AppendLine("Logging Track Telemetry");

                    if (!string.IsNullOrEmpty(trTelemetry.Message))
                        sb.AppendLine($"[Message]: {trTelemetry.Message}");

                    // Written even when the severity is null, in which case nothing follows the
                    // colon.
                    sb.AppendLine($"[SeverityLevel]: {trTelemetry.SeverityLevel}");

                    if (!string.IsNullOrEmpty(trTelemetry.Sequence))
                        sb.AppendLine($"[Sequence]: {trTelemetry.Sequence}");

                    AppendProperties(trTelemetry.Properties);
                    break;

                // Other telemetry types return here, before any logging.
                default:
                    // Do nothing. We don't need these telemetries at the moment.
                    return;
            }

            // The message is built before this check, so without a logger the work is simply
            // discarded.
            if (_logger == null)
            {
                return;
            }

            // Maps severity to a log4net level: Critical gives Fatal, Error gives Error, Warning
            // gives Warn, and both Verbose and Information give Info. For example, a trace at
            // Error is logged with _logger.Error.
            switch(severityLevel)
            {
                case Microsoft.ApplicationInsights.DataContracts.SeverityLevel.Critical:
                    _logger.Fatal(sb.ToString(), loggerException);
                    break;

                case Microsoft.ApplicationInsights.DataContracts.SeverityLevel.Error:
                    _logger.Error(sb.ToString(), loggerException);
                    break;

                case Microsoft.ApplicationInsights.DataContracts.SeverityLevel.Warning:
                    _logger.Warn(sb.ToString(), loggerException);
                    break;

                default:
                    _logger.Info(sb.ToString(), loggerException);
                    break;
            }
        }
    }
}
