/*
 * Lets the user edit one knowledge item on a working copy while the original item stays unchanged
 * for preview and for some displayed values. Validating and Validated handlers copy editor text
 * into the working copy, and workingKnowledgeItem_PropertyChanged copies model changes back into
 * the editors and marks the form dirty. Both directions compare strings ordinally and write only
 * on a real difference, so a value that round-trips unchanged does not trigger another update. The
 * form also clears its dirty flag and closes when the original item is removed from the project,
 * and its reference link switches the primary main form to the reference editor.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.UltraWinToolbars;
using ZenlaNia.Garvetro.Metadata;
using ZenlaNia.ApplicationInsights;
using ZenlaNia.Garvetro.Shell.Controls.Editors;
using ZenlaNia.Garvetro.Shell.Controls.Preview;
using ZenlaNia.Collections;
using ZenlaNia.Controls;

namespace ZenlaNia.Garvetro.Shell
{
    public partial class KnowledgeItemFileForm : ProjectShellForm, IGarvetroEntityDataForm
    {
        #region Event Handlers
        /// <summary>
        /// Only a Remove change that carries records and includes the edited original item acts;
        /// every other change type falls through the switch. Exceptions go to telemetry instead of
        /// leaving the handler.
        /// </summary>
        private void ProjectThoughts_CollectionChanged(object sender, CollectionChangedEventArgs<KnowledgeItem> e)
        {
            try
            {
                switch (e.ChangeType)
                {
                    case CollectionChangeType.Remove:
                        if (!e.HasRecords)
                            return;

                        if (e.Records.Any(record => record.Item == _originalKnowledgeItem))
                        {
                            // The dirty flag is cleared before Close, so the form closes with no
                            // pending changes recorded for an item that no longer exists.
                            _dirty = false;
                            Close();
                        }
                        break;
                }
            }
            catch (Exception exception){ Telemetry.TrackException(exception);}
        }
        #endregion
        #region Event Handlers ToolStrip
        /// <summary>
        /// Does nothing when the item has no reference; otherwise it sets the active reference
        /// before switching the workspace, then activates the main form.
        /// </summary>
        private void referenceLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (_originalKnowledgeItem.Reference == null)
                return;

            try
            {
                Cursor = Cursors.WaitCursor;
                ProjectShell.PrimaryMainForm.ActiveReference = _originalKnowledgeItem.Reference;
                ProjectShell.PrimaryMainForm.ActiveWorkspace = MainFormWorkspace.ReferenceEditor;
                Program.ActivateForm(ProjectShell.PrimaryMainForm);
            }
            finally
            {
                // Restored in finally so the wait cursor does not stay if activation throws.
                Cursor = Cursors.Default;
            }
        }
        #endregion
        #region Support for UndoRedo by Action Management
        /// <summary>
        /// Only new items take the address from the editor; for existing items this handler never
        /// writes the address back.
        /// </summary>
        private void addressEditor_Validated(object sender, EventArgs e)
        {
            if (_isNew)
                _workingKnowledgeItem.Address = (LinkedResource)addressEditor.Text;
        }

        /// <summary>
        /// The update type is marked Manual only when the text really differs, so leaving the field
        /// unchanged keeps the existing update type.
        /// </summary>
        private void coreStatementEditor_Validating(object sender, CancelEventArgs e)
        {
            if (!coreStatementEditor.Text.Equals(_workingKnowledgeItem.CoreStatement, StringComparison.Ordinal))
            {
                _workingKnowledgeItem.CoreStatementUpdateType = UpdateType.Manual;
                _workingKnowledgeItem.CoreStatement = coreStatementEditor.Text;
            }
        }

        private void imageDescriptionEditor_Validating(object sender, CancelEventArgs e)
        {
            if (!imageDescriptionEditor.Text.Equals(_workingKnowledgeItem.ImageDescription, StringComparison.Ordinal))
                _workingKnowledgeItem.ImageDescription = imageDescriptionEditor.Text;
        }

        private void groupsEditor_Validating(object sender, CancelEventArgs e)
        {
            // Trailing spaces and semicolons are cut first, e.g. "A;B; " becomes "A;B", so a
            // dangling separator alone does not count as a change.
            groupsEditor.Text = groupsEditor.Text.TrimEnd(new[] { ' ', ';' });
            if (!groupsEditor.Text.Equals(_workingKnowledgeItem.Groups.ToString(), StringComparison.Ordinal))
            {
                // An empty editor clears every group instead of parsing.
                if (string.IsNullOrEmpty(groupsEditor.Text))
                    _workingKnowledgeItem.Groups.Clear();
                else
                {
                    var newGroups = GroupTextParser.Parse(groupsEditor.Text, _workingKnowledgeItem.Project);

                    // Text that differs but parses to the same groups leaves the collection
                    // untouched.
                    if (!newGroups.ToString().Equals(_workingKnowledgeItem.Groups.ToString(), StringComparison.Ordinal))
                    {
                        _workingKnowledgeItem.Groups.ReplaceBy(newGroups);

                        // create uncommited groups
                        foreach (Group group in _workingKnowledgeItem.Groups.ToList().Where(g => !g.IsBound))
                            group.DisplayType = GroupDisplayType.Uncommited;
                    }
                    // Called whether or not the collection was replaced, so the editor is
                    // refreshed after every non-empty change of text.
                    RefreshGroupsEditor();
                }
            }
        }

        /// <summary>
        /// Follows the same trim, clear-or-parse and compare steps as the groups editor, without
        /// marking unbound entries.
        /// </summary>
        private void keywordsEditor_Validating(object sender, CancelEventArgs e)
        {
            keywordsEditor.Text = keywordsEditor.Text.TrimEnd(new[] { ' ', ';' });
            if (!keywordsEditor.Text.Equals(_workingKnowledgeItem.Keywords.ToString(), StringComparison.Ordinal))
            {
                if (string.IsNullOrEmpty(keywordsEditor.Text))
                    _workingKnowledgeItem.Keywords.Clear();
                else
                {
                    var newKeywords = KeywordTextParser.Parse(keywordsEditor.Text, _workingKnowledgeItem.Project);

                    if (!newKeywords.ToString().Equals(_workingKnowledgeItem.Keywords.ToString(), StringComparison.Ordinal))
                        _workingKnowledgeItem.Keywords.ReplaceBy(newKeywords);

                    RefreshKeywordsEditor();
                }
            }
        }

        private void pageRangeEditor_Validating(object sender, CancelEventArgs e)
        {
            // Without a reference the page range is not touched and the editor text is ignored.
            if (_workingKnowledgeItem.Reference == null)
                return;

            // The current range computes the new value from the editor text, and the result is
            // assigned back to the item.
            _workingKnowledgeItem.PageRange = _workingKnowledgeItem.PageRange.Update(pageRangeEditor.Text);
        }

        /// <summary>
        /// Every change, including a reset, sets the dirty flag. A reset refreshes all editors; any
        /// other change refreshes only the editor for the changed property.
        /// </summary>
        private void workingKnowledgeItem_PropertyChanged(KnowledgeItem sender, PropertyChangedEventArgs<KnowledgeItem> e)
        {
            _dirty = true;

            if (e.IsReset)
            {

                if (_workingKnowledgeItem.Reference != null)
                {
                    referenceLabel.Text = _workingKnowledgeItem.Reference.ToString();
                    pageRangeEditor.Text = _workingKnowledgeItem.PageRange.ToString();
                    RefreshPageRangeLabel();
                }

                LocalizeFormText();

                // For an existing item in an Azure project the core statement editor shows the
                // original item's statement, not the working copy's.
                if (!_isNew && Project.ProjectType == ProjectType.AzureProject)
                    coreStatementEditor.Text = _originalKnowledgeItem.CoreStatement;
                else
                {
                    if (!coreStatementEditor.Text.Equals(_workingKnowledgeItem.CoreStatement))
                        coreStatementEditor.Text = _workingKnowledgeItem.CoreStatement;
                }

                // The preview always shows the original item, even while the working copy's
                // address changes.
                previewControl.ShowKnowledgeItemFilePreview(_originalKnowledgeItem);

                imageDescriptionEditor.Text = _workingKnowledgeItem.ImageDescription;
                
                // The address editor is filled only for new items or non-Azure projects; if
                // Resolve returns null, the editor text is set to null.
                if (_isNew || Project.ProjectType != ProjectType.AzureProject)
                    addressEditor.Text = _workingKnowledgeItem.Address.Resolve(true)?.ToString();

                categoriesEditor.Text = _workingKnowledgeItem.Categories.ToString();
                groupsEditor.Text = _workingKnowledgeItem.Groups.ToString();
                keywordsEditor.Text = _workingKnowledgeItem.Keywords.ToString();
            }
            else
            {
                #region Update Controls

                // Form text is localized again because it is refreshed together with the core
                // statement.
                if (e.Property == KnowledgeItemPropertyDescriptor.CoreStatement)
                {
                    LocalizeFormText();

                    if (!_isNew && Project.ProjectType == ProjectType.AzureProject)
                        coreStatementEditor.Text = _originalKnowledgeItem.CoreStatement;
                    else
                    {
                        if (!coreStatementEditor.Text.Equals(_workingKnowledgeItem.CoreStatement))
                            coreStatementEditor.Text = _workingKnowledgeItem.CoreStatement;
                    }
                }
                else if (e.Property == KnowledgeItemPropertyDescriptor.ImageDescription)
                {
                    if (!_workingKnowledgeItem.ImageDescription.Equals(imageDescriptionEditor.Text, StringComparison.Ordinal))
                        imageDescriptionEditor.Text = _workingKnowledgeItem.ImageDescription;
                }

                // Page range controls are refreshed only while the working item has a reference,
                // matching the guard in pageRangeEditor_Validating.
                if (_workingKnowledgeItem.Reference != null)
                {
                    if (e.Property == KnowledgeItemPropertyDescriptor.PageRange)
                    {
                        pageRangeEditor.Text = _workingKnowledgeItem.PageRange.ToString();
                        RefreshPageRangeLabel();
                    }
                }

                if (e.Property == KnowledgeItemPropertyDescriptor.Address)
                {
                    previewControl.ShowKnowledgeItemFilePreview(_originalKnowledgeItem);

                    if (_isNew || Project.ProjectType != ProjectType.AzureProject)
                        addressEditor.Text = _workingKnowledgeItem.Address.Resolve(true)?.ToString();
                }
                else if (e.Property == KnowledgeItemPropertyDescriptor.Categories)
                {
                    var categoryCaptions = _workingKnowledgeItem.Categories.ToString();
                    // The caption string is written to the editor only when it differs, so an
                    // unchanged value leaves the editor text as it is.
                    if (!categoryCaptions.Equals(categoriesEditor.Text, StringComparison.Ordinal))
                        categoriesEditor.Text = categoryCaptions;
                }
                else if (e.Property == KnowledgeItemPropertyDescriptor.Groups)
                {
                    var groupNames = _workingKnowledgeItem.Groups.ToString();
                    if (!groupNames.Equals(groupsEditor.Text, StringComparison.Ordinal))
                        groupsEditor.Text = groupNames;
                }
                else if (e.Property == KnowledgeItemPropertyDescriptor.Keywords)
                {
                    var keywordNames = _workingKnowledgeItem.Keywords.ToString();
                    if (!keywordNames.Equals(keywordsEditor.Text, StringComparison.Ordinal))
                        keywordsEditor.Text = keywordNames;
                }
                #endregion
            }
        }
        #endregion
        #region ProjectShellForm
        /// <summary>
        /// Identifies this form to the add-on hosting infrastructure of ProjectShellForm.
        /// </summary>
        protected override AddOnHostingForm AddOnHostingForm => AddOnHostingForm.KnowledgeItemFileForm;
        #endregion
        #region Public
        /// <summary>
        /// Menu maps to the toolbar keyed "Menu" and Toolbar to the one keyed "Standard"; any other
        /// id returns null. Each call wraps the toolbar in a new commandbar object.
        /// </summary>
        public KnowledgeItemFileFormCommandbar GetCommandbar(KnowledgeItemFileFormCommandbarId id)
        {
            switch (id)
            {
                case KnowledgeItemFileFormCommandbarId.Menu:
                    return new KnowledgeItemFileFormCommandbar(toolbarsManager.Toolbars["Menu"]);
                case KnowledgeItemFileFormCommandbarId.Toolbar:
                    return new KnowledgeItemFileFormCommandbar(toolbarsManager.Toolbars["Standard"]);
                default:
                    return null;
            }
        }
        #endregion
        #region Properties
        /// <summary>
        /// The explicit interface members expose the original and working items; no single property
        /// is in focus, so Property returns null.
        /// </summary>
        IGarvetroEntity IGarvetroEntityDataForm.OriginalEntity => _originalKnowledgeItem;
        IGarvetroEntity IGarvetroEntityDataForm.WorkingEntity => _workingKnowledgeItem;
        IGarvetroPropertyDescriptor IGarvetroEntityDataForm.Property => null;
        #region NoBrowsable
        /// <summary>
        /// Hidden from editor code completion, but still public.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ToolbarsManager MainToolbarsManager => toolbarsManager;
        #endregion
        #endregion
    }
}
