// Part of the stand-in for the Gibraltar Agent logging library (see Log.cs): the session calls the
// program makes. There is no log server here; the session is the local log4net log.
using System.Threading.Tasks;
using log4net;
using log4net.Appender;

namespace Gibraltar.Monitor
{
    public static class Logger
    {
        /// <summary>
        /// Hands the entries of the running session on: flushes the buffered appenders of the
        /// local log, off the calling thread. The task's result is false if the flush timed out.
        /// </summary>
        public static Task<bool> UploadSessionAsync()
        {
            return Task.Run(() => LocalLog.Repository is IFlushable flushable ? flushable.Flush(30000) : true);
        }

        /// <summary>Records that the named scenario (e.g. "USB Installation") failed, as an error entry.</summary>
        public static void ReportScenarioFailure(string scenario)
        {
            LocalLog.Write(LocalLogLevel.Error, null, "Scenario", "Scenario failed: " + scenario, null, null);
        }
    }
}
