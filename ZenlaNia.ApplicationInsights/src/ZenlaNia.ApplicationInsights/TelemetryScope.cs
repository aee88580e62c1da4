namespace ZenlaNia.ApplicationInsights
{
    /// <summary>
    /// Which telemetry is set up. None (the default) is what an in-memory engine keeps; Local turns
    /// on the local log file and stamps the user id.
    /// </summary>
    public enum TelemetryScope
    {
        None,
        Local,
    }
}
