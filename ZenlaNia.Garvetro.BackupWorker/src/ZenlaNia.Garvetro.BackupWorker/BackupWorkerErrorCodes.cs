namespace ZenlaNia.Garvetro.BackupWorker
{
    /// <summary>
    /// The outcome of a backup, as the worker replies to WM_CITAVIBACKUP_GETLASTERROR.
    /// </summary>
    internal enum BackupWorkerErrorCodes
    {
        NoError,
        InvalidBackupFolderPath,
        ProjectFileNotFound,
        CannotCreateBackupFolder,
        CannotCreateBackup,
        CannotCreateBackupFile,
        WorkerAborted,
        UnknownError,
    }
}
