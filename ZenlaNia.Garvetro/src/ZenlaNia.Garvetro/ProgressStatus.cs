namespace ZenlaNia.Garvetro
{
	/// <summary>
	/// The stage a long-running job (an import) reports with its progress.
	/// </summary>
	public enum ProgressStatus
	{
		Initializing,
		Start,
		Progress,
		StatusChange,
		CancelPending,
		Cancel,
		Error,
		End
	}
}
