namespace ZenlaNia.Garvetro.Shell
{
	partial class FormatPublicationForm
	{
		#region Designer fields

		// The controls that InitializeComponent (FormatPublicationForm_InitializeComponent.cs) creates.
		private System.ComponentModel.IContainer components = null;
		private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _suspendUserInteractionPanel_Toolbars_Dock_Area_Left;
		private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _suspendUserInteractionPanel_Toolbars_Dock_Area_Right;
		private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _suspendUserInteractionPanel_Toolbars_Dock_Area_Bottom;
		private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _suspendUserInteractionPanel_Toolbars_Dock_Area_Top;
		private ZenlaNia.Controls.Button cancelledButton;
		private System.Windows.Forms.Panel splitterWrapperPanel;
		private ZenlaNia.Controls.SplitContainerEx horizontalSplitContainer;
		private System.Windows.Forms.SplitContainer verticalSplitContainer;
		private ZenlaNia.Controls.Label placeholdersLabel;
		private ZenlaNia.Controls.Tree mainTree;
		private ZenlaNia.Controls.TextEditor previewEditor;
		private ZenlaNia.Controls.Label previewLabel;
		private System.Windows.Forms.Panel foundReferencesPanel;
		private ZenlaNia.Controls.UltraGrid referenceGrid;
		private System.Windows.Forms.BindingSource referenceGridBindingSource;
		private ZenlaNia.Controls.Label referencesLabel;
		private System.Windows.Forms.Panel noReferencesFoundPanel;
		private ZenlaNia.Controls.Label noReferencesFoundLabel;
		private ZenlaNia.Controls.Button assignReferenceButton;
		private ZenlaNia.Controls.TextEditor citationStyleEditor;
		private ZenlaNia.Controls.Label citationStyleLabel;
		private System.Windows.Forms.Panel paddingPanel;
		private ZenlaNia.Controls.Button formatButton;
		private ZenlaNia.Garvetro.Shell.Controls.Help.GarvetroHelpBox helpBox;
		private Infragistics.Win.UltraWinStatusBar.UltraStatusBar mainStatusBar;
		private System.Windows.Forms.Panel redrawPanel;
		private System.Windows.Forms.Panel suspendUserInteractionPanel;
		private ZenlaNia.Controls.ToolbarsManager toolbarsManager;
		private System.Windows.Forms.Timer startTimer;

		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				Observe(false);

				// The publication holds the opened documents (and their temporary copies).
				_publication?.Dispose();

				if (components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
