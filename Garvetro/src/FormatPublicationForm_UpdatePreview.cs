/*
 * Keeps the publication-formatting window's preview, reference list, help box, toolbar, status bar
 * and tree icons in step with the tree selection. UpdatePreview reads the first selected tree node
 * and branches on its Tag type: document, placeholder or placeholder entry. From that it fills the
 * preview editor with RTF, loads matching references into _displayReferences and sets
 * _activeReference, which UpdateToolbars later reads to enable the show-reference tool. The status
 * bar summary is recounted only when the selected document differs from _lastStatusBarDocument.
 * UpdateTree reorders entry nodes to follow each placeholder's sorted entries and marks every tree
 * level Done or Error.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Gibraltar.Agent;
using ZenlaNia.Collections;
using ZenlaNia.Controls;
using ZenlaNia.Garvetro.Citations;
using ZenlaNia.Garvetro.Shell.Controls.Help;
using ZenlaNia.Garvetro.Shell.Properties;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win.UltraWinTree;

namespace ZenlaNia.Garvetro.Shell
{
	public partial class FormatPublicationForm : ProjectShellForm
	{
		#region Methods

		/// <summary>
		/// Rebuilds the preview area for the current tree selection; every branch sets
		/// _activeReference, or leaves it as set by an earlier branch, so UpdateToolbars sees the
		/// reference that belongs to the selection.
		/// </summary>
		void UpdatePreview()
		{
			#region Try

			try
			{
				// Both update suspensions are undone in the finally block, so an exception partway
				// through does not leave the form or toolbars frozen.
				ControlUtility.BeginUpdate(this);

				toolbarsManager.BeginUpdate();

				var document = default(RawFileFormatCitationDocument);
				// The zoom is captured before Text or Rtf is replaced and is reapplied after each
				// replacement, so the user's zoom carries across selections.
				var currentZoomFactor = previewEditor.ZoomFactor;

				// With no selection, or a node without a Tag, everything is cleared and all
				// document tools are disabled.
				if (mainTree.SelectedNodes.Count == 0 || mainTree.SelectedNodes[0].Tag == null)
				{
					horizontalSplitContainer.Panel2Collapsed = true;

					previewEditor.Text = String.Empty;
					previewEditor.ZoomFactor = currentZoomFactor;

					// Only this branch empties the reference list; the entry branches below
					// replace its contents instead.
					_displayReferences.Clear();

					document = null;

					helpBox.ShowHelp(HelpContext.FormatPublication_DocumentSelected_NothingToSee, true);

					toolbarsManager.Tools["FileRemoveDocument"].SharedProps.Enabled = false;
					toolbarsManager.Tools["FileRescanDocument"].SharedProps.Enabled = false;
					toolbarsManager.Tools["FileOpenOriginalDocument"].SharedProps.Enabled = false;

					toolbarsManager.Tools["EditMoveDown"].SharedProps.Enabled = false;
					toolbarsManager.Tools["EditMoveUp"].SharedProps.Enabled = false;

					toolbarsManager.Tools["FormatAssignReference"].SharedProps.Enabled = false;

					UpdateFormatMenuTools(null);
					_activeReference = null;
				}
				else
				{
					var selectedNode = mainTree.SelectedNodes[0];

					if (selectedNode.Tag is RawFileFormatCitationDocument)
					{
						horizontalSplitContainer.Panel2Collapsed = true;

						previewEditor.Text = String.Empty;
						previewEditor.ZoomFactor = currentZoomFactor;

						document = (RawFileFormatCitationDocument)selectedNode.Tag;

						if (document.RawFileFormatPlaceholders.Any() == false)
						{
							helpBox.ShowHelp(HelpContext.FormatPublication_DocumentSelected_DocumentWithoutCitations, true);
						}
						else
						{
							helpBox.ShowHelp(HelpContext.FormatPublication_DocumentSelected_ReplacementNecessary, true);
						}

						toolbarsManager.Tools["FileRemoveDocument"].SharedProps.Enabled = true;
						toolbarsManager.Tools["FileRescanDocument"].SharedProps.Enabled = true;
						toolbarsManager.Tools["FileOpenOriginalDocument"].SharedProps.Enabled = true;

						// The move tools compare the node index against the top-level node count.
						// With three root nodes, index 2 disables Move Down and index 0 disables
						// Move Up.
						toolbarsManager.Tools["EditMoveDown"].SharedProps.Enabled = (mainTree.SelectedNodes[0].Index < mainTree.Nodes.Count - 1);
						toolbarsManager.Tools["EditMoveUp"].SharedProps.Enabled = (mainTree.SelectedNodes[0].Index > 0);

						toolbarsManager.Tools["FormatAssignReference"].SharedProps.Enabled = false;

						UpdateFormatMenuTools(null);
						_activeReference = null;
					}
					else
					{
						RawFileFormatPlaceholder placeholder = null;
						RawFileFormatPlaceholderEntry entry = null;

						if (selectedNode.Tag is RawFileFormatPlaceholder)
						{
							placeholder = (RawFileFormatPlaceholder)mainTree.SelectedNodes[0].Tag;
							document = placeholder.RawFileFormatCitationDocument;

							// For a single entry, entry is set so the entry block below runs as if
							// that entry node had been selected. With zero entries, the preview
							// and the no-references panel are shown. With several entries, the
							// lower panel collapses and the user is asked to pick one.
							switch (placeholder.EntriesSorted.Count)
							{
								case 0:
									previewEditor.Rtf = placeholder.GetPreviewRtf(null, _previewSize);
									previewEditor.ZoomFactor = currentZoomFactor;
									helpBox.ShowHelp(HelpContext.FormatPublication_DoubleClickToActivate_Empty, true);
									horizontalSplitContainer.Panel2Collapsed = false;
									// The splitter is clamped so the lower panel keeps at least
									// ScaleX(80) of height. For example, if the height is 500 and
									// ScaleX(80) yields 80, the distance becomes at most 420.
									horizontalSplitContainer.SplitterDistance = Math.Min(horizontalSplitContainer.SplitterDistance, horizontalSplitContainer.Height - Control2.ScaleX(80));
									foundReferencesPanel.Visible = false;
									noReferencesFoundPanel.Visible = true;

									_activeReference = null;

									break;
								case 1:
									horizontalSplitContainer.Panel2Collapsed = false;
									entry = placeholder.EntriesSorted[0];
									break;
								default:
									horizontalSplitContainer.Panel2Collapsed = true;
									previewEditor.Rtf = placeholder.GetPreviewRtf(null, _previewSize);
									previewEditor.ZoomFactor = currentZoomFactor;
									helpBox.ShowHelp(HelpContext.FormatPublication_DoubleClickToActivate_SelectEntry, true);
									_activeReference = null;
									break;
							}
						}
						else if (selectedNode.Tag is RawFileFormatPlaceholderEntry)
						{
							entry = (RawFileFormatPlaceholderEntry)mainTree.SelectedNodes[0].Tag;
							placeholder = entry.RawFileFormatPlaceholder;
							horizontalSplitContainer.Panel2Collapsed = false;
							document = placeholder.RawFileFormatCitationDocument;
						}
						else
						{
							// A Tag of any other type is handled like an empty selection, except
							// that the file tools below stay enabled.
							previewEditor.Text = String.Empty;

							previewEditor.ZoomFactor = currentZoomFactor;

							horizontalSplitContainer.Panel2Collapsed = true;
							document = null;
							helpBox.ShowHelp(HelpContext.FormatPublication_DocumentSelected_NothingToSee, true);
							_activeReference = null;
						}

						#region Entry
						// This block is reached for an entry node, or for a placeholder that has
						// exactly one entry.
						if (entry != null)
						{
							previewEditor.Text = string.Empty;

							previewEditor.Rtf = placeholder.GetPreviewRtf(entry, _previewSize);
							previewEditor.ZoomFactor = currentZoomFactor;

							// The branch depends on how many references the search matched for
							// this entry, and then on whether entry.Reference is already set.
							switch (entry.ReferenceMatches.Count)
							{
								#region Zero Possible References
								case 0: // 0 references found with search
									// A reference chosen by hand is shown as the only row, with
									// its Checked flag ticked.
									if (entry.Reference != null) // but one  was selected manually
									{
										if (noReferencesFoundPanel.Visible)
										{
											noReferencesFoundPanel.Visible = false;
											foundReferencesPanel.Visible = true;
										}

										#region One Manually Selected Reference

										var reference = entry.Reference;
										_activeReference = reference;

										_displayReferences.ReplaceBy(new List<Reference>(new[] { reference }));

										// This looks up the row wrapping the reference in
										// _displayCollection, which is expected to reflect the
										// ReplaceBy call just made.
										var item = _displayCollection.FirstOrDefault(i => i.Reference == reference);
										item.Checked = true;

										horizontalSplitContainer.SplitterDistance = Math.Min(horizontalSplitContainer.SplitterDistance, horizontalSplitContainer.Height - Control2.ScaleX(80));

										// Only the help text differs between a manually assigned
										// reference and one that is selected but not assigned.
										if (entry.IsManuallyAssigned)
										{
											helpBox.ShowHelp(HelpContext.FormatPublication_DoubleClickToActivate_SelectedManuallyAndAssigned, true);
											break;
										}
										else
										{
											helpBox.ShowHelp(HelpContext.FormatPublication_DoubleClickToActivate_SelectedManuallyAndNotAssigned, true);
											break;
										}
										#endregion
									}
									else
									{
										// With no match and no chosen reference, the
										// found-references panel is swapped for the empty-result
										// panel.
										foundReferencesPanel.Visible = false;
										noReferencesFoundPanel.Visible = true;

										helpBox.ShowHelp(HelpContext.FormatPublication_DoubleClickToActivate_NoReferenceMatched, true);
										_activeReference = null;
										break;
									}
								#endregion
								#region One Possible References
								// A single match becomes the active reference automatically. The
								// Checked column is hidden because there is nothing to choose
								// between.
								case 1: // 1 references found
									if (noReferencesFoundPanel.Visible)
									{
										noReferencesFoundPanel.Visible = false;
										foundReferencesPanel.Visible = true;
									}

									var references = entry.ReferenceMatches.Cast<Reference>();
									_activeReference = references.First();

									_displayReferences.ReplaceBy(references);
									referenceGrid.DisplayLayout.Bands[0].Columns["Checked"].Hidden = true;

									horizontalSplitContainer.SplitterDistance = Math.Min(horizontalSplitContainer.SplitterDistance, horizontalSplitContainer.Height - Control2.ScaleX(80));
									helpBox.ShowHelp(HelpContext.FormatPublication_DoubleClickToActivate_OneReferenceMatched, true);
									break;
								#endregion
								#region Two and more Possible References
								// With two or more matches, the Checked column is shown. If
								// nothing is chosen yet, every match is listed and the lower panel
								// keeps ScaleX(130) rather than ScaleX(80) for the longer list.
								// Otherwise only the chosen reference is listed and ticked.
								default:
									if (noReferencesFoundPanel.Visible)
									{
										noReferencesFoundPanel.Visible = false;
										foundReferencesPanel.Visible = true;
									}

									if (entry.Reference == null)
									{
										_activeReference = null;
										var referenceList = entry.ReferenceMatches.Cast<Reference>();

										_displayReferences.ReplaceBy(referenceList);
										referenceGrid.DisplayLayout.Bands[0].Columns["Checked"].Hidden = false;

										horizontalSplitContainer.SplitterDistance = Math.Min(horizontalSplitContainer.SplitterDistance, horizontalSplitContainer.Height - Control2.ScaleX(130));
										helpBox.ShowHelp(HelpContext.FormatPublication_DoubleClickToActivate_SelectOne, true);
									}
									else
									{
										var reference = entry.Reference;
										_activeReference = reference;

										_displayReferences.ReplaceBy(new List<Reference>(new[] { reference }));
										referenceGrid.DisplayLayout.Bands[0].Columns["Checked"].Hidden = false;

										var item = _displayCollection.FirstOrDefault(i => i.Reference == reference);
										item.Checked = true;

										horizontalSplitContainer.SplitterDistance = Math.Min(horizontalSplitContainer.SplitterDistance, horizontalSplitContainer.Height - Control2.ScaleX(80));
										helpBox.ShowHelp(HelpContext.FormatPublication_DoubleClickToActivate_SelectMatching, true);
									}
									break;
								#endregion
							}
						}
						#endregion

						// Moving is only allowed on top-level document nodes, so it is disabled
						// here. Assigning a reference needs an entry.
						toolbarsManager.Tools["EditMoveDown"].SharedProps.Enabled = false;
						toolbarsManager.Tools["EditMoveUp"].SharedProps.Enabled = false;
						toolbarsManager.Tools["FileRemoveDocument"].SharedProps.Enabled = true;
						toolbarsManager.Tools["FileRescanDocument"].SharedProps.Enabled = true;
						toolbarsManager.Tools["FileOpenOriginalDocument"].SharedProps.Enabled = true;
						toolbarsManager.Tools["FormatAssignReference"].SharedProps.Enabled = (entry != null);
						UpdateFormatMenuTools(entry);
					}
				}

				#region StatusBar

				// The counts are recalculated only when the selected document changes. Moving
				// between placeholders of the same document keeps the existing status text.
				if (document != _lastStatusBarDocument)
				{
					_lastStatusBarDocument = document;

					if (_lastStatusBarDocument == null)
					{
						mainStatusBar.Panels["Info"].Visible = false;
					}
					else
					{
						var totalEntryCount = 0;
						var totalEntryProblemCount = 0;

						// Entries are summed across placeholders, but problems count placeholders
						// that are not ready. Placeholders with 3 and 2 entries, one of them not
						// ready, give 5 entries and 1 problem.
						foreach (var unformattedCitation in _lastStatusBarDocument.RawFileFormatPlaceholders)
						{
							totalEntryCount += unformattedCitation.EntriesSorted.Count;

							if (unformattedCitation.IsReady == false)
							{
								totalEntryProblemCount++;
							}
						}

						var fileName = Path.GetFileNameWithoutExtension(_lastStatusBarDocument.FileName);

						// The message depends on the counts: one variant for no entries, one for
						// no problems, and one that reports the number of problems.
						if (totalEntryCount == 0)
						{
							mainStatusBar.Panels["Info"].Text = StringUtility.FormatString(Resources.Strings.FormatPublicationDocumentStatusBar_ZeroEntries, fileName);
						}
						else if (totalEntryProblemCount == 0)
						{
							mainStatusBar.Panels["Info"].Text = StringUtility.FormatSmart(Resources.Strings.FormatPublicationDocumentStatusBar_ZeroProblems_Smart, fileName, totalEntryCount);
						}
						else
						{
							mainStatusBar.Panels["Info"].Text = StringUtility.FormatSmart(Resources.Strings.FormatPublicationDocumentStatusBar_Smart, fileName, totalEntryCount, totalEntryProblemCount);
						}

						mainStatusBar.Panels["Info"].Visible = true;
					}
				}

				#endregion
			}
			finally
			{
				// The updates end in the reverse order of the BeginUpdate calls at the top.
				toolbarsManager.EndUpdate();
				ControlUtility.EndUpdate(this);
			}

			#endregion
		}

		/// <summary>
		/// Failures are logged as warnings rather than thrown, so base.UpdateToolbars still runs.
		/// </summary>
		protected override void UpdateToolbars()
		{
			try
			{
				// Copy is enabled only when the resolved active control is an ITextEditor that
				// reports CanCopy.
				var editor = ControlUtility.GetActiveControlResolved(this) as ITextEditor;

				toolbarsManager.Tools["Copy"].SharedProps.Enabled = (editor != null && editor.CanCopy);

				toolbarsManager.Tools["EditShowReference"].SharedProps.Enabled = (_activeReference != null);
				toolbarsManager.Tools["CreateFilterWithCitedReferences"].SharedProps.Enabled = (_publication != null && _publication.HasCitations);
			}
			catch (Exception exception)
			{
				Log.Warning(exception, string.Empty, exception.Message, null);
			}

			base.UpdateToolbars();
		}

		/// <summary>
		/// Walks root, second-level and third-level nodes and sets icon slot 1 to Done or Error. A
		/// parent shows Done only when every node it evaluates beneath it is Done.
		/// </summary>
		void UpdateTree()
		{
			mainTree.BeginUpdate();

			foreach (var rootNode in mainTree.Nodes)
			{
				var allAreReady = true;

				foreach (var documentNode in rootNode.Nodes)
				{
					if (documentNode.HasNodes)
					{
						var allEntriesAreReady = true;

						foreach (var placeholderNode in documentNode.Nodes)
						{
							var entry = (RawFileFormatPlaceholderEntry)placeholderNode.Tag;
							// Reposition can move the active node, so whether it was active is
							// recorded first and the active, selected state is restored
							// afterwards.
							var isActive = (mainTree.ActiveNode == placeholderNode);
							// The node is placed at its entry's index in the placeholder's
							// EntriesSorted, so the tree order follows the sorted order.
							placeholderNode.Reposition(documentNode.Nodes, entry.RawFileFormatPlaceholder.EntriesSorted.IndexOf(entry));

							if (isActive)
							{
								mainTree.ActiveNode = placeholderNode;
								mainTree.ActiveNode.Selected = true;
							}

							placeholderNode.Text = entry.Text;

							// An entry counts as ready only when it has a Reference.
							if (entry.Reference == null)
							{
								placeholderNode.LeftImages[1] = Properties.Resources.Error;
								allEntriesAreReady = false;
							}
							else
							{
								placeholderNode.LeftImages[1] = Properties.Resources.Done;
							}
						}

						if (allEntriesAreReady)
						{
							documentNode.LeftImages[1] = Properties.Resources.Done;
						}
						else
						{
							documentNode.LeftImages[1] = Properties.Resources.Error;
							allAreReady = false;
						}
					}
					else
					{
						// A second-level node without children carries either an entry, whose
						// placeholder is then used, or the placeholder itself.
						var citation = default(RawFileFormatPlaceholder);

						if (documentNode.Tag is RawFileFormatPlaceholderEntry)
						{
							citation = ((RawFileFormatPlaceholderEntry)documentNode.Tag).RawFileFormatPlaceholder;
						}
						else
						{
							citation = (RawFileFormatPlaceholder)documentNode.Tag;
						}

						// A placeholder without entries shows its own text and is always marked
						// Error.
						if (citation.EntriesSorted.Any() == false)
						{
							documentNode.Text = citation.Text;
							documentNode.LeftImages[1] = Properties.Resources.Error;
							allAreReady = false;
						}
						else
						{
							// Otherwise the node shows the first sorted entry's text, and its icon
							// follows the placeholder's IsReady flag.
							documentNode.Text = citation.EntriesSorted[0].Text;

							if (citation.IsReady)
							{
								documentNode.LeftImages[1] = Properties.Resources.Done;
							}
							else
							{
								documentNode.LeftImages[1] = Properties.Resources.Error;
								allAreReady = false;
							}
						}
					}
				}

				// The root shows Done only if none of its second-level nodes cleared allAreReady.
				if (allAreReady)
				{
					rootNode.LeftImages[1] = Properties.Resources.Done;
				}
				else
				{
					rootNode.LeftImages[1] = Properties.Resources.Error;
				}
			}

			mainTree.EndUpdate();
		}


		#endregion
	}
}
