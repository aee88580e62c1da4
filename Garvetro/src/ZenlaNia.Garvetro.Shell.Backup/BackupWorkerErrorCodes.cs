namespace ZenlaNia.Garvetro.Shell.Backup
{
	/// <summary>The outcome of a backup made when a project window closes (<see cref="GarvetroBackup.Result"/>).</summary>
	public enum BackupWorkerErrorCodes
	{
		None,
		FolderNotExists,
		InvalidPath,
		NoWritePermission,
		ProjectFileNotFound,
		Unknown
	}
}
