namespace ZenlaNia.Garvetro
{
	/// <summary>How a project is licensed (DesktopProjectConfiguration.LicensingType). No line sets or reads a value yet, so it names none.</summary>
	public enum ProjectLicensingType
	{
	}
}
