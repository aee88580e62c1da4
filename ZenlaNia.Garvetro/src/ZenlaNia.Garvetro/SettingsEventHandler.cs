namespace ZenlaNia.Garvetro
{
	/// <summary>
	/// The handler signature for events that carry a SettingsEventArgs.
	/// </summary>
	public delegate void SettingsEventHandler(object sender, SettingsEventArgs e);
}
