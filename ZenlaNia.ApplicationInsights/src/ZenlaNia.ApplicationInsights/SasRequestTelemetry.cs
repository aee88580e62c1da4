using System;

namespace ZenlaNia.ApplicationInsights
{
    /// <summary>
    /// One outgoing web API request: its address, when it started, how long it took and whether it
    /// succeeded.
    /// </summary>
    public class SasRequestTelemetry
    {
        public Uri Url { get; set; }
        public DateTimeOffset TimeStamp { get; set; }
        public TimeSpan Duration { get; set; }
        public bool Success { get; set; }
    }
}
