namespace ZenlaNia.Garvetro
{
	/// <summary>
	/// One entry of StartupSettings6.xml: an installation's application folder and the user-data
	/// folder it uses. The file keeps the paths as written, with %VARIABLES%; the full paths are
	/// the expanded forms.
	/// </summary>
	internal class StartupPathSet
	{
		public string ApplicationFolderWithVariables { get; set; }

		public string UserDataFolderWithVariables { get; set; }

		public string ApplicationFolderFullPath
		{
			get => Expand(ApplicationFolderWithVariables);
			set => ApplicationFolderWithVariables = value;
		}

		public string UserDataFolderFullPath
		{
			get => Expand(UserDataFolderWithVariables);
			set => UserDataFolderWithVariables = value;
		}

		/// <summary>The folder was generated on first start; it is created when missing.</summary>
		public bool IsFirstStartDefaultFolder { get; set; }

		/// <summary>The folder was given by the caller; it is created when missing.</summary>
		public bool IsOverridingFolder { get; set; }

		static string Expand(string path) => string.IsNullOrEmpty(path) ? path : Environment.ExpandEnvironmentVariables(path);
	}
}
