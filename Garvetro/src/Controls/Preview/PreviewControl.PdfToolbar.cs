/*
 * Sets up the PDF preview's Infragistics toolbar for the control's current display style.
 * UpdateToolbarForPdf does nothing until _pdfViewControl exists. Otherwise it raises
 * _eventsSuspended while it works and then puts back whatever value the flag had before. Each
 * configured style batches its tool changes between BeginUpdate and EndUpdate, and its last steps
 * are to call UpdateTool_StandardToolbarOpen and to show and enable the toolbar manager.
 * QuotationSmartRepeater instead hides and disables the whole manager, and any style not listed
 * leaves the toolbar as it was.
 */
using Infragistics.Win.UltraWinToolbars;
//using ZenlaNia.Garvetro.BrowserEngine; (a namespace no part has)
//using ZenlaNia.Garvetro.Controls.Actipro; (a namespace no part has)
using ZenlaNia.Garvetro.Controls.Wpf;
using ZenlaNia.Garvetro.Properties;
using ZenlaNia.Garvetro.Shell.Properties;
//using ZenlaNia.Garvetro.Shell.ViewModels; (a namespace no part has)
using ZenlaNia.Controls;
//using ZenlaNia.Controls.Actipro; (a namespace no part has)
using ZenlaNia.Drawing;
//using ZenlaNia.Logging; (a namespace no part has)
//using ZenlaNia.PdfViewer; (a namespace no part has)
using ZenlaNia.Pdf;
//using ZenlaNia.CollectionExtensions; (a namespace no part has)
using Infragistics.Win;
using Infragistics.Win.UltraWinSchedule;
using Infragistics.Win.UltraWinTree;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
//using Application = ZenlaNia.Garvetro.Shell.Application; (a namespace no part has)
using Point = System.Drawing.Point;
using ZenlaNia.Net;
using ZenlaNia.Garvetro.Citations;
using ZenlaNia.Resources;
//using PREVIEW = ZenlaNia.Garvetro.Shell.Controls.Preview.Resources.Strings.PreviewControl; (a namespace no part has)

namespace ZenlaNia.Garvetro.Shell.Controls.Preview
{
	public partial class PreviewControl : GarvetroUserControl, IObserveChildControls
	{
        #region Private Methods

        /// <summary>
        /// Hides, disables, checks or shows individual tools by their string key, choosing which
        /// ones from _style and, in the main form preview, from the project's resolved permission.
        /// </summary>
        private void UpdateToolbarForPdf()
		{
			// Without a PDF view control there is nothing to configure, so the toolbar keeps its
			// previous state.
			if (_pdfViewControl == null) return;

			// The old value is saved and restored rather than reset to false, so a caller that had
			// already suspended events still has them suspended when this method returns.
			var currentState = _eventsSuspended;
			try
			{
				_eventsSuspended = true;

				// Only three styles are handled below and one more does nothing. Every other style
				// matches no case and leaves the tools untouched.
				switch (_style)
				{
					// This style switches off the whole manager and skips the per-tool settings,
					// so it opens no BeginUpdate batch.
					case PreviewControlStyle.QuotationSmartRepeater:
						toolbarsManager.Visible = false;
						toolbarsManager.Enabled = false;
						break;
					case PreviewControlStyle.KnowledgeItemFileForm:
						try
						{
							// EndUpdate is in the finally block, so the batch is closed even if
							// one of the tool assignments throws.
							toolbarsManager.BeginUpdate();

						    // In the file form, all fifteen editing, selection, capture and
						    // import/export tools are hidden, including Pan.
						    toolbarsManager.Tools["Pan"].SharedProps.Visible = false;
							toolbarsManager.Tools["NewQuotationComment"].SharedProps.Visible = false;
							toolbarsManager.Tools["NewQuotationSummary"].SharedProps.Visible = false;
							toolbarsManager.Tools["NewQuotationIndirect"].SharedProps.Visible = false;
							toolbarsManager.Tools["NewQuotationDirect"].SharedProps.Visible = false;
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

							// The same fifteen tools are disabled as well as hidden, so none of
							// them is left both hidden and enabled.
							toolbarsManager.Tools["Pan"].SharedProps.Enabled = false;
							toolbarsManager.Tools["NewQuotationComment"].SharedProps.Enabled = false;
							toolbarsManager.Tools["NewQuotationSummary"].SharedProps.Enabled = false;
							toolbarsManager.Tools["NewQuotationIndirect"].SharedProps.Enabled = false;
							toolbarsManager.Tools["NewQuotationDirect"].SharedProps.Enabled = false;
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

							// The three save-local-copy status items are hidden in every style
							// that shows the toolbar.
							toolbarsManager.Tools["browserSaveLocalCopyAsPdfLabel"].SharedProps.Visible = false;
							toolbarsManager.Tools["progressBarContainer"].SharedProps.Visible = false;
							toolbarsManager.Tools["browserSaveLocalCopyAsPdfWaitLabel"].SharedProps.Visible = false;
							
							// ToolsMenu is the only menu this style leaves enabled.
							toolbarsManager.Tools["ToolsMenu"].SharedProps.Enabled = true;

        					// This call runs inside the update batch, after the tool states above
        					// are set.
        					this.UpdateTool_StandardToolbarOpen();

                            // The manager is shown only after its tools are configured, so the
                            // intermediate states are never displayed.
                            toolbarsManager.Enabled = true;
                            toolbarsManager.Visible = true;
                        }
						finally { toolbarsManager.EndUpdate(); }

						break;
					// This style matches the file form except for Pan, which stays available here.
					case PreviewControlStyle.KnowledgeItemPreviewSmartRepeater:
						try
						{
							toolbarsManager.BeginUpdate();

							// Pan is enabled and shown before it is checked, so it is the active
							// mode when the toolbar appears.
							toolbarsManager.Tools["Pan"].SharedProps.Enabled = true;
							toolbarsManager.Tools["Pan"].SharedProps.Visible = true;
							((StateButtonTool)toolbarsManager.Tools["Pan"]).Checked = true;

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

							toolbarsManager.Tools["browserSaveLocalCopyAsPdfLabel"].SharedProps.Visible = false;
							toolbarsManager.Tools["progressBarContainer"].SharedProps.Visible = false;
							toolbarsManager.Tools["browserSaveLocalCopyAsPdfWaitLabel"].SharedProps.Visible = false;
							// The rest of this branch matches the file form: the status items are
							// hidden and ToolsMenu stays available.
							toolbarsManager.Tools["ToolsMenu"].SharedProps.Enabled = true;

							this.UpdateTool_StandardToolbarOpen();

							// The manager is shown and enabled in the opposite order from the file
							// form, but both branches end in the same state.
							toolbarsManager.Visible = true;
							toolbarsManager.Enabled = true;
						}
						finally { toolbarsManager.EndUpdate(); }
						break;


					case PreviewControlStyle.MainFormPreview:
						try
						{
							// Only ReadWrite counts as interactive. Any other resolved permission
							// gives false and hides the quotation, menu, import and export tools
							// below.
							var userCanInteract = this.Project.DesktopProjectConfiguration.Permissions.PermissionResolved == ProjectPermissionResolved.ReadWrite;

							toolbarsManager.BeginUpdate();

							toolbarsManager.Tools["Pan"].SharedProps.Enabled = true;
							toolbarsManager.Tools["Pan"].SharedProps.Visible = true;


							// The quotation tools and the two menus follow the permission. For
							// example, a read-only project hides all six of them.
							toolbarsManager.Tools["NewQuotationDirect"].SharedProps.Visible = userCanInteract;
							toolbarsManager.Tools["NewQuotationComment"].SharedProps.Visible = userCanInteract;
							toolbarsManager.Tools["NewQuotationSummary"].SharedProps.Visible = userCanInteract;
							toolbarsManager.Tools["NewQuotationIndirect"].SharedProps.Visible = userCanInteract;
							toolbarsManager.Tools["MoreMenu"].SharedProps.Visible = userCanInteract;
							toolbarsManager.Tools["TaskMenu"].SharedProps.Visible = userCanInteract;
							// ScriptErrorsSuppressed is always hidden for PDFs.
							toolbarsManager.Tools["ScriptErrorsSuppressed"].SharedProps.Visible = false;
							// The selection, marker and screenshot tools are shown whatever the
							// permission, and TextSelectionPlus is checked as the starting mode.
							toolbarsManager.Tools["TextSelectionPlus"].SharedProps.Visible = true;
							((StateButtonTool)toolbarsManager.Tools["TextSelectionPlus"]).Checked = true;
							toolbarsManager.Tools["TextSelectionRectangle"].SharedProps.Visible = true;
							toolbarsManager.Tools["Screenshot"].SharedProps.Visible = true;
							toolbarsManager.Tools["TextMarkerYellow"].SharedProps.Visible = true;
							toolbarsManager.Tools["TextMarkerRed"].SharedProps.Visible = true;
							// Import and export need both write permission and a non-null
							// Location. For example, a ReadWrite project whose PDF has no Location
							// still hides both. These Visible values must be set before the loop
							// below, which copies each tool's Visible into its Enabled.
							toolbarsManager.Tools["ImportFile"].SharedProps.Visible = userCanInteract && _pdfViewControl.Location != null;
							toolbarsManager.Tools["ExportFile"].SharedProps.Visible = userCanInteract && _pdfViewControl.Location != null;
							// The tools shown are enabled too: the image, cover and Windows preview pages disable them.
							foreach (var key in new[] { "NewQuotationDirect", "NewQuotationComment", "NewQuotationSummary", "NewQuotationIndirect", "MoreMenu", "TaskMenu", "TextSelectionPlus", "TextSelectionRectangle", "Screenshot", "TextMarkerYellow", "TextMarkerRed", "ImportFile", "ExportFile" })
								toolbarsManager.Tools[key].SharedProps.Enabled = toolbarsManager.Tools[key].SharedProps.Visible;

							// The status items are only hidden here, with their Enabled left
							// unchanged, as in the other styles.
							toolbarsManager.Tools["browserSaveLocalCopyAsPdfLabel"].SharedProps.Visible = false;
							toolbarsManager.Tools["progressBarContainer"].SharedProps.Visible = false;
							toolbarsManager.Tools["browserSaveLocalCopyAsPdfWaitLabel"].SharedProps.Visible = false;
							
							// ToolsMenu is enabled regardless of the permission.
							toolbarsManager.Tools["ToolsMenu"].SharedProps.Enabled = true;

							// As in the other styles, this runs before the manager itself is
							// shown.
							this.UpdateTool_StandardToolbarOpen();

							toolbarsManager.Visible = true;
							toolbarsManager.Enabled = true;
						}
						finally { toolbarsManager.EndUpdate(); }

						break;
				}
			}
			finally
			{
				// The saved value is restored in finally, so an exception in any branch cannot
				// leave events suspended.
				_eventsSuspended = currentState;
			}
		}

		#endregion
	}
}
