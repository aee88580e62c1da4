namespace ZenlaNia.Garvetro
{
	/// <summary>
	/// The cloud data center a project or account lives in. The program names none itself: the value
	/// comes from the cloud (account, project list) and is handed back to it when a project is created.
	/// </summary>
	public enum DataCenter
	{
	}
}
