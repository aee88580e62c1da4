namespace ZenlaNia.Garvetro.BackupWorker
{
    /// <summary>
    /// The requests a caller sends to the worker as the wParam of WM_COPYDATA.
    /// </summary>
    internal static class GarvetroWindowMessages
    {
        internal const int WM_CITAVIBACKUP_START = 0x0401;
        internal const int WM_CITAVIBACKUP_CANCEL = 0x0402;
        internal const int WM_CITAVIBACKUP_ISRUNNING = 0x0403;
        internal const int WM_CITAVIBACKUP_GETPROGRESS = 0x0404;
        internal const int WM_CITAVIBACKUP_GETLASTERROR = 0x0405;
    }
}
