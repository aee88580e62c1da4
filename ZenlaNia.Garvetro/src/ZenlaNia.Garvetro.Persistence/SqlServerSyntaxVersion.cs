namespace ZenlaNia.Garvetro.Persistence
{
	/// <summary>
	/// The T-SQL dialect that the SQL Server scripts are written for. SQL Server 2008 and Azure
	/// SQL add role members with sp_addrolemember; later versions use ALTER ROLE.
	/// </summary>
	public enum SqlServerSyntaxVersion
	{
		Default = 0,
		V2008,
		Azure
	}
}
