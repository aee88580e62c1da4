using ZenlaNia.Resources;

namespace ZenlaNia.Garvetro.Shell.Controls.Help
{
	/// <summary>The texts of the help pane (HelpTexts.resx), read by the help context's name.</summary>
	public class HelpTexts : ResourceTexts<HelpTexts>
	{
	}
}
