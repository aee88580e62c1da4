// Part of the stand-in for the Gibraltar Agent logging library (see Log.cs): the writer behind
// Log, which hands each entry to log4net: to the program's local log (the "ITelemetry" repository that
// DesktopTelemetryClient.Initialize configures) once it is there, else to this assembly's repository.
using System;
using System.Linq;
using log4net;
using log4net.Repository;

namespace Gibraltar.Monitor
{
    internal enum LocalLogLevel
    {
        Verbose,
        Information,
        Warning,
        Error,
    }

    internal static class LocalLog
    {
        internal static ILoggerRepository Repository => LogManager.GetAllRepositories().FirstOrDefault(repository => repository.Name == "ITelemetry")
            ?? LogManager.GetRepository(typeof(LocalLog).Assembly);

        internal static void Write(LocalLogLevel level, Exception exception, string category, string caption, string description, object[] args)
        {
            var logger = LogManager.GetLogger(Repository.Name, string.IsNullOrEmpty(category) ? "Gibraltar" : category);
            var text = caption ?? string.Empty;

            if (!string.IsNullOrEmpty(description))
            {
                // A description that does not fit its arguments is written unformatted rather
                // than losing the entry.
                try
                {
                    description = args != null && args.Length > 0 ? string.Format(description, args) : description;
                }
                catch (FormatException)
                {
                }

                text += System.Environment.NewLine + description;
            }

            switch (level)
            {
                case LocalLogLevel.Error:
                    logger.Error(text, exception);
                    break;
                case LocalLogLevel.Warning:
                    logger.Warn(text, exception);
                    break;
                case LocalLogLevel.Information:
                    logger.Info(text, exception);
                    break;
                default:
                    logger.Debug(text, exception);
                    break;
            }
        }
    }
}
