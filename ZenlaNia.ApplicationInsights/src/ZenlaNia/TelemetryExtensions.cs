using ZenlaNia.ApplicationInsights;

namespace ZenlaNia
{
    /// <summary>
    /// Shorthand for tracing a text, usable wherever the ZenlaNia namespace is in scope.
    /// </summary>
    public static class TelemetryExtensions
    {
        public static void TrackTrace(this string message)
        {
            Telemetry.TrackTrace(message);
        }
    }
}
