namespace ZenlaNia.Garvetro
{
	/// <summary>Handles <see cref="IProgressInfo.Progress"/>.</summary>
	public delegate void ProgressEventHandler(object sender, ProgressEventArgs e);
}
