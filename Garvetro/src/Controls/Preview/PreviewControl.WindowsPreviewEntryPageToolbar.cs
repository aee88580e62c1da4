/*
 * Sets up the preview toolbar for the control's current style by choosing which named tools are
 * shown and which are enabled. It reads the _style field and, for the main form, the project's
 * resolved permission, then writes to toolbarsManager. Styles outside the three handled cases
 * leave the toolbar unchanged. Both branches that show the toolbar batch their changes between
 * BeginUpdate and EndUpdate, and call UpdateTool_StandardToolbarOpen before making the toolbar
 * visible and enabled again.
 */
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.UltraWinToolbars;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Shell;
using ZenlaNia.Controls;

namespace ZenlaNia.Garvetro.Shell.Controls.Preview
{
    public partial class PreviewControl : GarvetroUserControl, IObserveChildControls
    {
        /// <summary>
        /// Tools not named in a branch keep their earlier Visible and Enabled state, so the result
        /// depends on prior settings as well as on the style.
        /// </summary>
        private void UpdateToolbarForWindowsPreviewEntryPage()
        {
            switch (this._style)
            {
                // The quotation smart repeater gets no toolbar at all. The whole manager is hidden
                // and disabled without touching single tools, so their settings stay in place for
                // a later style change.
                case PreviewControlStyle.QuotationSmartRepeater:
                    this.toolbarsManager.Visible = false;
                    this.toolbarsManager.Enabled = false;
                    break;
                // Both knowledge item styles share one read-only layout in which only the tools
                // menu stays usable.
                case PreviewControlStyle.KnowledgeItemFileForm:
                case PreviewControlStyle.KnowledgeItemPreviewSmartRepeater:
                    try
                    {
                        // BeginUpdate sits inside try so that the matching EndUpdate in finally
                        // still runs if a tool lookup or setting throws.
                        this.toolbarsManager.BeginUpdate();
                        // Each editing, marking, capture and import/export tool is hidden here and
                        // then disabled in the block below, so it can be neither seen nor
                        // triggered.
                        this.toolbarsManager.Tools["Pan"].SharedProps.Visible = false;
                        this.toolbarsManager.Tools["NewQuotationDirect"].SharedProps.Visible = false;
                        this.toolbarsManager.Tools["NewQuotationComment"].SharedProps.Visible = false;
                        this.toolbarsManager.Tools["NewQuotationSummary"].SharedProps.Visible = false;
                        this.toolbarsManager.Tools["NewQuotationIndirect"].SharedProps.Visible = false;
                        this.toolbarsManager.Tools["MoreMenu"].SharedProps.Visible = false;
                        this.toolbarsManager.Tools["TaskMenu"].SharedProps.Visible = false;
                        this.toolbarsManager.Tools["ScriptErrorsSuppressed"].SharedProps.Visible = false;
                        this.toolbarsManager.Tools["TextSelectionPlus"].SharedProps.Visible = false;
                        this.toolbarsManager.Tools["TextMarkerYellow"].SharedProps.Visible = false;
                        this.toolbarsManager.Tools["TextMarkerRed"].SharedProps.Visible = false;
                        this.toolbarsManager.Tools["Screenshot"].SharedProps.Visible = false;
                        this.toolbarsManager.Tools["ImportFile"].SharedProps.Visible = false;
                        this.toolbarsManager.Tools["ExportFile"].SharedProps.Visible = false;
                        this.toolbarsManager.Tools["Pan"].SharedProps.Enabled = false;
                        this.toolbarsManager.Tools["NewQuotationDirect"].SharedProps.Enabled = false;
                        this.toolbarsManager.Tools["NewQuotationComment"].SharedProps.Enabled = false;
                        this.toolbarsManager.Tools["NewQuotationSummary"].SharedProps.Enabled = false;
                        this.toolbarsManager.Tools["NewQuotationIndirect"].SharedProps.Enabled = false;
                        this.toolbarsManager.Tools["MoreMenu"].SharedProps.Enabled = false;
                        this.toolbarsManager.Tools["TaskMenu"].SharedProps.Enabled = false;
                        this.toolbarsManager.Tools["ScriptErrorsSuppressed"].SharedProps.Enabled = false;
                        this.toolbarsManager.Tools["TextSelectionPlus"].SharedProps.Enabled = false;
                        this.toolbarsManager.Tools["TextMarkerYellow"].SharedProps.Enabled = false;
                        this.toolbarsManager.Tools["TextMarkerRed"].SharedProps.Enabled = false;
                        this.toolbarsManager.Tools["Screenshot"].SharedProps.Enabled = false;
                        this.toolbarsManager.Tools["ImportFile"].SharedProps.Enabled = false;
                        this.toolbarsManager.Tools["ExportFile"].SharedProps.Enabled = false;
                        // The save-as-PDF labels, progress container and button are only hidden
                        // here, not disabled.
                        this.toolbarsManager.Tools["browserSaveLocalCopyAsPdfLabel"].SharedProps.Visible = false;
                        this.toolbarsManager.Tools["progressBarContainer"].SharedProps.Visible = false;
                        this.toolbarsManager.Tools["browserSaveLocalCopyAsPdfWaitLabel"].SharedProps.Visible = false;
                        this.toolbarsManager.Tools["SaveLocalPdfCopy"].SharedProps.Visible = false;
                        // ToolsMenu is enabled explicitly, so it is usable in this layout whatever
                        // its earlier state.
                        this.toolbarsManager.Tools["ToolsMenu"].SharedProps.Enabled = true;
                        this.UpdateTool_StandardToolbarOpen();
                        this.toolbarsManager.Visible = true;
                        this.toolbarsManager.Enabled = true;
                    }
                    finally
                    {
                        this.toolbarsManager.EndUpdate();
                    }
                    break;
                // Which tools appear here depends on project permission: with read-write access
                // the quotation tools and MoreMenu appear, and otherwise they are hidden.
                case PreviewControlStyle.MainFormPreview:
                    try
                    {
                        // This is computed before BeginUpdate. Only ReadWrite counts as editable,
                        // so any other resolved value hides the quotation tools and MoreMenu.
                        var canEdit = Project.DesktopProjectConfiguration.Permissions.PermissionResolved == ProjectPermissionResolved.ReadWrite;
                        this.toolbarsManager.BeginUpdate();
                        this.toolbarsManager.Tools["Pan"].SharedProps.Visible = false;
                        // The four quotation tools become visible when editing is allowed, but
                        // they are disabled here in every case, so this method alone never makes
                        // them clickable.
                        this.toolbarsManager.Tools["NewQuotationDirect"].SharedProps.Enabled = false;
                        this.toolbarsManager.Tools["NewQuotationDirect"].SharedProps.Visible = canEdit;
                        this.toolbarsManager.Tools["NewQuotationComment"].SharedProps.Visible = canEdit;
                        this.toolbarsManager.Tools["NewQuotationSummary"].SharedProps.Visible = canEdit;
                        this.toolbarsManager.Tools["NewQuotationIndirect"].SharedProps.Visible = canEdit;
                        this.toolbarsManager.Tools["NewQuotationComment"].SharedProps.Enabled = false;
                        this.toolbarsManager.Tools["NewQuotationSummary"].SharedProps.Enabled = false;
                        this.toolbarsManager.Tools["NewQuotationIndirect"].SharedProps.Enabled = false;
                        this.toolbarsManager.Tools["MoreMenu"].SharedProps.Visible = canEdit;
                        // Unlike the knowledge item branch, TaskMenu, the text markers and
                        // Screenshot are not touched here and keep their prior state.
                        this.toolbarsManager.Tools["ScriptErrorsSuppressed"].SharedProps.Visible = false;
                        this.toolbarsManager.Tools["TextSelectionPlus"].SharedProps.Visible = false;
                        this.toolbarsManager.Tools["ToolsMenu"].SharedProps.Enabled = true;
                        this.toolbarsManager.Tools["ImportFile"].SharedProps.Visible = false;
                        this.toolbarsManager.Tools["ExportFile"].SharedProps.Visible = false;
                        this.toolbarsManager.Tools["browserSaveLocalCopyAsPdfLabel"].SharedProps.Visible = false;
                        this.toolbarsManager.Tools["progressBarContainer"].SharedProps.Visible = false;
                        this.toolbarsManager.Tools["browserSaveLocalCopyAsPdfWaitLabel"].SharedProps.Visible = false;
                        this.toolbarsManager.Tools["SaveLocalPdfCopy"].SharedProps.Visible = false;
                        // This follows the same order as the knowledge item branch: per-tool
                        // settings first, then this call, then the toolbar is shown and enabled.
                        UpdateTool_StandardToolbarOpen();
                        this.toolbarsManager.Visible = true;
                        this.toolbarsManager.Enabled = true;
                    }
                    finally
                    {
                        // This ends the batch started above, so the manager applies all tool
                        // changes together.
                        this.toolbarsManager.EndUpdate();
                    }
                    break;
            }
        }
    }
}
