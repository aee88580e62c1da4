namespace ZenlaNia.Garvetro.Persistence
{
	/// <summary>Why attaching a file failed, as the attaching tasks tell it (canceled, file not found, any other error).</summary>
	public enum AttachingFailureReason
	{
		Canceled,
		FileNotFound,
		Error
	}
}
