using Infragistics.Win.UltraWinToolbars;

namespace ZenlaNia.Garvetro.Shell
{
	/// <summary>One of the knowledge item text form's toolbars (menu, special characters, standard), as add-ons get it from <see cref="KnowledgeItemTextForm.GetCommandbar"/>.</summary>
	public class KnowledgeItemTextFormCommandbar
	{
		internal KnowledgeItemTextFormCommandbar(UltraToolbar toolbar)
		{
			Toolbar = toolbar;
		}

		public UltraToolbar Toolbar { get; }
	}
}
