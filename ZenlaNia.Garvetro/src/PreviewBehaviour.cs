namespace ZenlaNia.Garvetro
{
	/// <summary>How a location opens in the preview pane (stored in Location.PreviewBehaviour, a nullable int column).</summary>
	public enum PreviewBehaviour
	{
		UserPreference,
		InApp,
		Extern,
		SkipEntryPage,
		DisableDownload
	}
}
