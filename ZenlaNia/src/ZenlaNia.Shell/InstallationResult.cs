namespace ZenlaNia.Shell
{
	/// <summary>The outcome of installing the program onto another drive.</summary>
	public enum InstallationResult
	{
		Success,
		Failed,
		/// <summary>Installed, but files whose names hold non-ASCII characters (such as umlauts) could not be copied.</summary>
		SuccessWithWarningAsciiUmlaut,
		/// <summary>Installed, but files whose paths are too long on the target could not be copied.</summary>
		SuccessWithWarningPathTooLong
	}
}
