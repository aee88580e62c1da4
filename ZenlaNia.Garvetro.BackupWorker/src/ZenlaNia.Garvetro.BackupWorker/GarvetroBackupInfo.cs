using System.Runtime.InteropServices;

namespace ZenlaNia.Garvetro.BackupWorker
{
    /// <summary>
    /// One backup request as it travels in a WM_COPYDATA message: the strings are held inline, so
    /// the block can be copied into another process.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct GarvetroBackupInfo
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
        public string ProjectPath;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
        public string BackupFolderPath;

        public int NumberOfGenerations;

        [MarshalAs(UnmanagedType.Bool)]
        public bool ReportProgress;
    }
}
