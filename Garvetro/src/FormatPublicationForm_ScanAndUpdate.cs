/*
 * Adds a Word file to the publication's document list and tree, and keeps the window's toolbar
 * tools in step with the current state. ScanDocument first checks that the file can be read. If
 * the file is locked and Word is running, it closes a saved copy that is open in Word; otherwise
 * it warns the user and stops. It then adds the document to the collection and builds its node
 * through RefreshDocumentNode, putting the node into mainTree only when _lastResult shows the scan
 * was not cancelled. UpdateFormatButton, UpdateFormatMenuTools and UpdateMruList set the Enabled
 * and Checked states of toolbar tools from the publication, from a selected placeholder entry, or
 * from the MRU settings; the last two switch toolbar events off while they do so.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Gibraltar.Agent;
using Infragistics.Shared;
using Infragistics.Win;
using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win.UltraWinTree;
using Microsoft.Office.Interop.Word;
using ZenlaNia.Garvetro.Citations;
using ZenlaNia.Controls;
using ZenlaNia.Resources;
using ZenlaNia.WordProcessing;
using ZenlaNia.WordProcessing.WinWord;
namespace ZenlaNia.Garvetro.Shell
{
    public partial class FormatPublicationForm : ProjectShellForm
    {
        #region Private Methods

        /// <summary>
        /// Returns the new tree node, or null when the file can't be opened or the scan is
        /// cancelled. A nodeIndex of -1 appends at the end; any other value is used as the same
        /// position in both the document collection and mainTree.Nodes, so the two lists stay
        /// aligned by index.
        /// </summary>
        private UltraTreeNode ScanDocument(string fileName, int nodeIndex)
        {
            Exception ex;
            // TryRead reports a failure through ex rather than throwing, and only the false case
            // needs handling here.
            if (!Path2.TryRead(new FileInfo(fileName), out ex))
            {
                // An IOException is treated as the file being locked. Any other exception is shown
                // to the user with its message and ends the scan.
                if (ex is IOException)
                {
                    // With no running Word there is nothing here that can release the lock, so the
                    // user is told the file is open and the scan stops.
                    if (!WordApplication.IsRunning)
                    {
                        Log.Warning(string.Empty, "FormatPublication > System.IO.IOException > File is opened", Strings.FileIsOpenedMessage);
                        MessageBox.Show(this, Strings.FileIsOpenedMessage, ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return null;
                    }
                    else
                    {
                        // The full path of each open Word document is rebuilt from Path and Name
                        // and compared with fileName, ignoring case. For example, Path "C:\Docs"
                        // and Name "a.docx" give "C:\Docs\a.docx", which matches "c:\docs\a.docx".
                        foreach (Microsoft.Office.Interop.Word.Document wordDocument in WordApplication.Documents)
                        {
                            var filePath = $"{wordDocument.Path}{Path.DirectorySeparatorChar}{wordDocument.Name}";
                            if (string.Compare(filePath, fileName, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                // A saved document can be closed to release the file without
                                // losing work. Closing an unsaved one would drop its edits, so the
                                // scan stops with a warning instead.
                                if (wordDocument.Saved)
                                {
                                    // Missing.Value fills the optional COM arguments of Close,
                                    // leaving Word's defaults in place.
                                    object missing = Missing.Value;
                                    wordDocument.Close(ref missing, ref missing, ref missing);
                                }
                                else
                                {
                                    Log.Warning(string.Empty, "FormatPublication > System.IO.IOException > File is opened in Word", Strings.FileIsOpenedInWordMessage);
                                    MessageBox.Show(this, Strings.FileIsOpenedInWordMessage, ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                    return null;
                                }
                            }

                        }
                    }
                }
                else
                {
                    Log.Error(ex, string.Empty, ex.Message, null);
                    MessageBox.Show(this, ex.Message, ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return null;
                }
            }


            // The document has to be in the collection before RefreshDocumentNode runs, and it is
            // removed again if its scan fails or is cancelled.
            var document = new RawFileFormatCitationDocument(_publication, fileName);

            if (nodeIndex == -1)
                _publication.RawFileFormatCitationDocuments.Add(document);
            else
                _publication.RawFileFormatCitationDocuments.Insert(nodeIndex, document);

            var node = new UltraTreeNode();

            RefreshDocumentNode(document, node);

            // RefreshDocumentNode leaves its outcome in _lastResult. The tree is changed only
            // after this check, so a cancelled scan leaves neither the document nor a node behind.
            if (_lastResult.Cancelled)
            {
                _publication.RawFileFormatCitationDocuments.Remove(document);
                return null;
            }

            if (nodeIndex == -1)
                mainTree.Nodes.Add(node);
            else
                mainTree.Nodes.Insert(nodeIndex, node);

            node.ExpandAll();
            return node;
        }
        /// <summary>
        /// Enables both the FileFormatPublication tool and formatButton only when at least one
        /// document has placeholders. With no documents, or none with placeholders, both are
        /// disabled.
        /// </summary>
        private void UpdateFormatButton()
        {
            var updateButton = false;
            foreach (var document in _publication.RawFileFormatCitationDocuments)
            {
                if (document.RawFileFormatPlaceholders.Any())
                {
                    updateButton = true;
                    break;
                }
            }

            toolbarsManager.Tools["FileFormatPublication"].SharedProps.Enabled = updateButton;
            formatButton.Enabled = updateButton;
        }
        /// <summary>
        /// Toolbar events are turned off before the Checked values are set, so that setting them
        /// does not raise the tools' events. BeginUpdate and EndUpdate batch the changes into one
        /// repaint.
        /// </summary>
        private void UpdateFormatMenuTools(RawFileFormatPlaceholderEntry entry)
        {
            toolbarsManager.EventManager.AllEventsEnabled = false;
            toolbarsManager.BeginUpdate();

            // With no entry, or an entry without a Reference, every format tool is disabled and
            // each state button is unchecked.
            if (entry is null || entry.Reference is null)
            {
                toolbarsManager.Tools["FormatBibCit"].SharedProps.Enabled = false;
                ((StateButtonTool)                  toolbarsManager.Tools["FormatBibCit"]).Checked = false;
                toolbarsManager.Tools["FormatTextCit"].SharedProps.Enabled = false;
                ((StateButtonTool)                  toolbarsManager.Tools["FormatTextCit"]).Checked = false;
                toolbarsManager.Tools["FormatFootCit"].SharedProps.Enabled = false;
                ((StateButtonTool)                  toolbarsManager.Tools["FormatFootCit"]).Checked = false;
                toolbarsManager.Tools["FormatPersonOnly"].SharedProps.Enabled = false;
                ((StateButtonTool)                  toolbarsManager.Tools["FormatPersonOnly"]).Checked = false;
                toolbarsManager.Tools["FormatYearOnly"].SharedProps.Enabled = false;
                ((StateButtonTool)                  toolbarsManager.Tools["FormatYearOnly"]).Checked = false;
                toolbarsManager.Tools["FormatNoPar"].SharedProps.Enabled = false;
                ((StateButtonTool)                  toolbarsManager.Tools["FormatNoPar"]).Checked = false;
                toolbarsManager.Tools["FormatNoBib"].SharedProps.Enabled = false;
                ((StateButtonTool)                  toolbarsManager.Tools["FormatNoBib"]).Checked = false;
                toolbarsManager.Tools["FormatBibOnly"].SharedProps.Enabled = false;
                ((StateButtonTool)                  toolbarsManager.Tools["FormatBibOnly"]).Checked = false;
                toolbarsManager.Tools["FormatPageNumbers"].SharedProps.Enabled = false;
                toolbarsManager.Tools["FormatPrefixSuffix"].SharedProps.Enabled = false;
            }
            else
            {
                // The three rule-set buttons mirror one RuleSetOverride value, so at most one of
                // them is checked. Any other value leaves all three unchecked.
                toolbarsManager.Tools["FormatBibCit"].SharedProps.Enabled = true;
                ((StateButtonTool)                  toolbarsManager.Tools["FormatBibCit"]).Checked = entry.RuleSetOverride == RuleSetOverride.Bibliography;
                toolbarsManager.Tools["FormatTextCit"].SharedProps.Enabled = true;
                ((StateButtonTool)                  toolbarsManager.Tools["FormatTextCit"]).Checked = entry.RuleSetOverride == RuleSetOverride.InText;
                toolbarsManager.Tools["FormatFootCit"].SharedProps.Enabled = true;
                ((StateButtonTool)                  toolbarsManager.Tools["FormatFootCit"]).Checked = entry.RuleSetOverride == RuleSetOverride.Note;
                toolbarsManager.Tools["FormatPersonOnly"].SharedProps.Enabled = true;
                ((StateButtonTool)                  toolbarsManager.Tools["FormatPersonOnly"]).Checked = entry.PersonOnly;
                toolbarsManager.Tools["FormatYearOnly"].SharedProps.Enabled = true;
                ((StateButtonTool)                  toolbarsManager.Tools["FormatYearOnly"]).Checked = entry.YearOnly;
                toolbarsManager.Tools["FormatNoPar"].SharedProps.Enabled = true;
                ((StateButtonTool)                  toolbarsManager.Tools["FormatNoPar"]).Checked = entry.NoPar;
                toolbarsManager.Tools["FormatNoBib"].SharedProps.Enabled = true;
                ((StateButtonTool)                  toolbarsManager.Tools["FormatNoBib"]).Checked = entry.NoBib;
                toolbarsManager.Tools["FormatBibOnly"].SharedProps.Enabled = true;
                ((StateButtonTool)                  toolbarsManager.Tools["FormatBibOnly"]).Checked = entry.BibOnly;
                // PageNumbers and PrefixSuffix are not state buttons here, so they are only
                // enabled, never checked.
                toolbarsManager.Tools["FormatPageNumbers"].SharedProps.Enabled = true;
                toolbarsManager.Tools["FormatPrefixSuffix"].SharedProps.Enabled = true;
            }

            toolbarsManager.EndUpdate();
            toolbarsManager.EventManager.AllEventsEnabled = true;
        }
        /// <summary>
        /// Rebuilds RecentList from the MRU settings. Events are disabled only if they were on, and
        /// the finally block restores them only in that case. A caller that had already turned
        /// events off therefore keeps them off, even if filling the list throws.
        /// </summary>
        private void UpdateMruList()
        {
            var formerIsEnabled = false;
            var list = (ListTool)                        toolbarsManager.Tools["RecentList"];
            try
            {
                if (toolbarsManager.EventManager.AllEventsEnabled)
                {
                    formerIsEnabled = true;
                    toolbarsManager.EventManager.AllEventsEnabled = false;
                }
                list.ListToolItems.Clear();

                // An empty MRU list gets a single placeholder item keyed "empty", and the list is
                // disabled so that item can't be picked.
                if (!Program.Settings.General.FormatPublicationMruFiles.Any())
                {
                    list.ListToolItems.Add("empty", Tools.FormatPublicationForm_FileMruList_Empty.ToToolbarString(true));
                    list.SharedProps.Enabled = false;
                }
                else
                {
                    foreach (var mru in Program.Settings.General.FormatPublicationMruFiles)
                    {
                        // Each item shows the entry's ToString text and keeps the MRU entry itself
                        // in Tag, so a click handler can read the chosen file from the item.
                        var item = list.ListToolItems.Add(string.Empty, mru.ToString(), false);
                        item.Tag = mru;
                    }
                    list.SharedProps.Enabled = true;
                }
            }
            finally
            {
                // Resetting the selection means no recent file appears chosen after the rebuild.
                list.SelectedItemIndex = -1;
                if (formerIsEnabled)
                    toolbarsManager.EventManager.AllEventsEnabled = true;
            }
        }
        #endregion
    }
}
