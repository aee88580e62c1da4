/*
 * Handles the toolbar and menu commands, control events and background-worker callbacks of the
 * form that formats a publication. PerformCommand dispatches on the command key to act on the
 * loaded publication, its raw document list and the tree that mirrors that list, then passes the
 * key on to the base class. The mainTree nodes carry their model object in Tag, and most handlers
 * read the first selected node's Tag to decide what to act on. Two background workers share the
 * status bar panels, the _cancelBackgroundWorker flag and _lastResult: one scans a document for
 * placeholders and one formats the publication.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace ZenlaNia.Garvetro.Shell
{
	partial class FormatPublicationForm
	{
		#region Methods

		/// <summary>
		/// Each case ends in either break or return, and the choice matters: break falls through to
		/// base.PerformCommand after the switch, while return leaves early and skips it. Any
		/// exception from a case or from the base call goes to HandlePerformCommandException,
		/// together with the key, tool and list item.
		/// </summary>
		protected override void PerformCommand(string key, Infragistics.Win.UltraWinToolbars.ToolBase tool, Infragistics.Win.UltraWinToolbars.ListToolItem listToolItem, object tag)
		{
			try
			{
				switch (key)
				{
					// Gathers the distinct references behind the bibliography, in-text and
					// footnote citations, in that order, and each reference is kept at its first
					// position. A reference cited both in text and in a footnote is added only
					// once.
					case "CreateFilterWithCitedReferences":
						{
							var references = new System.Collections.Generic.List<Reference>();

							if (_publication   != null && _publication.HasCitations)
							{
								foreach (var citation in _publication.CitationManager.BibliographyCitations)
								{
									var reference = citation.Reference;

									if (reference != null && !references.Contains(reference))
										references.Add(reference);
								}

								foreach (var citation in _publication.CitationManager.InTextCitations)
								{
									var reference = citation.Reference;

									if (reference != null && !references.Contains(reference))
										references.Add(reference);
								}

								foreach (var citation in _publication.CitationManager.FootnoteCitations)
								{
									var reference = citation.Reference;

									if (reference != null && !references.Contains(reference))
										references.Add(reference);
								}
							}

							// The new filter replaces every existing filter on the main form's
							// reference editor. If there is no publication or it has no citations,
							// the list stays empty and an empty cited-references filter is still
							// applied.
							var filter = new ReferenceFilter(references, ReferenceFilterTypeInternal.CitedReferences);
							ProjectShell.PrimaryMainForm.ReferenceEditorFilterSet.Filters.ReplaceBy(new System.Collections.Generic.List<ReferenceFilter> { filter });
						}
						break;

					case "Copy":
						{
							var activeControl = System.Windows.Forms.ControlUtility.GetActiveControlResolved(this) as ZenlaNia.Controls.ITextEditor;
							// With no text editor active, the handler returns, so the base class
							// never sees the Copy key.
							if (activeControl == null)
								return;

							activeControl.Copy();
						}
						break;

					case "EditMoveDown":
						{
							// Only a node whose Tag is a raw document can be moved, so placeholder
							// or entry nodes are ignored here.
							if (mainTree.SelectedNodes.Count == 0 || !(mainTree.SelectedNodes[0].Tag is ZenlaNia.Garvetro.Citations.RawFileFormatCitationDocument))
								return;

							var selectedNode = mainTree.SelectedNodes[0];
							var selectedDocument = (ZenlaNia.Garvetro.Citations.RawFileFormatCitationDocument)mainTree.SelectedNodes[0].Tag;

							// The model collection and the tree node are moved by the same offset
							// so the two orders stay in step. For example, a document at index 2
							// moves to 3 in the collection, and its node moves from position 2 to
							// 3 in the root nodes.
							this._publication.RawFileFormatCitationDocuments.Move(selectedDocument.Index + 1, selectedDocument);
							selectedNode.Reposition(mainTree.Nodes, selectedNode.Index + 1);
							selectedNode.Selected = true;
							UpdatePreview();
						}
						break;

					case "EditMoveUp":
						{
							if (mainTree.SelectedNodes.Count == 0 || !(mainTree.SelectedNodes[0].Tag is ZenlaNia.Garvetro.Citations.RawFileFormatCitationDocument))
								return;

							var selectedNode      = mainTree.SelectedNodes[0];
							var selectedDocument = (ZenlaNia.Garvetro.Citations.RawFileFormatCitationDocument)mainTree.SelectedNodes[0].Tag;

							// Mirrors EditMoveDown with an offset of -1, so a document at index 3
							// goes to 2 in both the collection and the tree.
							this._publication.RawFileFormatCitationDocuments.Move(selectedDocument.Index - 1, selectedDocument);
							selectedNode.Reposition(mainTree.Nodes, selectedNode.Index - 1);
							selectedNode.Selected = true;
							UpdatePreview();
						}
						break;

					case "EditShowReference":
						{
							// Ends with break rather than return, so the key still reaches the
							// base class when no reference is active.
							if (_activeReference == null)
								break;

							ProjectShell.PrimaryMainForm.ActiveReference = _activeReference;
							Program.ActivateForm(ProjectShell.PrimaryMainForm);
						}
						break;

					case "Close":
						Close();
						break;

					case "FileOpenOriginalDocument":
						{
							if (mainTree.SelectedNodes.Count == 0)
								return;

							var selectedNode = mainTree.SelectedNodes[0];
							// The selection may be a placeholder or entry below a document, so the
							// walk climbs parent nodes until it finds the owning raw document.
							while (selectedNode != null && !(selectedNode.Tag is ZenlaNia.Garvetro.Citations.RawFileFormatCitationDocument))
								selectedNode = selectedNode.Parent;

							if (selectedNode == null)
								break;

							var fileName = ((ZenlaNia.Garvetro.Citations.RawFileFormatCitationDocument)selectedNode.Tag).FileName;

							try
							{
								Cursor = Cursors.WaitCursor;
								// Lets the shell open the file with whatever program is registered
								// for it. A failure is reported in a message box, and the finally
								// block restores the cursor either way.
								System.Diagnostics.Process.Start(fileName);
							}
							catch (System.Exception ex)
							{
								MessageBox.Show(this, ex.Message, ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
							}
							finally
							{
								Cursor = Cursors.Default;
							}
						}

						break;

					case "FileAdd":
						{
							string[] fileNames = null;

							using (var fileDialog = new System.Windows.Forms.OpenFileDialog())
							{
								fileDialog.Filter      = ZenlaNia.Resources.FileDialogFilters.FormatPublication;
								fileDialog.Multiselect = true;

								// When the working directory is the configured documents folder,
								// the dialog starts in the user's Personal folder instead.
								if (System.Environment.CurrentDirectory == Program.Engine.DesktopEngineConfiguration.GetFolderPath(GarvetroFolder.DocumentsDirectory))
									fileDialog.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);

								if (fileDialog.ShowDialog(this) == DialogResult.OK)
									fileNames = fileDialog.FileNames;
							}

							// A cancelled dialog leaves fileNames null and ends the command
							// without adding anything.
							if (fileNames == null)
								return;

							try
							{
								Cursor = Cursors.WaitCursor;
								AddFiles(fileNames);
							}
							catch (System.Runtime.InteropServices.COMException ex)
							{
								// A COMException and an XmlException are both logged as warnings
								// and shown as the password-protected-document message. Any other
								// exception shows its own text as an error.
								Gibraltar.Agent.Log.Warning(ex, string.Empty, ex.Message);
								MessageBox.Show(this, ZenlaNia.Resources.Strings.FormattableDocumentIsPasswordProtected, ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
							}
							catch (System.Xml.XmlException ex)
							{
								Gibraltar.Agent.Log.Warning(ex, string.Empty, ex.Message);
								MessageBox.Show(this, ZenlaNia.Resources.Strings.FormattableDocumentIsPasswordProtected, ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
							}
							catch (System.Exception ex)
							{
								MessageBox.Show(this, ex.Message, ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
							}
							finally
							{
								// Runs whether or not AddFiles succeeded, so the format button
								// reflects however many documents were actually added.
								UpdateFormatButton();
								Cursor = Cursors.Default;
								Activate();
							}
						}
						break;

					case "FileFormatPublication":
						FormatPublication();
						break;

					case "RecentList":
						{
							// The recent-file list item carries its IMruFile in Tag.
							var file     = (IMruFile)listToolItem.Tag;

							AddFiles(file);
						}
						break;

					case "FileRemoveDocument":
						try
						{
							if (mainTree.SelectedNodes.Count == 0)
								return;

							if (mainTree.SelectedNodes.Count == 0)
								return;

							// Climbs from the selection to its document node, then makes that node
							// the only selection and the active one.
							var docNode = mainTree.SelectedNodes[0];
							while (docNode != null && !(docNode.Tag is ZenlaNia.Garvetro.Citations.RawFileFormatCitationDocument))
								docNode = docNode.Parent;

							if (docNode != null)
							{
								mainTree.ActiveNode = docNode;
								mainTree.SelectedNodes.Clear();
								docNode.Selected = true;
							}

							// Drops the document from the publication first, then starts
							// refreshing the citation manager before the node leaves the tree. Any
							// failure is only logged, and the finally block still updates the
							// format button.
							_publication.RawFileFormatCitationDocuments.Remove((ZenlaNia.Garvetro.Citations.RawFileFormatCitationDocument)docNode.Tag);
							RefreshCitationManagerAsync();

							docNode.Selected = false;
							mainTree.Nodes.Remove(docNode);
							UpdatePreview();
						}
						catch (System.Exception ex)
						{
							Gibraltar.Agent.Log.Warning(ex, string.Empty, ex.Message);
						}
						finally
						{
							UpdateFormatButton();
						}

						break;

					case "FileRescanDocument":
						{
							if (mainTree.SelectedNodes.Count == 0)
								return;

							var docNode = mainTree.SelectedNodes[0];
							while (docNode != null && !(docNode.Tag is ZenlaNia.Garvetro.Citations.RawFileFormatCitationDocument))
								docNode = docNode.Parent;

							if (docNode != null)
							{
								mainTree.ActiveNode = docNode;
								mainTree.SelectedNodes.Clear();
								docNode.Selected = true;
							}

							try
							{
								// Tree events are switched off and updating is suspended while the
								// node is removed and rebuilt, so mainTree_AfterSelect does not
								// rerun UpdatePreview midway. The finally block turns both back
								// on.
								mainTree.EventManager.AllEventsEnabled = false;
								mainTree.BeginUpdate();

								var fileName = ((ZenlaNia.Garvetro.Citations.RawFileFormatCitationDocument)docNode.Tag).FileName;

								Cursor = Cursors.WaitCursor;

								// The old index is kept so that ScanDocument can rebuild the node
								// in the same position after the old document and node are
								// removed.
								var index = docNode.Index;

								_publication.RawFileFormatCitationDocuments.Remove((ZenlaNia.Garvetro.Citations.RawFileFormatCitationDocument)docNode.Tag);
								mainTree.Nodes.Remove(docNode);

								docNode  = ScanDocument(fileName, index);

								// A null result means no node was rebuilt, so only the preview is
								// refreshed. Otherwise the new node is selected and the
								// scanned-publication step runs.
								if (docNode == null)
								{
									UpdatePreview();
								}
								else
								{
									docNode.Selected = true;
									OnPublicationScanned();
								}
							}
							catch (System.Exception ex)
							{
								MessageBox.Show(this, ex.Message, ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
							}
							finally
							{
								mainTree.EventManager.AllEventsEnabled = true;
								mainTree.EndUpdate();
								UpdateFormatButton();
								UpdatePreview();
								Cursor = Cursors.Default;
							}
						}

						break;

					case "FormatAssignReference":
						{
							if (mainTree.SelectedNodes.Count == 0)
								return;

							ZenlaNia.Garvetro.Citations.RawFileFormatPlaceholder     placeholder     = null;
							ZenlaNia.Garvetro.Citations.RawFileFormatPlaceholderEntry placeholderEntry = null;

							// Works out which entry gets the reference. A selected entry is used
							// directly. A placeholder with no entries leaves placeholderEntry null
							// so a new entry is created later, and one with a single entry reuses
							// it. A placeholder with two or more entries ends the command, because
							// the target is unclear.
							if (mainTree.SelectedNodes[0].Tag is ZenlaNia.Garvetro.Citations.RawFileFormatPlaceholderEntry)
								placeholderEntry = (ZenlaNia.Garvetro.Citations.RawFileFormatPlaceholderEntry)mainTree.SelectedNodes[0].Tag;
							else if (mainTree.SelectedNodes[0].Tag is ZenlaNia.Garvetro.Citations.RawFileFormatPlaceholder)
							{
								placeholder = (ZenlaNia.Garvetro.Citations.RawFileFormatPlaceholder)mainTree.SelectedNodes[0].Tag;

								switch (placeholder.EntriesSorted.Count)
								{
									case 0:
										break;
									case 1:
										placeholderEntry = placeholder.EntriesSorted[0];
										break;

									default:
										return;
								}
							}
							else
								return;

							// Only the first chosen reference is used. An empty or null result
							// ends the command through break.
							var references = ProjectShell.ShowChooseReferenceDialog(this, ChooseReferenceContext.AssignReferenceToPlaceholder);
							if ( references == null || !references.Any() )
								break;

							if (placeholderEntry == null)
							{
								// Reached only for a placeholder that had zero entries, so
								// placeholder is non-null here.
								placeholderEntry = placeholder.AssignEntry(references[0]);
							}
							else
							{
								placeholderEntry.Reference = references[0];
							}

							// Rebuilds the entry's text from its new reference. Clearing
							// _lastStatusBarDocument resets the cached status bar document before
							// the citation manager, tree and preview are refreshed.
							placeholderEntry.BuildText();

							_lastStatusBarDocument = null;

							RefreshCitationManagerAsync();
							UpdateTree();
							UpdatePreview();

							OnPublicationScanned();
						}
						break;

					case "FormatBibCit":
					case "FormatBibOnly":
					case "FormatTextCit":
					case "FormatFootCit":
					case "FormatPersonOnly":
					case "FormatYearOnly":
					case "FormatNoPar":
					case "FormatNoBib":
					case "FormatPageNumbers":
					case "FormatPrefixSuffix":
						// These format keys are handed to PerformFormatChange as they are.
						PerformFormatChange(key);
						break;

					case "FormatIgnoreSequenceNumbers":
						{
							if (this._publication == null)
								break;

							// Toggles the setting on the publication, then mirrors it on the state
							// button while toolbar events are off, so setting Checked does not
							// raise the tool's events.
							this._publication.IgnoreSequenceNumbers = !this._publication.IgnoreSequenceNumbers;

							toolbarsManager.EventManager.AllEventsEnabled = false;
							((Infragistics.Win.UltraWinToolbars.StateButtonTool)toolbarsManager.Tools["FormatIgnoreSequenceNumbers"]).Checked = this._publication.IgnoreSequenceNumbers;
							toolbarsManager.EventManager.AllEventsEnabled = true;

							// Existing documents are rescanned so that the new setting takes
							// effect. Each rescanned node is rebuilt at its index.
							for (var i = mainTree.Nodes.Count - 1; i >= 0; i--)
							{
								mainTree.SelectedNodes.Clear();
								mainTree.Nodes[i].Selected = true;
								base.PerformCommand("FileRescanDocument");
							}

							break;
						}

					case "HelpLiveUpdate":
						Program.CheckForGarvetroUpdate(this, true);
						break;

					case "HelpGarvetroManual":
					case "HelpGarvetroManualShort":
						OnlineLinks.ShowGarvetroOnlineManual(this);
						break;

					case "HelpInfo":
						ProjectShell.ShowAboutDialog(this);
						break;

					case "HelpLicense":
						ProjectShell.ShowLicenseDialog(this);
						break;

					case "HelpGarvetroOnlineSupport":
					case "HelpGarvetroOnlineSupportShort":
						OnlineLinks.ShowGarvetroOnlineSupport(this);
						break;

					case "HelpGarvetroOnlineFeedback":
						OnlineLinks.ShowGarvetroOnlineFeedback(this);
						break;

					case "HelpGarvetroOnlineFAQ":
					case "HelpGarvetroOnlineFAQShort":
						OnlineLinks.ShowGarvetroOnlineFAQ(this);
						break;

					case "HelpGarvetroOnline":
						OnlineLinks.ShowGarvetroOnline(this);
						break;

					case "HelpSetupUSBInstallation":
						var installation = new Installation();
						installation.RunUSBInstallation(this);
						break;

					case "HelpSetupChange":
						Program.Engine.GarvetroSetup.ChangeInstallation();
						break;

					case "HelpSetupRepair":
						Program.Engine.GarvetroSetup.RepairInstallation();
						break;

					case "HelpBuyGarvetro":
						OnlineLinks.BuyGarvetro(this, true);
						break;

					case "EditCitationStyles":
						ProjectShell.ShowCitationStyleListDialog(this, true);
						break;

					case "ChangeCitationStyle":
						ProjectShell.ShowCitationStyleListDialog(this, false);
						break;

					case "CitationStyleList":
						// Changes the project's citation style to the style the list item carries,
						// then makes the editor show the same item if it does not already.
						Project.ProjectUserSettings.ChangeCitationStyle(listToolItem.Tag as ZenlaNia.Garvetro.Citations.KnownCitationStyle);

						if (citationStyleEditor.SelectedItem != listToolItem.Tag)
							citationStyleEditor.SelectedItem = listToolItem.Tag;

						break;

					case "ShowPublicationAssistant":
						ProjectShell.ShowPublicationAssistant();
						break;

					case "ViewPreviewSmall":
						// The three preview sizes are 200, 400 and 800, and the preview RTF is
						// rebuilt after each change.
						_previewSize = 200;
						RefreshPreviewRtf();
						break;

					case "ViewPreviewDefault":
						_previewSize = 400;
						RefreshPreviewRtf();
						break;

					case "ViewPreviewLarge":
						_previewSize = 800;
						RefreshPreviewRtf();
						break;

					case "WindowList":
						ProjectShell.ActivateWindowListForm(this, listToolItem);
						break;

					default:
						// An unknown key is still passed to the base class after the handler runs.
						HandlePerformCommandException(null, key, tool, listToolItem);
						break;
				}
				base.PerformCommand(key, tool, listToolItem, tag);
			}
			catch (Exception ex)
			{
				HandlePerformCommandException(ex, key, tool, listToolItem);
			}
		}

		private void assignReferenceButton_Click(object sender, EventArgs e)
		{
			base.PerformCommand("FormatAssignReference");
		}

		private void cancelledButton_Click(object sender, EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Once a citation style change finishes, the citation manager, tree, preview and preview
		/// RTF are refreshed and the scanned-publication step runs again.
		/// </summary>
		private void CitationStyle_ChangeComplete(object sender, EventArgs e)
		{
			RefreshCitationManagerAsync();
			UpdateTree();
			UpdatePreview();
			RefreshPreviewRtf();

			OnPublicationScanned();
		}

		private void citationStyleEditor_AutoCompleted(object sender, EventArgs e)
		{
			// Does nothing while events are suspended, or when either the publication's current
			// style or the editor's selection is null.
			if (_eventsSuspended)
				return;

			if (_publication.CitationStyle != null && citationStyleEditor.SelectedItem != null)
			{
				var knownCitationStyle = (ZenlaNia.Garvetro.Citations.KnownCitationStyle)citationStyleEditor.SelectedItem;
				// Waits on the style lookup's Result before ChangeCitationStyle is called.
				ChangeCitationStyle(Program.Engine.CitationStyleManager.GetAsync(knownCitationStyle).Result);
			}
		}

		private void citationStyleEditor_MouseUp(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right)
				toolbarsManager.ShowPopup("StandardContextMenu");
		}

		private void citationStyleLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			// The style chosen in the list dialog is passed to RefreshCitationStyleList.
			RefreshCitationStyleList(ProjectShell.ShowCitationStyleListDialog(this, false));
		}

		private void displayCollection_ListChanged(object sender, System.ComponentModel.ListChangedEventArgs e)
		{
			if (mainTree.SelectedNodes.Count == 0 || mainTree.SelectedNodes[0].Tag == null)
				return;

			// Reacts only when an item's Checked property changes. Additions, removals and other
			// property changes are ignored.
			if (e.ListChangedType != System.ComponentModel.ListChangedType.ItemChanged || e.PropertyDescriptor.Name != "Checked")
				return;
			
			var displayItem      = _displayCollection[e.NewIndex];
			var placeholder      = mainTree.SelectedNodes[0].Tag as ZenlaNia.Garvetro.Citations.RawFileFormatPlaceholder;
			ZenlaNia.Garvetro.Citations.RawFileFormatPlaceholderEntry placeholderEntry = null;
			
			// Finds the entry to update. A selected entry is used as it is. A placeholder with no
			// entries gets a new entry only when the item was checked, and unchecking there does
			// nothing. Otherwise the placeholder's first sorted entry is used.
			if (placeholder == null)
			{
				placeholderEntry = mainTree.SelectedNodes[0].Tag as ZenlaNia.Garvetro.Citations.RawFileFormatPlaceholderEntry;
				if (placeholderEntry == null)
					return;
			}
			else if (placeholder.EntriesSorted.Count == 0)
			{
				if (!displayItem.Checked)
					return;
				placeholderEntry = placeholder.AssignEntry(displayItem.Reference);
			}
			else
				placeholderEntry = placeholder.EntriesSorted[0];
			
			if (displayItem.Checked)
			{
				placeholderEntry.Reference = displayItem.Reference;
				placeholderEntry.BuildText();
				
				_lastStatusBarDocument = null;
				
				RefreshCitationManagerAsync();
				UpdateTree();
				UpdatePreview();
				
				OnPublicationScanned();
			}
			else
			{
				// On uncheck, an entry assigned by hand is removed from its placeholder. An entry
				// found by scanning keeps its place but loses its reference and has its text
				// rebuilt.
				if (placeholderEntry.IsManuallyAssigned)
				{
					placeholderEntry.RawFileFormatPlaceholder.RemoveAssignedEntry();
				}
				else
				{
					placeholderEntry.Reference = null;
					placeholderEntry.BuildText();
				}
				
				_lastStatusBarDocument = null;
				
				RefreshCitationManagerAsync();
				UpdateTree();
				UpdatePreview();
				
				OnPublicationScanned();
			}
		}

		private void documentBackgroundWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
		{
			var worker = (System.ComponentModel.BackgroundWorker)sender;

			mainStatusBar.BeginUpdate();
			
			// After a scan, the document name, progress, cancel and progress info panels are
			// hidden and the plain Info panel is shown again.
			mainStatusBar.Panels["DocumentName"].Visible  = false;
			mainStatusBar.Panels["Progress"].Visible      = false;
			mainStatusBar.Panels["CancelButton"].Visible  = false;
			mainStatusBar.Panels["ProgressInfo"].Visible  = false;
			mainStatusBar.Panels["Info"].Visible          = true;

			mainStatusBar.EndUpdate();

			// Clears the cancel request so the next run starts fresh, and stores the completion
			// arguments in _lastResult for the code that started the worker.
			_cancelBackgroundWorker = false;
			_lastResult             = e;
		}

		private void documentBackgroundWorker_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
		{
			// A percentage of -1 is skipped, so such a report changes nothing in the status bar.
			if (e.ProgressPercentage == -1)
				return;

			var backgroundWorker = (System.ComponentModel.BackgroundWorker)sender;

			// The cancel button is shown only while the worker supports cancellation and no
			// cancellation is already pending.
			mainStatusBar.Panels["CancelButton"].Visible = backgroundWorker.WorkerSupportsCancellation && !backgroundWorker.CancellationPending;

			// Cancellation flows in steps: the status bar button only sets
			// _cancelBackgroundWorker, the next progress report turns that flag into CancelAsync,
			// and DoWork then checks CancellationPending.
			if (backgroundWorker.WorkerSupportsCancellation && _cancelBackgroundWorker)
				backgroundWorker.CancelAsync();

			if (!backgroundWorker.CancellationPending)
			{
				// Values above 100 are capped, so a report of 130 shows as 100.
				mainStatusBar.Panels["Progress"].ProgressBarInfo.Value = System.Math.Min(e.ProgressPercentage, 100);
				if (e.UserState != null)
					mainStatusBar.Panels["ProgressInfo"].Text = e.UserState.ToString();
				mainStatusBar.Refresh();
			}
		}

		private void documentBackgroundWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
		{
			var worker   = (System.ComponentModel.BackgroundWorker)sender;
			var document = (ZenlaNia.Garvetro.Citations.RawFileFormatCitationDocument)e.Argument;

			if (ZenlaNia.Environment.VerboseLogging)
				Gibraltar.Agent.Log.Verbose(string.Empty, "FormatPublication > Starting formatting process", "documentBackgroundWorker_DoWork: {0}", document.FileName);
			
			// Searches the document for placeholders against the project's references, with the
			// worker passed along. If cancellation was requested by the end, e.Cancel is set so
			// the completed handler sees the result as cancelled.
			document.FindPlaceholders(Project.References, worker);

			if (worker.CancellationPending)
				e.Cancel = true;
		}

		private void formatBackgroundWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
		{
			var worker = (System.ComponentModel.BackgroundWorker)sender;

			mainStatusBar.BeginUpdate();

			// The format worker shows no document name or cancel panel, so only the progress
			// panels are hidden before Info is shown.
			mainStatusBar.Panels["Progress"].Visible     = false;
			mainStatusBar.Panels["ProgressInfo"].Visible = false;
			mainStatusBar.Panels["Info"].Visible         = true;

			mainStatusBar.EndUpdate();

			_lastResult = e;
		}

		private void formatBackgroundWorker_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
		{
			if (e.ProgressPercentage == -1)
				return;
			
			// Uses the same -1 skip and cap at 100 as the document worker, but has no cancellation
			// handling.
			mainStatusBar.Panels["Progress"].ProgressBarInfo.Value = System.Math.Min(e.ProgressPercentage, 100);
			if (e.UserState != null)
				mainStatusBar.Panels["ProgressInfo"].Text = e.UserState.ToString();
			mainStatusBar.Refresh();
		}

		private void formatBackgroundWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
		{
			var worker = (System.ComponentModel.BackgroundWorker)sender;

			// Formats the publication on the worker thread, with the worker passed along.
			_publication.Format(worker);
		}

		private void formatButton_Click(object sender, EventArgs e)
		{
			base.PerformCommand("FileFormatPublication");
		}

		private void mainStatusBar_ButtonClick(object sender, Infragistics.Win.UltraWinStatusBar.PanelEventArgs e)
		{
			switch (e.Panel.Key)
			{
				case "CancelButton":
					// Only sets the flag. The running document worker acts on it at its next
					// progress report.
					_cancelBackgroundWorker = true;
					break;
			}
		}

		private void mainTree_AfterSelect(object sender, Infragistics.Win.UltraWinTree.SelectEventArgs e)
		{
			// Every selection change refreshes the preview, which is why FileRescanDocument turns
			// tree events off while it rebuilds nodes.
			UpdatePreview();
		}

		#endregion
	}
}
