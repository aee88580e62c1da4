/*
 * Keeps a rich-text editor and its side editors (core statement, groups, keywords, quotation type,
 * page range) in step with a working copy of a knowledge item, and marks the form dirty when
 * either side changes. Word processor events only set flags and timestamps. The working item's
 * PropertyChanged handler pushes model changes back into the controls, either all at once on a
 * reset or one property at a time. The resolved project permission picks the context menu and is
 * passed to the editor when text is loaded. The class exposes its toolbars and text editor by id,
 * and as an IMessageFilter it watches mouse-button presses without consuming them.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using ZenlaNia.ApplicationInsights;
using ZenlaNia.Garvetro.Metadata;
using ZenlaNia.Garvetro.Shell.Controls.Editors;
using ZenlaNia.Collections;
using ZenlaNia.Controls;
using ZenlaNia.Controls.WordProcessor;
namespace ZenlaNia.Garvetro.Shell
{
    public partial class KnowledgeItemTextForm : ProjectShellForm, IGarvetroEntityDataForm, IMessageFilter
    {
        #region Events

        #region wordProcessor

        /// <summary>
        /// Besides logging a trace, records in _wordProcessorEntered that the editor has received
        /// focus.
        /// </summary>
        private void wordProcessor_Enter(object sender, EventArgs e)
        {
            Telemetry.TrackTrace("KnowledgeItemTextForm > wordProcessor_Enter");
            _wordProcessorEntered = true;
        }

        /// <summary>
        /// Any edit in the editor marks the form dirty and stores the local time of the most recent
        /// text change in _lastTextEditorModified.
        /// </summary>
        private void wordProcessor_Modified(object Sender)
        {
            _dirty = true;
            _lastTextEditorModified = DateTime.Now;
        }

        private void wordProcessor_MouseUp(object sender, MouseEventArgs e)
        {
        
            // Only the right button opens a context menu. A resolved permission of ReadWrite gets
            // the full menu, and every other value gets the read-only one.
            if (e.Button == MouseButtons.Right)
            {
                if (Project.DesktopProjectConfiguration.Permissions.PermissionResolved == ProjectPermissionResolved.ReadWrite)
                    toolbarsManager.ShowPopup("WordProcessorContextMenu");
                else
                    toolbarsManager.ShowPopup("WordProcessorContextMenuReadOnly");
            }
         
        }

        /// <summary>
        /// Does not refresh any toolbar itself; it only records that the word processor asked for a
        /// toolbar update.
        /// </summary>
        private void wordProcessor_UpdateToolbar(object Sender)
        {
            _gotUpdateToolbarsEventFromWordProcessor = true;
        }

        #endregion

        #region _workingKnowledgeItem

        /// <summary>
        /// Guards run in order: a null working item logs a warning and stops, suspended events
        /// stop, and CoreStatementUpdateType changes are ignored without marking the form dirty.
        /// Every other change, including a reset, sets _dirty before any control is touched.
        /// </summary>
        private void workingKnowledgeItem_PropertyChanged(KnowledgeItem sender, ZenlaNia.Collections.PropertyChangedEventArgs<KnowledgeItem> e)
        {
            if (_workingKnowledgeItem == null)
            {
                Telemetry.TrackTrace("_workinglKnowledgeItem is null", SeverityLevel.Warning, ("Sender", sender.ToStringSafe()));
                return;
            }

            if (_eventsSuspended)
                return;

            if (e.Property == KnowledgeItemPropertyDescriptor.CoreStatementUpdateType)
                return;

            _dirty = true;

            var permissionUnlocked = Project.DesktopProjectConfiguration.Permissions.PermissionResolved == ProjectPermissionResolved.ReadWrite;

            // A reset refreshes every control from the item, while a single-property change
            // updates only the matching control.
            if (e.IsReset)
            {
                // The reference label, quotation type, icon and page range are refreshed only when
                // the item has a reference; otherwise they keep their previous values.
                if (_workingKnowledgeItem.Reference != null)
                {
                    referenceLabel.Text = _workingKnowledgeItem.Reference.ToString();
                    quotationTypeEditor.SelectedItem = _workingKnowledgeItem.QuotationType;

                    var bmp = _workingKnowledgeItem.GetIcon();
                    quotationTypeEditor.LeftIcon = bmp;
                    // The same bitmap goes to the editor's left icon and, scaled by ScaleBitmap,
                    // to the button.
                    quotationTypeButton.Image = bmp.ScaleBitmap();
                    pageRangeEditor.Text = _workingKnowledgeItem.PageRange.ToString();
                    RefreshPageRangeLabel();
                }

                LocalizeFormText();

                // string.Equals is ordinal and case-sensitive, so a change that only alters letter
                // case still updates the editor.
                if (!coreStatementEditor.Text.Equals(_workingKnowledgeItem.CoreStatement))
                {
                    coreStatementEditor.Text = _workingKnowledgeItem.CoreStatement;
                }

                // reset text
                if (_workingKnowledgeItem.TextRtf.HasRtfContent())
                    wordProcessor.SetRtf(_workingKnowledgeItem.TextRtf, _workingKnowledgeItem.TextComplexity, _workingKnowledgeItem.TextSourceTextFormat, Project.DesktopProjectConfiguration.Permissions.PermissionResolved);
                else
                    wordProcessor.SetText(string.Empty, Project.DesktopProjectConfiguration.Permissions.PermissionResolved);

                // Runs after both SetRtf and SetText. An item without RTF content clears the
                // editor, and the permission level is still passed in that case.
                WordProcessorUtility.ResetDefaultFont(wordProcessor.Editor);

                // Checked again after the editor has been loaded. If the working item is null at
                // this point, the categories, groups and keywords editors are left unchanged.
                if (_workingKnowledgeItem == null)
                    return;

                categoriesEditor.Text = _workingKnowledgeItem.Categories.ToString();
                groupsEditor.Text = _workingKnowledgeItem.Groups.ToString();
                keywordsEditor.Text = _workingKnowledgeItem.Keywords.ToString();
            }
            else
            {
                // A non-reset event that names no property has nothing to refresh, but _dirty has
                // already been set by this point.
                if (e.Property == null)
                    return;

                if (e.Property == KnowledgeItemPropertyDescriptor.CoreStatement)
                {
                    LocalizeFormText();

                    if (!coreStatementEditor.Text.Equals(_workingKnowledgeItem.CoreStatement))
                    {
                        coreStatementEditor.Text = _workingKnowledgeItem.CoreStatement;
                    }
                }
                else if (e.Property == KnowledgeItemPropertyDescriptor.Groups)
                {
                    var groups = _workingKnowledgeItem.Groups.ToString();

                    // The editor is written only when the text differs under an ordinal
                    // comparison, so "a; b" and "A; b" count as different.
                    if (string.CompareOrdinal(groupsEditor.Text, groups) != 0)
                    {
                        groupsEditor.Text = groups;
                    }
                }
                else if (e.Property == KnowledgeItemPropertyDescriptor.Keywords)
                {
                    var keywords = _workingKnowledgeItem.Keywords.ToString();

                    if (string.CompareOrdinal(keywordsEditor.Text, keywords) != 0)
                    {
                        keywordsEditor.Text = keywords;
                    }
                }
                else if (e.Property == KnowledgeItemPropertyDescriptor.QuotationType)
                {
                    quotationTypeEditor.SelectedItem = _workingKnowledgeItem.QuotationType;

                    var bmp = _workingKnowledgeItem.GetIcon();                  
                    quotationTypeEditor.LeftIcon = bmp;
                    quotationTypeButton.Image = bmp.ScaleBitmap();
                }
                else if (e.Property == KnowledgeItemPropertyDescriptor.Text)
                {
                    // RTF is reloaded only when the item's RTF differs, ordinally, from the
                    // editor's current Rtf string. An item without RTF content always clears the
                    // editor, even if it is already empty.
                    if (_workingKnowledgeItem.TextRtf.HasRtfContent())
                    {
                        if (string.CompareOrdinal(wordProcessor.Editor.Rtf, _workingKnowledgeItem.TextRtf) != 0)
                        {
                            wordProcessor.SetRtf(_workingKnowledgeItem.TextRtf, _workingKnowledgeItem.TextComplexity, _workingKnowledgeItem.TextSourceTextFormat, Project.DesktopProjectConfiguration.Permissions.PermissionResolved);
                            WordProcessorUtility.ResetDefaultFont(wordProcessor.Editor);

                            if (_workingKnowledgeItem == null)
                                return;
                        }
                    }
                    else
                    {
                        wordProcessor.SetText(string.Empty, Project.DesktopProjectConfiguration.Permissions.PermissionResolved);
                        WordProcessorUtility.ResetDefaultFont(wordProcessor.Editor);
                    }
                }
                else if (e.Property == KnowledgeItemPropertyDescriptor.PageRange)
                {
                    // Unlike the reset path, this path updates the page range without checking
                    // whether the item has a reference.
                    pageRangeEditor.Text = _workingKnowledgeItem.PageRange.ToString();
                    RefreshPageRangeLabel();
                }
            }
        }

        #endregion
        #endregion

        /// <summary>
        /// Identifies this form to the add-on hosting mechanism.
        /// </summary>
        protected override AddOnHostingForm AddOnHostingForm => AddOnHostingForm.KnowledgeItemTextForm;

        /// <summary>
        /// Each id maps to a toolbar key: Menu to "Menu", SpecialChars to "SpecialChars", and
        /// Toolbar to "Standard". Every call creates a new wrapper, and any other id returns null.
        /// </summary>
        public KnowledgeItemTextFormCommandbar GetCommandbar(KnowledgeItemTextFormCommandbarId id)
        {
            switch (id)
            {
                case KnowledgeItemTextFormCommandbarId.Menu:
                    return new KnowledgeItemTextFormCommandbar(toolbarsManager.Toolbars["Menu"]);
                case KnowledgeItemTextFormCommandbarId.SpecialChars:
                    return new KnowledgeItemTextFormCommandbar(toolbarsManager.Toolbars["SpecialChars"]);
                case KnowledgeItemTextFormCommandbarId.Toolbar:
                    return new KnowledgeItemTextFormCommandbar(toolbarsManager.Toolbars["Standard"]);
            }
            return null;
        }

        /// <summary>
        /// Only TextEditor is mapped, and it returns the word processor; any other id yields null.
        /// </summary>
        public Control GetControl(KnowledgeItemTextFormControlId id)
        {
            switch (id)
            {
                case KnowledgeItemTextFormControlId.TextEditor: return wordProcessor;
            }
            return null;
        }
        
        /// <summary>
        /// Hidden from editor browsing, but still public.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ToolbarsManager MainToolbarsManager => toolbarsManager;

        #region IGarvetroEntityDataForm

        /// <summary>
        /// The original item, as opposed to the working copy that the controls edit.
        /// </summary>
        IGarvetroEntity IGarvetroEntityDataForm.OriginalEntity => _originalKnowledgeItem;

        IGarvetroEntity IGarvetroEntityDataForm.WorkingEntity => _workingKnowledgeItem;
        /// <summary>
        /// Returns null, so the form reports no single property descriptor.
        /// </summary>
        IGarvetroPropertyDescriptor IGarvetroEntityDataForm.Property => null;
        #endregion

	    #region IMessageFilter

        /// <summary>
        /// Any mouse-button press in either the client or the non-client area runs
        /// EvaluateMessageFilterMouseDown. Returning false lets every message continue to its
        /// target, so the filter only observes.
        /// </summary>
        bool IMessageFilter.PreFilterMessage(ref Message m)
        {
            switch (m.Msg)
            {
                case (int)WindowMessages.WM_NCLBUTTONDOWN:
                case (int)WindowMessages.WM_NCRBUTTONDOWN:
                case (int)WindowMessages.WM_NCMBUTTONDOWN:
                case (int)WindowMessages.WM_LBUTTONDOWN:
                case (int)WindowMessages.WM_RBUTTONDOWN:
                case (int)WindowMessages.WM_MBUTTONDOWN:
                    EvaluateMessageFilterMouseDown();
                    break;
            }

            return false;
        }
		
		#endregion
    }
}
