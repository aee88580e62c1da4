/*
 * Backs a Windows Forms window where the user reviews the citation placeholders found in a
 * publication's documents and adjusts them before formatting. PerformFormatChange turns a toolbar
 * command into a change on the selected placeholder entry. After any change it rebuilds that
 * entry's text and reruns the citation-manager refresh, tree and preview. RefreshDocumentNode and
 * RefreshCitationManagerAsync each run a BackgroundWorker while pumping messages on the UI thread.
 * Both then wait on the shared _lastResult field, which each clears before starting, so only one
 * run can be in progress. RefreshCitationStyleList fills the style combo, and RefreshPreviewRtf
 * renders the preview for the current tree selection.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows.Forms;

using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Citations;

using Infragistics.Win.UltraWinTree;
using Infragistics.Win.UltraWinToolbars;


using ZenlaNia.Controls;

using ZenlaNia.Resources;

using Gibraltar.Agent;
using System.Linq;
using System.Windows.Forms.Integration;
using System.Xml;
using ZenlaNia.Garvetro.Shell.Properties;

namespace ZenlaNia.Garvetro.Shell
{
	using Resources = ZenlaNia.Garvetro.Shell.Properties.Resources;

	public partial class FormatPublicationForm : ProjectShellForm
	{
		#region Methods

		/// <summary>
		/// Toggle commands compare the button's Checked state with the entry and write only when
		/// they differ. For example, clicking FormatNoBib while the button is checked and
		/// entry.NoBib is already true leaves hasChange false, so nothing is rebuilt.
		/// </summary>
		private void PerformFormatChange(string formatCommand)
		{
			// Only the first selected node is used. A node with no Tag is ignored.
			if (mainTree.SelectedNodes.Count == 0
				|| mainTree.SelectedNodes[0].Tag == null)
			{
				return;
			}

			RawFileFormatPlaceholderEntry entry;

			// A placeholder node stands for its first sorted entry. In RefreshDocumentNode,
			// placeholder nodes keep the placeholder as Tag even when they have exactly one entry.
			if (mainTree.SelectedNodes[0].Tag is RawFileFormatPlaceholder)
			{
				if (((RawFileFormatPlaceholder)mainTree.SelectedNodes[0].Tag).EntriesSorted.Count == 0)
				{
					return;
				}

				entry = ((RawFileFormatPlaceholder)mainTree.SelectedNodes[0].Tag).EntriesSorted[0];
			}
			else if (mainTree.SelectedNodes[0].Tag is RawFileFormatPlaceholderEntry)
			{
				entry = ((RawFileFormatPlaceholderEntry)mainTree.SelectedNodes[0].Tag);
			}
			else
			{
				// Any other Tag falls through here, such as the RawFileFormatCitationDocument that
				// RefreshDocumentNode puts on document nodes, because there is no entry to format.
				return;
			}

			bool hasChange = false;

			switch (formatCommand)
			{
				// The three format buttons share the single RuleSetOverride field, so checking one
				// replaces any override set by another. Unchecking resets to None only if that
				// button's own override is still current.
				case "FormatBibCit":
					if (((StateButtonTool)toolbarsManager.Tools["FormatBibCit"]).Checked)
					{
						if (entry.RuleSetOverride != RuleSetOverride.BibFormat)
						{
							entry.RuleSetOverride = RuleSetOverride.BibFormat;
							hasChange = true;
						}
					}
					else
					{
						if (entry.RuleSetOverride == RuleSetOverride.BibFormat)
						{
							entry.RuleSetOverride = RuleSetOverride.None;
							hasChange = true;
						}
					}
					break;
				case "FormatTextCit":
					if (((StateButtonTool)toolbarsManager.Tools["FormatTextCit"]).Checked)
					{
						if (entry.RuleSetOverride != RuleSetOverride.InTextFormat)
						{
							entry.RuleSetOverride = RuleSetOverride.InTextFormat;
							hasChange = true;
						}
					}
					else
					{
						if (entry.RuleSetOverride == RuleSetOverride.InTextFormat)
						{
							entry.RuleSetOverride = RuleSetOverride.None;
							hasChange = true;
						}
					}
					break;
				case "FormatFootCit":
					if (((StateButtonTool)toolbarsManager.Tools["FormatFootCit"]).Checked)
					{
						if (entry.RuleSetOverride != RuleSetOverride.FootnoteFormat)
						{
							entry.RuleSetOverride = RuleSetOverride.FootnoteFormat;
							hasChange = true;
						}
					}
					else
					{
						if (entry.RuleSetOverride == RuleSetOverride.FootnoteFormat)
						{
							entry.RuleSetOverride = RuleSetOverride.None;
							hasChange = true;
						}
					}
					break;
				case "FormatPersonOnly":
					if (((StateButtonTool)toolbarsManager.Tools["FormatPersonOnly"]).Checked)
					{
						if (!entry.PersonOnly)
						{
							entry.PersonOnly = true;
							hasChange = true;
						}
					}
					else
					{
						if (entry.PersonOnly)
						{
							entry.PersonOnly = false;
							hasChange = true;
						}
					}
					break;
				case "FormatYearOnly":
					if (((StateButtonTool)toolbarsManager.Tools["FormatYearOnly"]).Checked)
					{
						if (!entry.YearOnly)
						{
							// Checking year-only clears PersonOnly first, so this command never
							// leaves both flags set.
							if (entry.PersonOnly)
							{
								entry.PersonOnly = false;
							}
							entry.YearOnly = true;
							hasChange = true;
						}
					}
					else
					{
						if (entry.YearOnly)
						{
							entry.YearOnly = false;
							hasChange = true;
						}
					}
					break;
				case "FormatNoPar":
					if (((StateButtonTool)toolbarsManager.Tools["FormatNoPar"]).Checked)
					{
						if (!entry.NoPar)
						{
							entry.NoPar = true;
							hasChange = true;
						}
					}
					else
					{
						if (entry.NoPar)
						{
							entry.NoPar = false;
							hasChange = true;
						}
					}
					break;
				case "FormatNoBib":
					if (((StateButtonTool)toolbarsManager.Tools["FormatNoBib"]).Checked)
					{
						if (!entry.NoBib)
						{
							entry.NoBib = true;
							hasChange = true;
						}
					}
					else
					{
						if (entry.NoBib)
						{
							entry.NoBib = false;
							hasChange = true;
						}
					}
					break;
				case "FormatBibOnly":
					if (((StateButtonTool)toolbarsManager.Tools["FormatBibOnly"]).Checked)
					{
						if (!entry.BibOnly)
						{
							entry.BibOnly = true;
							hasChange = true;
						}
					}
					else
					{
						if (entry.BibOnly)
						{
							entry.BibOnly = false;
							hasChange = true;
						}
					}
					break;
				case "FormatPageNumbers":
					// Each dialog is disposed by the using block. The result counts as a change
					// whenever the user presses OK, even if the values typed equal the old ones.
					using (PlaceholderEntryPageNumbersDialog dialog = new PlaceholderEntryPageNumbersDialog(this, entry))
					{
						if (dialog.ShowDialog(this) == DialogResult.OK)
						{
							entry.PageRange = dialog.PageRange;
							hasChange = true;
						}
					}
					break;
				case "FormatPrefixSuffix":
					using (PlaceholderEntryPrefixSuffixDialog dialog = new PlaceholderEntryPrefixSuffixDialog(this, entry))
					{
						if (dialog.ShowDialog(this) == DialogResult.OK)
						{
							entry.Prefix = dialog.Prefix;
							entry.Suffix = dialog.Suffix;
							hasChange = true;
						}
					}
					break;
			}

			// BuildText runs first so that the refresh, tree, preview and scan notification all
			// read the entry's new text.
			if (hasChange)
			{
				entry.BuildText();
				_lastStatusBarDocument = null;
				RefreshCitationManagerAsync();
				UpdateTree();
				UpdatePreview();
				OnPublicationScanned();
			}
		}

		/// <summary>
		/// Runs the refresh on a worker but does not return until it ends. DoEvents keeps the
		/// window painting while user interaction is suspended. The finally block restores the
		/// cursor and interaction and clears _projectReferencesChangePending, even when an error is
		/// rethrown.
		/// </summary>
		private void RefreshCitationManagerAsync()
		{
			// A closed form has no status bar or cursor to update, so nothing runs.
			if (IsDisposed
				|| Disposing)
			{
				return;
			}

			try
			{
				using (BackgroundWorker refreshCitationManagerBackgroundWorker = new BackgroundWorker())
				{
					// Clearing the shared result first means the wait below only ends on this
					// run's result, not on one left over from a document scan.
					_lastResult = null;
					refreshCitationManagerBackgroundWorker.DoWork += refreshCitationManagerBackgroundWorker_DoWork;
					refreshCitationManagerBackgroundWorker.ProgressChanged += refreshCitationManagerBackgroundWorker_ProgressChanged;
					refreshCitationManagerBackgroundWorker.RunWorkerCompleted += refreshCitationManagerBackgroundWorker_RunWorkerCompleted;

					// Progress starts at 0, and the Info panel is swapped for the progress panels
					// while the worker runs.
					mainStatusBar.Panels["Progress"].ProgressBarInfo.Value = 0;
					mainStatusBar.BeginUpdate();
					mainStatusBar.Panels["Info"].Visible = false;
					mainStatusBar.Panels["Progress"].Visible = true;
					mainStatusBar.Panels["ProgressInfo"].Visible = true;
					mainStatusBar.EndUpdate();
					Cursor = Cursors.WaitCursor;
					Program.SuspendUserInteraction();
					refreshCitationManagerBackgroundWorker.RunWorkerAsync();
					Application.DoEvents();
					while (refreshCitationManagerBackgroundWorker.IsBusy)
					{
						Application.DoEvents();
					}

					// Wait until _lastResult is set for this run before reading its Error.
					while (_lastResult == null)
					{
						Thread.Sleep(1);
					}

					if (_lastResult.Error != null)
					{
						Log.Error(_lastResult.Error, string.Empty, _lastResult.Error.Message, null);
						// The worker's exception is logged and rethrown to the caller, and the
						// event handlers are left attached to the worker.
						throw _lastResult.Error;
					}

					refreshCitationManagerBackgroundWorker.DoWork -= refreshCitationManagerBackgroundWorker_DoWork;
					refreshCitationManagerBackgroundWorker.ProgressChanged -= refreshCitationManagerBackgroundWorker_ProgressChanged;
					refreshCitationManagerBackgroundWorker.RunWorkerCompleted -= refreshCitationManagerBackgroundWorker_RunWorkerCompleted;
				}
			}
			finally
			{
				Cursor = Cursors.Default;
				Program.ResumeUserInteraction();
				_projectReferencesChangePending = false;
			}
		}

		/// <summary>
		/// Does nothing for a null style. When the style is not in the known list, the Garvetro
		/// default is selected in the editor instead, but selectedCitationStyle is still what gets
		/// passed to ChangeCitationStyle.
		/// </summary>
		private void RefreshCitationStyleList(CitationStyle selectedCitationStyle)
		{
			if (selectedCitationStyle == null)
			{
				return;
			}

			ComboBoxHelperCollection items = new ComboBoxHelperCollection();
			ComboBoxHelper selectedItem = null;
			ComboBoxHelper defaultItem = null;
			CitationStyle defaultCitationStyle = Program.Engine.CitationStyleManager.GarvetroDefaultCitationStyle;

			// Items are matched against the selected and default styles by Id, not by reference.
			foreach (KnownCitationStyle knownCitationStyle in Program.Engine.CitationStyleManager.KnownCitationStyles)
			{
				ComboBoxHelper item = items.Add(knownCitationStyle, knownCitationStyle.Name);

				if (knownCitationStyle.Id == selectedCitationStyle.Id)
				{
					selectedItem = item;
				}

				if (knownCitationStyle.Id == defaultCitationStyle.Id)
				{
					defaultItem = item;
				}
			}

			if (selectedItem == null
				&& defaultItem != null)
			{
				selectedItem = defaultItem;
			}

			// Sorting happens after the matching item is found; selectedItem still refers to the
			// same item after the sort.
			items.Sort();
			citationStyleEditor.ListItems = items;

			// If neither the selected nor the default style is in the known list, selectedItem is
			// null. Reading its Value then throws, and that error is only logged as a warning.
			try
			{
				_eventsSuspended = true;
				citationStyleEditor.SelectedItem = selectedItem.Value;
				_eventsSuspended = false;
			}
			catch (Exception ex)
			{
				Log.Warning(ex, string.Empty, ex.Message, null);
			}

			// This is a reference comparison, so an equal style held in another instance still
			// goes through ChangeCitationStyle.
			if (selectedCitationStyle != _publication.CitationStyle)
			{
				ChangeCitationStyle(selectedCitationStyle);
			}
		}

		/// <summary>
		/// Scans one document on a worker, then fills documentNode with one child per placeholder
		/// and adds status icons. A failed scan removes the document from the publication and
		/// disposes it before rethrowing. A cancelled scan returns with only the format icon on the
		/// node.
		/// </summary>
		private void RefreshDocumentNode(RawFileFormatCitationDocument document, UltraTreeNode documentNode)
		{
			try
			{
				Cursor = Cursors.WaitCursor;

				using (BackgroundWorker documentBackgroundWorker = new BackgroundWorker())
				{
					_lastResult = null;
					documentBackgroundWorker.DoWork += documentBackgroundWorker_DoWork;
					documentBackgroundWorker.ProgressChanged += documentBackgroundWorker_ProgressChanged;
					documentBackgroundWorker.RunWorkerCompleted += documentBackgroundWorker_RunWorkerCompleted;

					// The name without its extension serves as both the status-bar panel text and
					// the node text.
					string documentFileName = Path.GetFileNameWithoutExtension(document.FileName);

					mainStatusBar.Panels["DocumentName"].Text = documentFileName;
					mainStatusBar.Panels["Progress"].ProgressBarInfo.Value = 0;
					mainStatusBar.BeginUpdate();
					mainStatusBar.Panels["Info"].Visible = false;
					mainStatusBar.Panels["DocumentName"].Visible = true;
					mainStatusBar.Panels["Progress"].Visible = true;
					mainStatusBar.Panels["ProgressInfo"].Visible = true;
					mainStatusBar.EndUpdate();
					cancelledButton.Enabled = false;
					formatButton.Enabled = false;
					// Interaction is suspended with this form passed in, and the overlay panel is
					// disabled through EnableWindow. The finally block re-enables the panel and
					// resumes interaction.
					Program.SuspendUserInteraction(this);
					NativeMethods.EnableWindow(suspendUserInteractionPanel.Handle, false);
					documentBackgroundWorker.RunWorkerAsync(document);

					// The format icon is added while the worker runs, so it always comes first in
					// LeftImages, ahead of any status icon. Unknown formats get the RTF icon.
					switch (document.FileFormat)
					{
						case DocumentFileFormat.OfficeOpenXml:
							documentNode.LeftImages.Add(Control2.ScaleBitmap(Resources.Word));
							break;

						case DocumentFileFormat.OpenOffice:
							documentNode.LeftImages.Add(Control2.ScaleBitmap(Resources.Writer));
							break;

						case DocumentFileFormat.RichTextFormat:
						default:
							documentNode.LeftImages.Add(Control2.ScaleBitmap(Resources.RtfDocument));
							break;
					}

					documentNode.Text = documentFileName;
					documentNode.Tag = document;

					bool documentSucceeded = true;
					Application.DoEvents();

					while (documentBackgroundWorker.IsBusy)
					{
						Application.DoEvents();
					}

					// Wait until _lastResult is set for this scan before reading its Error or
					// Cancelled state.
					while (_lastResult == null)
					{
						Thread.Sleep(1);
					}

					if (_lastResult.Error != null)
					{
						// A document whose scan fails leaves the publication and is disposed before
						// the error is rethrown, so the other documents are formatted as before.
						_publication.RawFileFormatCitationDocuments.Remove(document);
						document.Dispose();

						Log.Error(_lastResult.Error, string.Empty, _lastResult.Error.Message, null);
						throw _lastResult.Error;
					}

					// On cancel the citation manager is not refreshed and no status icon is added.
					if (_lastResult.Cancelled)
					{
						return;
					}

					// _lastResult has already been read by this point. This call clears and reuses
					// the same field for its own worker.
					RefreshCitationManagerAsync();

					// A document with no placeholders gets only the search-failure icon and never
					// a Done or Error icon.
					if (!document.RawFileFormatPlaceholders.Any())
					{
						documentNode.LeftImages.Add(Control2.ScaleBitmap(Resources.OnlineSearchFailure));
					}
					else
					{
						foreach (RawFileFormatPlaceholder placeholder in document.RawFileFormatPlaceholders)
						{
							UltraTreeNode placeholderNode = new UltraTreeNode();
							placeholderNode.Tag = placeholder;

							if (placeholder.StoryRangeType == StoryRangeType.Footnote)
							{
								placeholderNode.LeftImages.Add(Control2.ScaleBitmap(Resources.InsertFootnote));
							}
							else
							{
								placeholderNode.LeftImages.Add(Control2.ScaleBitmap(Resources.InsertPlaceholder));
							}

							documentNode.Nodes.Add(placeholderNode);

							// With one entry, the placeholder shows Done only when that entry has
							// exactly one reference match. Zero or, say, two matches mark it Error
							// and fail the document.
							switch (placeholder.EntriesSorted.Count)
							{
								case 0:
									placeholderNode.LeftImages.Add(Control2.ScaleBitmap(Resources.Error));
									placeholderNode.Text = placeholder.Text;
									placeholderNode.Tag = placeholder;
									documentSucceeded = false;
									break;
								case 1:
									RawFileFormatPlaceholderEntry entry = placeholder.EntriesSorted[0];

									placeholderNode.Text = entry.Text;

									switch (entry.ReferenceMatches.Count)
									{
										case 0:
											placeholderNode.LeftImages.Add(Control2.ScaleBitmap(Resources.Error));
											documentSucceeded = false;
											break;
										case 1:
											placeholderNode.LeftImages.Add(Control2.ScaleBitmap(Resources.Done));
											break;
										default:
											placeholderNode.LeftImages.Add(Control2.ScaleBitmap(Resources.Error));
											documentSucceeded = false;
											break;
									}
									break;

								default:
									// With several entries, each entry gets its own child node
									// tagged with the entry, so PerformFormatChange and the
									// preview can act on it directly.
									placeholderNode.Text = string.Format(Strings.CitationNodeText, placeholder.Text);

									bool placeholderSucceeded = true;

									foreach (RawFileFormatPlaceholderEntry placeholderEntry in placeholder.EntriesSorted)
									{
										UltraTreeNode placeholderEntryNode = new UltraTreeNode();

										if (placeholder.StoryRangeType == StoryRangeType.Footnote)
										{
											placeholderEntryNode.LeftImages.Add(Control2.ScaleBitmap(Resources.InsertFootnote));
										}
										else
										{
											placeholderEntryNode.LeftImages.Add(Control2.ScaleBitmap(Resources.InsertPlaceholder));
										}

										placeholderEntryNode.Text = placeholderEntry.Text;
										placeholderEntryNode.Tag = placeholderEntry;

										switch (placeholderEntry.ReferenceMatches.Count)
										{
											case 0:
												placeholderEntryNode.LeftImages.Add(Control2.ScaleBitmap(Resources.Error));
												placeholderSucceeded = false;
												break;
											case 1:
												placeholderEntryNode.LeftImages.Add(Control2.ScaleBitmap(Resources.Done));
												break;
											default:
												placeholderEntryNode.LeftImages.Add(Control2.ScaleBitmap(Resources.Done));
												placeholderSucceeded = false;
												break;
										}
										placeholderNode.Nodes.Add(placeholderEntryNode);
									}

									// Any entry that does not have exactly one reference match
									// fails the placeholder, and so the whole document.
									if (placeholderSucceeded)
									{
										placeholderNode.LeftImages.Add(Control2.ScaleBitmap(Resources.Done));
									}
									else
									{
										placeholderNode.LeftImages.Add(Control2.ScaleBitmap(Resources.Error));
										documentSucceeded = false;
									}
									break;
							}
						}

						// The document node shows Done only if every placeholder passed.
						if (documentSucceeded)
						{
							documentNode.LeftImages.Add(Control2.ScaleBitmap(Resources.Done));
						}
						else
						{
							documentNode.LeftImages.Add(Control2.ScaleBitmap(Resources.Error));
						}
					}

					documentBackgroundWorker.DoWork -= documentBackgroundWorker_DoWork;
					documentBackgroundWorker.ProgressChanged -= documentBackgroundWorker_ProgressChanged;
					documentBackgroundWorker.RunWorkerCompleted -= documentBackgroundWorker_RunWorkerCompleted;
				}
			}
			finally
			{
				// The cursor, panel and cancel button are restored even after an error or cancel.
				// The format button is set by UpdateFormatButton instead of being enabled
				// directly.
				Cursor = Cursors.Default;
				NativeMethods.EnableWindow(suspendUserInteractionPanel.Handle, true);
				Program.ResumeUserInteraction();
				cancelledButton.Enabled = true;
				UpdateFormatButton();
			}
		}

		/// <summary>
		/// Shows the preview for the selection. A placeholder with several entries passes a null
		/// entry to GetPreviewRtf, and document nodes show nothing.
		/// </summary>
		private void RefreshPreviewRtf()
		{
			if (mainTree.SelectedNodes.Count == 0)
			{
				return;
			}

			RawFileFormatPlaceholder placeholder;
			RawFileFormatPlaceholderEntry entry = null;

			if (mainTree.SelectedNodes[0].Tag is RawFileFormatPlaceholder)
			{
				placeholder = (RawFileFormatPlaceholder)mainTree.SelectedNodes[0].Tag;
				if (placeholder.EntriesSorted.Count == 1)
				{
					entry = placeholder.EntriesSorted[0];
				}
			}
			else if (mainTree.SelectedNodes[0].Tag is RawFileFormatPlaceholderEntry)
			{
				entry = (RawFileFormatPlaceholderEntry)mainTree.SelectedNodes[0].Tag;
				placeholder = entry.RawFileFormatPlaceholder;
			}
			else
			{
				return;
			}

			string rtf = placeholder.GetPreviewRtf(entry, _previewSize);

			// The zoom is read before Rtf is replaced and set again afterwards, so the user's zoom
			// level survives the content change.
			float zoomFactor = previewEditor.ZoomFactor;
			previewEditor.Rtf = rtf;
			previewEditor.ZoomFactor = zoomFactor;
		}
		#endregion
	}
}
