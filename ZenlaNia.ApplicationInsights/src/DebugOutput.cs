/*
 * Lists the four values that DebugSettings.Output can parse, by exact name.
 */
namespace ZenlaNia.ApplicationInsights
{
    public enum DebugOutput
    {
        DebugFail,
        DebugWriteLine,
        Ignore,
        Send,
    }
}
