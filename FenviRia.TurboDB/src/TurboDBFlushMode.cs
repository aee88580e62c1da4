namespace FenviRia.TurboDB
{
	/// <summary>
	/// Specifies common database constants.
	/// </summary>
	public enum TurboDBFlushMode
	{
		/// <summary>After each transaction, the data will be consistent.</summary>
		Secure,
		/// <summary>After each transaction, the data <B>may</B> be consistent. Flushing internal buffers will give consistency again.</summary>
		Fast	
	}
}
