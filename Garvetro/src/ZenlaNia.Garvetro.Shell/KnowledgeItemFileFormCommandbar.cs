using Infragistics.Win.UltraWinToolbars;

namespace ZenlaNia.Garvetro.Shell
{
	/// <summary>One of the knowledge item file form's toolbars (menu, standard), as add-ons get it from <see cref="KnowledgeItemFileForm.GetCommandbar"/>.</summary>
	public class KnowledgeItemFileFormCommandbar
	{
		internal KnowledgeItemFileFormCommandbar(UltraToolbar toolbar)
		{
			Toolbar = toolbar;
		}

		public UltraToolbar Toolbar { get; }
	}
}
