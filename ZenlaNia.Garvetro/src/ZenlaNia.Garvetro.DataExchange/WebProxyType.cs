namespace ZenlaNia.Garvetro.DataExchange
{
	/// <summary>How web requests find their proxy.</summary>
	public enum WebProxyType
	{
		/// <summary>The system's proxy settings.</summary>
		AutoDetect,
		/// <summary>The host, port and credentials of a <see cref="GarvetroWebProxy"/>.</summary>
		CustomProxy,
		Custom = CustomProxy
	}
}
