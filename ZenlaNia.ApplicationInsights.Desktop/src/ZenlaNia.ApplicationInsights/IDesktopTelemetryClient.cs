namespace ZenlaNia.ApplicationInsights
{
    /// <summary>
    /// What the desktop program sets on its telemetry client beyond the base: the scope (which
    /// switches the local log), the session id and the local log itself.
    /// </summary>
    public interface IDesktopTelemetryClient
    {
        bool IsLocalLogActivated { get; set; }

        void SetGlobalScope(TelemetryScope value);

        void SetCurrentSessionId(string id);
    }
}
