namespace ZenlaNia.Net
{
	/// <summary>Whether this computer has a network connection (the cloud and online code ask before they go out).</summary>
	public static class NetworkInformation
	{
		public static bool IsNetworkAvailable => System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable();
	}
}
