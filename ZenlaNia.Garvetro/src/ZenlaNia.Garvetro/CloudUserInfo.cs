namespace ZenlaNia.Garvetro
{
	/// <summary>
	/// A user of a cloud project, as the hub's UpdateProjectUsers message lists them (JSON); SignalRClient hands the
	/// list to the message's callbacks. No member of it is read in this program.
	/// </summary>
	public class CloudUserInfo
	{
	}
}
