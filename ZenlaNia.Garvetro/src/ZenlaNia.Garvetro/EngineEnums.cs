namespace ZenlaNia.Garvetro
{
	/// <summary>The kind of session a <see cref="GarvetroEngine"/> serves.</summary>
	public enum GarvetroEngineType
	{
		Desktop = 0,
		WordAddIn = 1,
		/// <summary>In memory only: no user-data folder, no settings file, no cloud.</summary>
		Volatile = 2,
		/// <summary>A desktop engine run from a removable drive; its settings live like a desktop engine's.</summary>
		Portable = 3
	}

	/// <summary>The result of checking the user-data folder when the engine configuration is built.</summary>
	public enum UserDataFolderState
	{
		/// <summary>Not checked yet (no folder known).</summary>
		Unknown = 0,
		OK = 1,
		CannotCreateDefaultFolder = 2,
		UserDataFolderForInstallationNotFound = 3,
		IllegalUncPath = 4,
		ExistsButCannotWrite = 5,
		/// <summary>The start-up settings know other installations but not this one.</summary>
		UnknownInstallation = 6
	}

	/// <summary>The folders that <see cref="GarvetroDesktopEngineConfiguration.GetFolderPath"/> hands out.</summary>
	public enum GarvetroFolder
	{
		Archive,
		Attachments,
		Backup,
		CitationStyles,
		Covers,
		CustomCitationStyles,
		CustomHelp,
		GarvetroUpdate,
		MacroCache,
		Mappings,
		PreviewCache,
		ProjectCache,
		ProjectCacheRemoteAttachments,
		Projects,
		RecycleBin,
		Restore,
		RestoreBackup,
		Restore_Old,
		UserCustomProofingTools,
		UserData,
		UserProofingTools,
		UserSettings,

		// The names under which the Shell asks for the same folders.
		AttachmentsFolder = Attachments,
		CoversFolder = Covers,
		RecycleBinFolder = RecycleBin,
		/// <summary>New projects go to the Projects folder of the user data.</summary>
		DefaultProjectFolder = Projects,
		/// <summary>Transformer files (*.GarvetroTX) are kept in the Mappings folder.</summary>
		Transformers = Mappings,
		Cache = PreviewCache,
		Setting = UserSettings,
		DocumentsDirectory = UserData
	}
}
