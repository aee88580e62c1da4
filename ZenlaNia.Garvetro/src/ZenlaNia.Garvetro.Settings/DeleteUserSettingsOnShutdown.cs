namespace ZenlaNia.Garvetro.Settings
{
	/// <summary>
	/// The administrator's "DeleteUserSettingsOnShutdown" registry value (0 when not set).
	/// </summary>
	public enum DeleteUserSettingsOnShutdown
	{
		None = 0
	}
}
