/*
 * Shows, hides, enables and disables individual tools on the preview control's Infragistics
 * toolbar, depending on the control's current `_style`. One method handles the cover styles and
 * the other the file and main-window preview styles. Each branch that keeps the toolbar wraps its
 * changes in `BeginUpdate` and a `finally` with `EndUpdate`, then hides most annotation and
 * quotation tools, keeps `ToolsMenu` enabled and calls `UpdateTool_StandardToolbarOpen`. Only
 * after that does it make the whole manager visible and enabled. `QuotationSmartRepeater` hides
 * and disables the whole toolbar in both methods, and a style matched by neither switch leaves the
 * toolbar as it was.
 */
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.IO.Compression;
using System.Reflection.Emit;
using System.Web;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.HtmlPrintPreviewDialog;
using Infragistics.Win.UltraWinEditors;
using Infragistics.Win.UltraWinExplorerBar;
using Infragistics.Win.UltraWinStatusBar;
using Infragistics.Win.UltraWinToolbars;
using Newtonsoft.Json.Linq;
//using ZenlaNia.AI.Desktop; (a namespace no part has)
//using ZenlaNia.ArticleIndexing.DataManagers; (a namespace no part has)
//using ZenlaNia.Azure.Garvetro; (a namespace no part has)
using ZenlaNia.Garvetro;
//using ZenlaNia.Garvetro.WordAddIn.Interop; (a namespace no part has)
using ZenlaNia.Garvetro.Shell.Providers;
using ZenlaNia.Garvetro.Settings;
using ZenlaNia.Garvetro.Shell.Dialogs;
using ZenlaNia.Garvetro.Shell.Properties;
//using ZenlaNia.Garvetro.Shell.ProjectPasswordProtectionForms; (a namespace no part has)
//using ZenlaNia.Garvetro.Shell.Providers.Office; (a namespace no part has)
//using ZenlaNia.Garvetro.Shell.Text; (a namespace no part has)
//using ZenlaNia.Garvetro.Shell.Views; (a namespace no part has)
using ZenlaNia.Epub;
using ZenlaNia.Resources;
using ZenlaNia.WordProcessing;
using ZenlaNia.Garvetro.Controls.Wpf;
using System.Windows;
//using ZenlaNia.Garvetro.Shell.Forms; (a namespace no part has)
//using ZenlaNia.AI; (a namespace no part has)
//using ZenlaNia.Garvetro.Shell.Dialogs.AIDialogs; (a namespace no part has)
using System.Security.Cryptography;
//using ZenlaNia.Garvetro.ArticleIndexing; (a namespace no part has)
//using ZenlaNia.Garvetro.Shell.Finalization; (a namespace no part has)
using CultureInfo = System.Globalization.CultureInfo;
using KeyEventArgs = System.Windows.Forms.KeyEventArgs;
//using MessageBox = ZenlaNia.Controls.MessageBox; (unused: that type is in no part, and making it would make MessageBox ambiguous)
//using ZenlaNia.Garvetro.Switches; (a namespace no part has)
//using ZenlaNia.Garvetro.Shell.Controls.InternalTextEditor; (a namespace no part has)
//using ZenlaNia.Garvetro.Shell.Commands; (a namespace no part has)
//using ZenlaNia.Garvetro.Shell.Dialogs.AIExportDialogs; (a namespace no part has)
using System.Net.Http;
using Newtonsoft.Json;
using Point = System.Drawing.Point;
using ZenlaNia.Azure.Shared;
//using ZenlaNia.Garvetro.Shell.Dialogs.Export; (a namespace no part has)
//using MetadataPdfHandler = ZenlaNia.Garvetro.Shell.Providers.MetadataPdfHandler; (a namespace no part has)
//using MimeType = ZenlaNia.Garvetro.Shell.Providers.MimeType; (a namespace no part has)
using ProcessWindowStyle = System.Diagnostics.ProcessWindowStyle;
using ZenlaNia.Pdf;
//using ZenlaNia.Pdf.ActiveStateOfTheArt; (a namespace no part has)
//using GdPicture14; (unused: no type of it is named here)

namespace ZenlaNia.Garvetro.Shell.Controls.Preview
{
	public partial class PreviewControl: GarvetroUserControl, ZenlaNia.Controls.IObserveChildControls
	{
		/// <summary>
		/// Configures the toolbar for the three cover styles, where every quotation, marking,
		/// selection and import/export tool is both hidden and disabled. For
		/// `QuotationSmartRepeater` it turns the whole toolbar off instead.
		/// </summary>
		private void UpdateToolbarForReferenceCover()
		{
			// No default branch, so any style not listed below falls through with the toolbar
			// unchanged.
			switch(_style)
			{
				// All three cover styles share one identical configuration.
				case PreviewControlStyle.ReferenceCover:
				case PreviewControlStyle.KnowledgeItemCover:
				case PreviewControlStyle.QuotationCover:
					try
					{
						// Batches the many tool changes so the toolbar redraws once, at
						// `EndUpdate`, rather than after each property change.
						toolbarsManager.BeginUpdate();

						// Hiding alone would leave the tools enabled, and a tool can still be
						// reached through a shortcut while enabled, so the block below also
						// disables the same fifteen tools.
						toolbarsManager.Tools["Pan"].SharedProps.Visible = false;
						toolbarsManager.Tools["NewQuotationDirect"].SharedProps.Visible = false;
						toolbarsManager.Tools["NewQuotationComment"].SharedProps.Visible = false;
						toolbarsManager.Tools["NewQuotationSummary"].SharedProps.Visible = false;
						toolbarsManager.Tools["NewQuotationIndirect"].SharedProps.Visible = false;
						toolbarsManager.Tools["MoreMenu"].SharedProps.Visible = false;
						toolbarsManager.Tools["TaskMenu"].SharedProps.Visible = false;
						toolbarsManager.Tools["ScriptErrorsSuppressed"].SharedProps.Visible = false;
						toolbarsManager.Tools["TextSelectionPlus"].SharedProps.Visible = false;
						toolbarsManager.Tools["TextSelectionRectangle"].SharedProps.Visible = false;
						toolbarsManager.Tools["Screenshot"].SharedProps.Visible = false;
						toolbarsManager.Tools["TextMarkerYellow"].SharedProps.Visible = false;
						toolbarsManager.Tools["TextMarkerRed"].SharedProps.Visible = false;
						toolbarsManager.Tools["ImportFile"].SharedProps.Visible = false;
						toolbarsManager.Tools["ExportFile"].SharedProps.Visible = false;

						toolbarsManager.Tools["Pan"].SharedProps.Enabled = false;
						toolbarsManager.Tools["NewQuotationDirect"].SharedProps.Enabled = false;
						toolbarsManager.Tools["NewQuotationComment"].SharedProps.Enabled = false;
						toolbarsManager.Tools["NewQuotationSummary"].SharedProps.Enabled = false;
						toolbarsManager.Tools["NewQuotationIndirect"].SharedProps.Enabled = false;
						toolbarsManager.Tools["MoreMenu"].SharedProps.Enabled = false;
						toolbarsManager.Tools["TaskMenu"].SharedProps.Enabled = false;
						toolbarsManager.Tools["ScriptErrorsSuppressed"].SharedProps.Enabled = false;
						toolbarsManager.Tools["TextSelectionPlus"].SharedProps.Enabled = false;
						toolbarsManager.Tools["TextSelectionRectangle"].SharedProps.Enabled = false;
						toolbarsManager.Tools["Screenshot"].SharedProps.Enabled = false;
						toolbarsManager.Tools["TextMarkerYellow"].SharedProps.Enabled = false;
						toolbarsManager.Tools["TextMarkerRed"].SharedProps.Enabled = false;
						toolbarsManager.Tools["ImportFile"].SharedProps.Enabled = false;
						toolbarsManager.Tools["ExportFile"].SharedProps.Enabled = false;

						// The controls tied to saving a local PDF copy, including its progress bar
						// and wait label, are hidden in cover mode.
						toolbarsManager.Tools["browserSaveLocalCopyAsPdfLabel"].SharedProps.Visible= false;
						toolbarsManager.Tools["progressBarContainer"].SharedProps.Visible = false;
						toolbarsManager.Tools["browserSaveLocalCopyAsPdfWaitLabel"].SharedProps.Visible = false;
						toolbarsManager.Tools["SaveLocalPdfCopy"].SharedProps.Visible = false;

						// `ToolsMenu` stays usable even though most other tools are switched off.
						toolbarsManager.Tools["ToolsMenu"].SharedProps.Enabled = true;

						// Runs inside the update batch, so its changes are drawn together with the
						// ones above.
						UpdateTool_StandardToolbarOpen();

						// The manager is switched on last, after every tool has its final state. A
						// toolbar that `QuotationSmartRepeater` hid earlier becomes visible again
						// here.
						toolbarsManager.Visible = true;
						toolbarsManager.Enabled = true;
					}
					finally
					{
						// In `finally` so the update batch is always closed, even if a tool lookup
						// or the call above throws, and the toolbar does not stay frozen.
						toolbarsManager.EndUpdate();
					}
					break;
				// The repeater style shows no toolbar at all; individual tools are left in
				// whatever state they had.
				case PreviewControlStyle.QuotationSmartRepeater:
					toolbarsManager.Visible = false;
					toolbarsManager.Enabled = false;
					break;
			}
		}
		/// <summary>
		/// Configures the toolbar for file-form, knowledge-item repeater and main-window preview
		/// styles. In the main-window case, quotation tools follow the project's permission result.
		/// </summary>
		private void UpdateToolbarForWindowsPreview()
		{
			switch(_style)
			{
				// Same handling as in the cover method: the whole toolbar is turned off.
				case PreviewControlStyle.QuotationSmartRepeater:
					toolbarsManager.Visible = false;
					toolbarsManager.Enabled = false;
					break;
				// These two styles get the same tool set as the cover styles.
				case PreviewControlStyle.KnowledgeItemFileForm:
				case PreviewControlStyle.KnowledgeItemPreviewSmartRepeater:
					try
					{
						toolbarsManager.BeginUpdate();

						// Each tool is hidden here and then disabled in the next block, so it
						// cannot be reached by shortcut either.
						toolbarsManager.Tools["Pan"].SharedProps.Visible                = false;
						toolbarsManager.Tools["NewQuotationDirect"].SharedProps.Visible = false;
						toolbarsManager.Tools["NewQuotationComment"].SharedProps.Visible = false;
						toolbarsManager.Tools["NewQuotationSummary"].SharedProps.Visible = false;
						toolbarsManager.Tools["NewQuotationIndirect"].SharedProps.Visible = false;
						toolbarsManager.Tools["MoreMenu"].SharedProps.Visible           = false;
						toolbarsManager.Tools["TaskMenu"].SharedProps.Visible           = false;
						toolbarsManager.Tools["ScriptErrorsSuppressed"].SharedProps.Visible = false;
						toolbarsManager.Tools["TextSelectionPlus"].SharedProps.Visible  = false;
						toolbarsManager.Tools["TextSelectionRectangle"].SharedProps.Visible = false;
						toolbarsManager.Tools["Screenshot"].SharedProps.Visible         = false;
						toolbarsManager.Tools["TextMarkerYellow"].SharedProps.Visible   = false;
						toolbarsManager.Tools["TextMarkerRed"].SharedProps.Visible      = false;
						toolbarsManager.Tools["ImportFile"].SharedProps.Visible         = false;
						toolbarsManager.Tools["ExportFile"].SharedProps.Visible         = false;

						toolbarsManager.Tools["Pan"].SharedProps.Enabled = false;
						toolbarsManager.Tools["NewQuotationDirect"].SharedProps.Enabled = false;
						toolbarsManager.Tools["NewQuotationComment"].SharedProps.Enabled = false;
						toolbarsManager.Tools["NewQuotationSummary"].SharedProps.Enabled = false;
						toolbarsManager.Tools["NewQuotationIndirect"].SharedProps.Enabled = false;
						toolbarsManager.Tools["MoreMenu"].SharedProps.Enabled           = false;
						toolbarsManager.Tools["TaskMenu"].SharedProps.Enabled           = false;
						toolbarsManager.Tools["ScriptErrorsSuppressed"].SharedProps.Enabled = false;
						toolbarsManager.Tools["TextSelectionPlus"].SharedProps.Enabled  = false;
						toolbarsManager.Tools["TextSelectionRectangle"].SharedProps.Enabled = false;
						toolbarsManager.Tools["Screenshot"].SharedProps.Enabled         = false;
						toolbarsManager.Tools["TextMarkerYellow"].SharedProps.Enabled   = false;
						toolbarsManager.Tools["TextMarkerRed"].SharedProps.Enabled      = false;
						toolbarsManager.Tools["ImportFile"].SharedProps.Enabled         = false;
						toolbarsManager.Tools["ExportFile"].SharedProps.Enabled         = false;

						// The PDF save controls are hidden for these styles as well,
						// `SaveLocalPdfCopy` included.
						toolbarsManager.Tools["browserSaveLocalCopyAsPdfLabel"].SharedProps.Visible= false;
						toolbarsManager.Tools["progressBarContainer"].SharedProps.Visible = false;
						toolbarsManager.Tools["browserSaveLocalCopyAsPdfWaitLabel"].SharedProps.Visible = false;
						toolbarsManager.Tools["SaveLocalPdfCopy"].SharedProps.Visible = false;

						// `ToolsMenu` is the one menu explicitly kept enabled in this branch.
						toolbarsManager.Tools["ToolsMenu"].SharedProps.Enabled = true;

						UpdateTool_StandardToolbarOpen();

						toolbarsManager.Visible = true;
						toolbarsManager.Enabled = true;
					}
					finally
					{
						// Always ends the batch opened above, even if a lookup in the `try`
						// throws.
						toolbarsManager.EndUpdate();
					}
					break;
				// The main preview is the only style where quotation tools can appear, and only
				// when permission was granted.
				case PreviewControlStyle.MainFormPreview:
					try
					{
						// Computed before `BeginUpdate`, so if reading the permission throws, the
						// `finally` still calls `EndUpdate`. Granted gives true; any other
						// resolution gives false and switches the permission-bound tools off.
						bool stateVisible = (Project.DesktopProjectConfiguration.Permissions.PermissionResolved == ProjectPermissionResolved.Granted);

						toolbarsManager.BeginUpdate();

						// `Pan` is hidden in this branch but its `Enabled` state is not touched.
						toolbarsManager.Tools["Pan"].SharedProps.Visible                    = false;


						// With permission Granted, `stateVisible` is true and all four
						// `NewQuotation` tools are shown and enabled. With any other result they
						// are hidden and disabled.
						toolbarsManager.Tools["NewQuotationDirect"].SharedProps.Enabled     = stateVisible;
						toolbarsManager.Tools["NewQuotationDirect"].SharedProps.Visible     = stateVisible;
						toolbarsManager.Tools["NewQuotationComment"].SharedProps.Visible    = stateVisible;
						toolbarsManager.Tools["NewQuotationSummary"].SharedProps.Visible    = stateVisible;
						toolbarsManager.Tools["NewQuotationIndirect"].SharedProps.Visible   = stateVisible;

						// The other three quotation tools get the same enabled state as
						// `NewQuotationDirect`, so all four always match.
						toolbarsManager.Tools["NewQuotationComment"].SharedProps.Enabled    = stateVisible;
						toolbarsManager.Tools["NewQuotationSummary"].SharedProps.Enabled    = stateVisible;
						toolbarsManager.Tools["NewQuotationIndirect"].SharedProps.Enabled   = stateVisible;

						// Only the enabled state of `QuoteAbstract` follows the permission; its
						// visibility is not set here.
						toolbarsManager.Tools["QuoteAbstract"].SharedProps.Enabled          = stateVisible;

						// `MoreMenu` and `TaskMenu` only change visibility with the permission;
						// their `Enabled` value is not set in this branch.
						toolbarsManager.Tools["MoreMenu"].SharedProps.Visible               = stateVisible;
						toolbarsManager.Tools["TaskMenu"].SharedProps.Visible               = stateVisible;
						// These tools are hidden regardless of permission, but unlike the other
						// branches they are not also disabled here.
						toolbarsManager.Tools["ScriptErrorsSuppressed"].SharedProps.Visible = false;
						toolbarsManager.Tools["TextSelectionPlus"].SharedProps.Visible      = false;
						toolbarsManager.Tools["TextSelectionRectangle"].SharedProps.Visible = false;
						toolbarsManager.Tools["Screenshot"].SharedProps.Visible             = false;
						toolbarsManager.Tools["TextMarkerYellow"].SharedProps.Visible       = false;
						toolbarsManager.Tools["TextMarkerRed"].SharedProps.Visible          = false;
						toolbarsManager.Tools["ImportFile"].SharedProps.Visible             = false;
						toolbarsManager.Tools["ExportFile"].SharedProps.Visible             = false;

						// `SaveLocalPdfCopy` is not set in this branch, so it keeps whatever
						// visibility it already had, while its label, wait label and progress bar
						// are hidden.
						toolbarsManager.Tools["browserSaveLocalCopyAsPdfLabel"].SharedProps.Visible= false;
						toolbarsManager.Tools["progressBarContainer"].SharedProps.Visible = false;
						toolbarsManager.Tools["browserSaveLocalCopyAsPdfWaitLabel"].SharedProps.Visible = false;

						// Enabled regardless of the permission result.
						toolbarsManager.Tools["ToolsMenu"].SharedProps.Enabled = true;

						// Called after the permission-dependent settings, inside the same update
						// batch.
						UpdateTool_StandardToolbarOpen();

						// The whole toolbar is turned on for the main preview, whatever the
						// permission result was.
						toolbarsManager.Visible = true;
						toolbarsManager.Enabled = true;
					}
					finally
					{
						// Closes the batch opened after the permission check.
						toolbarsManager.EndUpdate();
					}
					break;
			}
		}
	}
}
