namespace ZenlaNia.Garvetro.Settings
{
	/// <summary>How an organisation setting reaches its users; sent along when one is uploaded.</summary>
	public enum OrganizationSettingConsent
	{
		/// <summary>Each user imports it by hand.</summary>
		Manual
	}
}
