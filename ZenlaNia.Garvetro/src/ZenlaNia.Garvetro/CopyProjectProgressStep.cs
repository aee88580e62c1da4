namespace ZenlaNia.Garvetro
{
	/// <summary>The phases of <see cref="Project.CreateCopy"/>, reported to its worker as a progress report's user state.</summary>
	public enum CopyProjectProgressStep
	{
		CreatingProjectFolders,
		CopyingAttachments,
		CopyingProjectTemporarily,
		CopyingProjectUnprotect,
		CopyingProjectProtect,
		CopyingProjectDesktop,
		CopyingProjectMoving
	}
}
