// Stand-in for Gibraltar.Agent.Log of the Gibraltar Agent logging library (not served by any
// registry). Only the members the program calls; each writes one entry to the local log4net log.
using System;
using Gibraltar.Monitor;

namespace Gibraltar.Agent
{
    /// <summary>
    /// Writes log entries by severity. The category names the logger ("Gibraltar" when empty);
    /// the caption is the first line, the description (a format string when args are given)
    /// follows it.
    /// </summary>
    public static class Log
    {
        public static void Verbose(string category, string caption, string description = null, params object[] args)
        {
            LocalLog.Write(LocalLogLevel.Verbose, null, category, caption, description, args);
        }

        public static void Information(string category, string caption, string description = null, params object[] args)
        {
            LocalLog.Write(LocalLogLevel.Information, null, category, caption, description, args);
        }

        public static void Warning(string category, string caption, string description = null, params object[] args)
        {
            LocalLog.Write(LocalLogLevel.Warning, null, category, caption, description, args);
        }

        public static void Warning(Exception exception, string category, string caption, string description = null, params object[] args)
        {
            LocalLog.Write(LocalLogLevel.Warning, exception, category, caption, description, args);
        }

        public static void Error(string category, string caption, string description = null, params object[] args)
        {
            LocalLog.Write(LocalLogLevel.Error, null, category, caption, description, args);
        }

        public static void Error(Exception exception, string category, string caption, string description = null, params object[] args)
        {
            LocalLog.Write(LocalLogLevel.Error, exception, category, caption, description, args);
        }
    }
}
