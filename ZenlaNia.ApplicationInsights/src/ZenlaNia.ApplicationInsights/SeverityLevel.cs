namespace ZenlaNia.ApplicationInsights
{
    /// <summary>
    /// Severity of a trace or exception. The order and values match Application Insights' own
    /// SeverityLevel, so a cast converts one into the other.
    /// </summary>
    public enum SeverityLevel
    {
        Verbose,
        Information,
        Warning,
        Error,
        Critical,
    }
}
