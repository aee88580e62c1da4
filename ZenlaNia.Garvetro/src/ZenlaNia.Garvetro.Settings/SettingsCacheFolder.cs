namespace ZenlaNia.Garvetro.Settings
{
	/// <summary>Where the settings cache (citation styles, mappings...) is kept.</summary>
	public enum SettingsCacheFolder
	{
		/// <summary>"ZenlaNia Software\Garvetro 6" in the local application data.</summary>
		LocalApplicationData,
		/// <summary>The user's Garvetro data folder.</summary>
		GarvetroUserData
	}
}
