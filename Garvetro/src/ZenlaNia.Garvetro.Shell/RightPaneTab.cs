namespace ZenlaNia.Garvetro.Shell
{
	/// <summary>The tabs of the main window's right pane.</summary>
	public enum RightPaneTab
	{
		Preview,
		QuickHelp
	}
}
