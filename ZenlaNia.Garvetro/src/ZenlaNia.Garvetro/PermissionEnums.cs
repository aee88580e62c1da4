namespace ZenlaNia.Garvetro
{
	/// <summary>The rights of the current user on a project's database.</summary>
	public enum ProjectDbPermission
	{
		/// <summary>Not read yet.</summary>
		Unknown = 0,
		None = 1,
		Read = 2,
		Write = 3
	}

	/// <summary>What the user's licence allows on a project.</summary>
	public enum LicensePermission
	{
		None = 0,
		Read = 1,
		Write = 2
	}

	/// <summary>The weaker of <see cref="ProjectDbPermission"/> and <see cref="LicensePermission"/>.</summary>
	public enum ProjectPermissionResolved
	{
		None = 0,
		Read = 1,
		Write = 2,

		// The names under which the Shell asks for the same permissions.
		ReadOnly = Read,
		Readable = Read,
		ReadWrite = Write,
		ReadAndWrite = Write,
		Edit = Write,
		Writable = Write,
		Granted = Write,
		AllowAll = Write,
		OwnerAccess = Write
	}

	/// <summary>The licence model of a DB server; <see cref="SqlServerInfo.LicenseType"/> is read from the server.</summary>
	public enum DbServerLicenseType
	{
		Unknown = 0
	}
}
