/*
 * Configures the toolbar of the preview control while an image is shown, with one method for the
 * image viewer and one for its entry page. Each method switches on the control's style. For
 * QuotationSmartRepeater the whole toolbar is hidden. For the other handled styles a fixed set of
 * tools is hidden and disabled, ToolsMenu is enabled, UpdateTool_StandardToolbarOpen runs, and the
 * toolbar is shown. Each batch of tool changes sits between BeginUpdate and EndUpdate, with
 * EndUpdate in a finally so the manager is never left suspended. Styles that no case names leave
 * the toolbar exactly as it was.
 */
using Infragistics.Win;
using Infragistics.Win.UltraWinToolbars;
using ZenlaNia.Garvetro.Controls;
//using ZenlaNia.Garvetro.Shell.Controls.ImageViewer; (a namespace no part has)
//using ZenlaNia.Garvetro.Shell.Controls.Wpf.ImageViewer; (a namespace no part has)
using ZenlaNia.Controls;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace ZenlaNia.Garvetro.Shell.Controls.Preview
{
    public partial class PreviewControl : GarvetroUserControl, IObserveChildControls
    {
        #region Methods

        /// <summary>
        /// Configures the toolbar for the image viewer according to _style. This method never sets
        /// toolbarsManager.Enabled, so that flag keeps whatever value an earlier call, such as
        /// UpdateToolbarForImageViewerEntryPage, left on it.
        /// </summary>
        private void UpdateToolbarForImageViewer()
        {
            // There is no default branch, so any style other than the four named here returns
            // without touching the toolbar.
            switch (_style)
            {
                // In this style the image viewer shows no toolbar at all, so none of the
                // individual tools need adjusting.
                case PreviewControlStyle.QuotationSmartRepeater:
                    // Only Visible is cleared here. If the entry-page method ran earlier for this
                    // style, Enabled stays false; otherwise it is left as it was.
                    this.toolbarsManager.Visible = false;
                    break;

                // Both knowledge-item styles fall through to the same block, so a change made here
                // applies to both of them.
                case PreviewControlStyle.KnowledgeItemFileForm:
                case PreviewControlStyle.KnowledgeItemPreviewSmartRepeater:
                    {
                        try
                        {
                            // BeginUpdate defers the manager's layout and painting until
                            // EndUpdate, so the many property changes below appear as one change
                            // instead of one per tool.
                            this.toolbarsManager.BeginUpdate();

                            // MAIN MENU
                            this.toolbarsManager.Tools["Pan"].SharedProps.Visible = false;
                            // The changes go through SharedProps, so they affect every instance of
                            // a tool, whether it appears on a toolbar or in a menu. The order of
                            // the Visible and Enabled assignments does not matter, because all of
                            // them land before EndUpdate.
                            this.toolbarsManager.Tools["NewQuotationDirect"].SharedProps.Enabled = false;
                            this.toolbarsManager.Tools["NewQuotationDirect"].SharedProps.Visible = false;
                            this.toolbarsManager.Tools["NewQuotationComment"].SharedProps.Visible = false;
                            this.toolbarsManager.Tools["NewQuotationSummary"].SharedProps.Visible = false;
                            this.toolbarsManager.Tools["NewQuotationIndirect"].SharedProps.Visible = false;
                            this.toolbarsManager.Tools["NewQuotationComment"].SharedProps.Enabled = false;
                            this.toolbarsManager.Tools["NewQuotationSummary"].SharedProps.Enabled = false;
                            this.toolbarsManager.Tools["NewQuotationIndirect"].SharedProps.Enabled = false;
                            this.toolbarsManager.Tools["MoreMenu"].SharedProps.Visible = false;
                            this.toolbarsManager.Tools["TaskMenu"].SharedProps.Visible = false;
                            this.toolbarsManager.Tools["ScriptErrorsSuppressed"].SharedProps.Visible = false;
                            this.toolbarsManager.Tools["TextSelectionPlus"].SharedProps.Visible = false;
                            this.toolbarsManager.Tools["TextSelectionRectangle"].SharedProps.Visible = false;
                            this.toolbarsManager.Tools["Screenshot"].SharedProps.Visible = false;
                            this.toolbarsManager.Tools["TextMarkerYellow"].SharedProps.Visible = false;
                            this.toolbarsManager.Tools["TextMarkerRed"].SharedProps.Visible = false;
                            this.toolbarsManager.Tools["ImportFile"].SharedProps.Visible = false;
                            this.toolbarsManager.Tools["ExportFile"].SharedProps.Visible = false;
                            // Disabling as well as hiding a tool means it stays inert even if
                            // something else makes it visible again.
                            this.toolbarsManager.Tools["Pan"].SharedProps.Enabled = false;
                            this.toolbarsManager.Tools["MoreMenu"].SharedProps.Enabled = false;
                            this.toolbarsManager.Tools["TaskMenu"].SharedProps.Enabled = false;
                            this.toolbarsManager.Tools["ScriptErrorsSuppressed"].SharedProps.Enabled = false;
                            this.toolbarsManager.Tools["TextSelectionPlus"].SharedProps.Enabled = false;
                            this.toolbarsManager.Tools["TextSelectionRectangle"].SharedProps.Enabled = false;
                            this.toolbarsManager.Tools["Screenshot"].SharedProps.Enabled = false;
                            this.toolbarsManager.Tools["TextMarkerYellow"].SharedProps.Enabled = false;
                            this.toolbarsManager.Tools["TextMarkerRed"].SharedProps.Enabled = false;
                            this.toolbarsManager.Tools["ImportFile"].SharedProps.Enabled = false;
                            this.toolbarsManager.Tools["ExportFile"].SharedProps.Enabled = false;
                            // The PDF-copy label, the progress bar container and the wait label
                            // are only hidden; their Enabled state is not changed here.
                            this.toolbarsManager.Tools["browserSaveLocalCopyAsPdfLabel"].SharedProps.Visible = false;
                            this.toolbarsManager.Tools["progressBarContainer"].SharedProps.Visible = false;
                            this.toolbarsManager.Tools["browserSaveLocalCopyAsPdfWaitLabel"].SharedProps.Visible = false;
                            // SaveLocalPdfCopy is hidden only in the knowledge-item styles. The
                            // MainFormPreview branch below does not touch it and keeps its current
                            // state.
                            this.toolbarsManager.Tools["SaveLocalPdfCopy"].SharedProps.Visible = false;

                            // ToolsMenu is the one menu tool that is explicitly enabled, so it
                            // stays usable while the other tools are switched off. Its visibility
                            // is not set here.
                            this.toolbarsManager.Tools["ToolsMenu"].SharedProps.Enabled = true;

                            // STANDARD TOOLBAR
                            UpdateTool_StandardToolbarOpen();


                            // The toolbar is made visible only after every tool has been adjusted
                            // and the standard toolbar has been updated, all while updates are
                            // still suspended.
                            this.toolbarsManager.Visible = true;

                        }
                        finally
                        {
                            // EndUpdate is in the finally so that it runs even if a tool lookup or
                            // UpdateTool_StandardToolbarOpen throws, and the manager resumes
                            // drawing.
                            this.toolbarsManager.EndUpdate();
                        }
                    }
                    break;
                // The main-form preview uses its own list, which differs from the knowledge-item
                // branch. Pan is hidden but not disabled, and SaveLocalPdfCopy is not touched.
                case PreviewControlStyle.MainFormPreview:
                    {
                        try
                        {
                            var projectIsWriteable = this.Project.DesktopProjectConfiguration.Permissions.PermissionResolved == ProjectPermissionResolved.Readable;

                            this.toolbarsManager.BeginUpdate();

                            // MAIN MENU
                            this.toolbarsManager.Tools["Pan"].SharedProps.Visible = false;
                            // Visibility is set first for the whole group, and the matching
                            // Enabled changes follow in the nested block below.
                            this.toolbarsManager.Tools["NewQuotationDirect"].SharedProps.Visible = false;
                            this.toolbarsManager.Tools["NewQuotationComment"].SharedProps.Visible = false;
                            this.toolbarsManager.Tools["NewQuotationSummary"].SharedProps.Visible = false;
                            this.toolbarsManager.Tools["NewQuotationIndirect"].SharedProps.Visible = false;

                            this.toolbarsManager.Tools["MoreMenu"].SharedProps.Visible = false;
                            this.toolbarsManager.Tools["TaskMenu"].SharedProps.Visible = false;
                            this.toolbarsManager.Tools["ScriptErrorsSuppressed"].SharedProps.Visible = false;
                            this.toolbarsManager.Tools["TextSelectionPlus"].SharedProps.Visible = false;
                            this.toolbarsManager.Tools["TextSelectionRectangle"].SharedProps.Visible = false;
                            this.toolbarsManager.Tools["Screenshot"].SharedProps.Visible = false;
                            this.toolbarsManager.Tools["TextMarkerYellow"].SharedProps.Visible = false;
                            this.toolbarsManager.Tools["TextMarkerRed"].SharedProps.Visible = false;
                            this.toolbarsManager.Tools["ImportFile"].SharedProps.Visible = false;
                            this.toolbarsManager.Tools["ExportFile"].SharedProps.Visible = false;

                            {
                                // The nested braces only group the Enabled assignments; they
                                // introduce no condition, so every one of these lines runs.
                                this.toolbarsManager.Tools["NewQuotationDirect"].SharedProps.Enabled = false;
                                this.toolbarsManager.Tools["NewQuotationComment"].SharedProps.Enabled = false;
                                this.toolbarsManager.Tools["NewQuotationSummary"].SharedProps.Enabled = false;
                                this.toolbarsManager.Tools["NewQuotationIndirect"].SharedProps.Enabled = false;

                                this.toolbarsManager.Tools["MoreMenu"].SharedProps.Enabled = false;
                                this.toolbarsManager.Tools["TaskMenu"].SharedProps.Enabled = false;
                                this.toolbarsManager.Tools["ScriptErrorsSuppressed"].SharedProps.Enabled = false;
                                this.toolbarsManager.Tools["TextSelectionPlus"].SharedProps.Enabled = false;
                                this.toolbarsManager.Tools["TextSelectionRectangle"].SharedProps.Enabled = false;
                                this.toolbarsManager.Tools["Screenshot"].SharedProps.Enabled = false;
                                this.toolbarsManager.Tools["TextMarkerYellow"].SharedProps.Enabled = false;
                                this.toolbarsManager.Tools["TextMarkerRed"].SharedProps.Enabled = false;
                                this.toolbarsManager.Tools["ImportFile"].SharedProps.Enabled = false;
                                this.toolbarsManager.Tools["ExportFile"].SharedProps.Enabled = false;
                            }
                            // This list has only three entries, because SaveLocalPdfCopy is not
                            // part of this branch.
                            this.toolbarsManager.Tools["browserSaveLocalCopyAsPdfLabel"].SharedProps.Visible = false;
                            this.toolbarsManager.Tools["progressBarContainer"].SharedProps.Visible = false;
                            this.toolbarsManager.Tools["browserSaveLocalCopyAsPdfWaitLabel"].SharedProps.Visible = false;

                            // As in the knowledge-item branch, ToolsMenu is kept enabled as the
                            // remaining entry point.
                            this.toolbarsManager.Tools["ToolsMenu"].SharedProps.Enabled = true;

                            // STANDARD TOOLBAR
                            UpdateTool_StandardToolbarOpen();


                            // toolbarsManager.Enabled is not set in this branch either, so it
                            // keeps its previous value.
                            this.toolbarsManager.Visible = true;

                        }
                        finally
                        {
                            // This finally pairs with the BeginUpdate inside this try and releases
                            // the deferred layout.
                            this.toolbarsManager.EndUpdate();
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Configures the toolbar for the image viewer's entry page. Unlike
        /// UpdateToolbarForImageViewer, it sets toolbarsManager.Enabled as well as Visible, and it
        /// treats MainFormPreview the same way as the knowledge-item styles.
        /// </summary>
        private void UpdateToolbarForImageViewerEntryPage()
        {
            // Styles that no case names get no change, because there is no default branch.
            switch (_style)
            {
                // For this style the toolbar is both hidden and disabled, so it neither shows nor
                // responds while the entry page is displayed.
                case PreviewControlStyle.QuotationSmartRepeater:
                    {
                        this.toolbarsManager.Visible = false;
                        // UpdateToolbarForImageViewer only hides the toolbar for this style, so
                        // this false value persists until a branch below sets Enabled back to
                        // true.
                        this.toolbarsManager.Enabled = false;
                    }
                    break;

                case PreviewControlStyle.KnowledgeItemFileForm:
                case PreviewControlStyle.KnowledgeItemPreviewSmartRepeater:
                // All three styles share one block here, so MainFormPreview also gets Pan disabled
                // and SaveLocalPdfCopy hidden on the entry page.
                case PreviewControlStyle.MainFormPreview:
                    {
                        try
                        {
                            // Suspends layout and painting of the manager until the finally calls
                            // EndUpdate.
                            this.toolbarsManager.BeginUpdate();

                            // MAIN MENU
                            this.toolbarsManager.Tools["Pan"].SharedProps.Visible = false;
                            this.toolbarsManager.Tools["NewQuotationDirect"].SharedProps.Visible = false;
                            this.toolbarsManager.Tools["NewQuotationComment"].SharedProps.Visible = false;
                            this.toolbarsManager.Tools["NewQuotationSummary"].SharedProps.Visible = false;
                            this.toolbarsManager.Tools["NewQuotationIndirect"].SharedProps.Visible = false;
                            this.toolbarsManager.Tools["MoreMenu"].SharedProps.Visible = false;
                            this.toolbarsManager.Tools["TaskMenu"].SharedProps.Visible = false;
                            this.toolbarsManager.Tools["ScriptErrorsSuppressed"].SharedProps.Visible = false;
                            this.toolbarsManager.Tools["TextSelectionPlus"].SharedProps.Visible = false;
                            this.toolbarsManager.Tools["TextSelectionRectangle"].SharedProps.Visible = false;
                            this.toolbarsManager.Tools["Screenshot"].SharedProps.Visible = false;
                            this.toolbarsManager.Tools["TextMarkerYellow"].SharedProps.Visible = false;
                            this.toolbarsManager.Tools["TextMarkerRed"].SharedProps.Visible = false;
                            this.toolbarsManager.Tools["ImportFile"].SharedProps.Visible = false;
                            this.toolbarsManager.Tools["ExportFile"].SharedProps.Visible = false;

                            // Each tool hidden above is disabled here as well, so a later
                            // visibility change alone cannot make any of them usable.
                            this.toolbarsManager.Tools["Pan"].SharedProps.Enabled = false;
                            this.toolbarsManager.Tools["NewQuotationDirect"].SharedProps.Enabled = false;
                            this.toolbarsManager.Tools["NewQuotationComment"].SharedProps.Enabled = false;
                            this.toolbarsManager.Tools["NewQuotationSummary"].SharedProps.Enabled = false;
                            this.toolbarsManager.Tools["NewQuotationIndirect"].SharedProps.Enabled = false;
                            this.toolbarsManager.Tools["MoreMenu"].SharedProps.Enabled = false;
                            this.toolbarsManager.Tools["TaskMenu"].SharedProps.Enabled = false;
                            this.toolbarsManager.Tools["ScriptErrorsSuppressed"].SharedProps.Enabled = false;
                            this.toolbarsManager.Tools["TextSelectionPlus"].SharedProps.Enabled = false;
                            this.toolbarsManager.Tools["TextSelectionRectangle"].SharedProps.Enabled = false;
                            this.toolbarsManager.Tools["Screenshot"].SharedProps.Enabled = false;
                            this.toolbarsManager.Tools["TextMarkerYellow"].SharedProps.Enabled = false;
                            this.toolbarsManager.Tools["TextMarkerRed"].SharedProps.Enabled = false;
                            this.toolbarsManager.Tools["ImportFile"].SharedProps.Enabled = false;
                            this.toolbarsManager.Tools["ExportFile"].SharedProps.Enabled = false;
                            this.toolbarsManager.Tools["browserSaveLocalCopyAsPdfLabel"].SharedProps.Visible = false;
                            this.toolbarsManager.Tools["progressBarContainer"].SharedProps.Visible = false;
                            this.toolbarsManager.Tools["browserSaveLocalCopyAsPdfWaitLabel"].SharedProps.Visible = false;
                            // SaveLocalPdfCopy is hidden for every style in this block, including
                            // MainFormPreview.
                            this.toolbarsManager.Tools["SaveLocalPdfCopy"].SharedProps.Visible = false;

                            // ToolsMenu is enabled and stays available on the entry page while the
                            // other tools are off.
                            this.toolbarsManager.Tools["ToolsMenu"].SharedProps.Enabled = true;

                            // STANDARD TOOLBAR
                            UpdateTool_StandardToolbarOpen();


                            // The toolbar is shown only after all the tool changes and the
                            // standard-toolbar update have been made.
                            this.toolbarsManager.Visible = true;
                            // Enabled is restored here, undoing the false that the
                            // QuotationSmartRepeater branch may have set on an earlier call.
                            this.toolbarsManager.Enabled = true;

                        }
                        finally
                        {
                            // EndUpdate runs whether or not the try body throws, so the manager
                            // leaves its suspended-update state.
                            this.toolbarsManager.EndUpdate();
                        }
                    }
                    break;
            }
        }

        #endregion Methods
    }
}
