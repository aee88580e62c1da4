namespace FenviRia.TurboDB
{
	/// <summary>
	/// Specifies a set of enumerated options to be used with an instance of the <see cref="TurboDBBulkCopy"/> class.
	/// </summary>
	public enum TurboDBBulkCopyOptions
	{
		/// <summary>
		/// (Reserved.)
		/// </summary>
		CheckConstraints = 1,
		/// <summary>
		/// Null.
		/// </summary>
		Default = 2,
		/// <summary>
		/// Preserve source identity values. When not specified, identity values are assigned by destination.
		/// </summary>
		KeepIdentity = 4,
		/// <summary>
		/// Preserve null values in the destination table regardless of the settings for default values. When not specified, null values are replaced by default values where applicable.
		/// </summary>
		KeepNulls = 8,
		/// <summary>
		/// Obtain a table lock for the duration of the bulk copy operation.
		/// </summary>
		TableLock = 16,
		/// <summary>
		/// When specified, each batch of the bulk-copy operation will occur within a transaction. If you indicate this option and also provide a SqlTransaction object to the constructor, a TurboDBException is generated because you cannot use both options at the same time.
		/// </summary>
		UseInternalTransaction = 32
	}
}
