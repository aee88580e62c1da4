using System;
using System.Collections.Generic;

namespace ZenlaNia.ApplicationInsights
{
    /// <summary>
    /// A trace item built by the caller: message, severity, properties and an optional time stamp.
    /// </summary>
    public class SasTraceTelemetry
    {
        public string Message { get; set; }
        public SeverityLevel SeverityLevel { get; set; } = SeverityLevel.Information;
        public IDictionary<string, string> Properties { get; } = new Dictionary<string, string>();
        /// <summary>
        /// Unset, the time the item is tracked.
        /// </summary>
        public DateTimeOffset TimeStamp { get; set; }
    }
}
