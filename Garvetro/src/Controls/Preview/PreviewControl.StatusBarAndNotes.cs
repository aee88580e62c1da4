/*
 * Keeps the preview's status bar, zoom toolbar and side panels in line with whatever the control
 * is showing, and handles the reference-notes and knowledge-item pages.
 * UpdateStatusBarForPreviewType picks which panels are visible and whether the bar is shown for
 * the active preview type and style. UpdateStatusBar then refreshes the enabled and checked state
 * of those panels from live viewer state. Zoom-toolbar changes run with _eventsSuspended set and
 * are restored in finally blocks. The notes page subscribes to the reference and to its editor so
 * text flows both ways.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win.UltraWinStatusBar;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinToolbars;
using ZenlaNia.ApplicationInsights;
using ZenlaNia.Garvetro.Citations;
//using ZenlaNia.Garvetro.Citations.Widgets; (a namespace no part has)
//using ZenlaNia.Garvetro.Citations.Widgets.ViewModels; (a namespace no part has)
using ZenlaNia.Garvetro.Controls.Wpf;
using ZenlaNia.Garvetro.Metadata;
using ZenlaNia.Garvetro.Shell.Dialogs;
using ZenlaNia.Collections;
using ZenlaNia.Controls;
//using ZenlaNia.Diagnostics; (a namespace no part has)
using ZenlaNia.Pdf;
//using ZenlaNia.Pdf.Viewers; (a namespace no part has)
using ZenlaNia.Resources;
//using ZenlaNia.Win32; (a namespace no part has)
using Control = ZenlaNia.Controls.Control2;
using PageViewMode = pdftron.PDF.PDFViewWPF.PageViewMode;

namespace ZenlaNia.Garvetro.Shell.Controls.Preview
{
	public partial class PreviewControl : IObserveChildControls
	{
		#region Methods

		/// <summary>
		/// Refreshes enabled and checked state only; visibility is settled by
		/// UpdateStatusBarForPreviewType. Preview types without a case here are left untouched.
		/// </summary>
		private void UpdateStatusBar()
		{
			switch (_activePreviewType)
			{
				case PreviewType.Epub:
					statusBar.Panels["PdfPermissionInfo"].Visible = false;

					// For EPUB, the Search panel toggles the bookmarks pane, so its checked state
					// mirrors whether the split container's first panel is expanded.
					if (browserSplitContainer.Panel1Collapsed)
					{
						statusBar.Panels["Search"].Checked = false;
					}
					else
					{
						statusBar.Panels["Search"].Checked = true;
						searchButton.BackColor = Project.ProjectSettings.ColorScheme.Dark;
					}
					break;
				case PreviewType.Pdf:
					if (_pdfViewControl == null) return;
					// While the PDF password prompt is shown, the navigation panels and the whole
					// bar are disabled so nothing can act on a locked document.
					if (_pdfViewControl.IsPasswordControlActive)
					{
						statusBar.Panels["Search"].Enabled = false;
						statusBar.Panels["PdfPageUp"].Enabled = false;
						statusBar.Panels["PdfPageDown"].Enabled = false;
						statusBar.Panels["PdfPageNumber"].Enabled = false;
						statusBar.Panels["PdfPageInfo"].Enabled = false;

						statusBar.Enabled = false;
					}
					else
					{
						statusBar.Enabled = true;
						statusBar.Panels["PdfPageInfo"].Enabled = true;

						// The arithmetic treats CurrentPage as 1-based. On page 1 of 3, down is
						// enabled (2 <= 3) and up is disabled (0 >= 1 is false). On page 3 of 3,
						// down is disabled (4 <= 3 is false). A one-page document disables both.
						bool value = _pdfViewControl.CurrentPage + 1 <= _pdfViewControl.PageCount;
						statusBar.Panels["PdfPageDown"].Enabled = value;
						pdfPageDownButton.Enabled = value;

						value = _pdfViewControl.CurrentPage - 1 >= 1;
						statusBar.Panels["PdfPageUp"].Enabled = value;
						pdfPageUpButton.Enabled = value;

						if (_pdfViewControl.IsSidebarVisible)
						{
							statusBar.Panels["Search"].Checked = true;

							// The colour is assigned only when it differs, so repeated refreshes
							// do not reassign an unchanged BackColor.
							if (searchButton.BackColor != Project.ProjectSettings.ColorScheme.Dark)
							{
								searchButton.BackColor = Project.ProjectSettings.ColorScheme.Dark;
							}
						}
						else
						{
							statusBar.Panels["Search"].Checked = false;

							if (searchButton.BackColor != Color.Transparent)
							{
								searchButton.BackColor = Color.Transparent;
							}
						}
					}

					// This runs even while the password prompt is active, since it sits outside
					// the else block. FitWidth and FitHeight can never both be checked, because
					// PageViewMode holds a single value.
					if (_pdfViewControl.PageViewMode == PageViewMode.e_fit_width)
					{
						statusBar.Panels["FitWidth"].Checked = true;

						if (fitWidthButton.BackColor != Project.ProjectSettings.ColorScheme.Dark)
						{
							fitWidthButton.BackColor = Project.ProjectSettings.ColorScheme.Dark;
						}
					}
					else
					{
						statusBar.Panels["FitWidth"].Checked = false;

						if (fitWidthButton.BackColor != Color.Transparent)
						{
							fitWidthButton.BackColor = Color.Transparent;
						}
					}

					if (_pdfViewControl.PageViewMode == PageViewMode.e_fit_page)
					{
						statusBar.Panels["FitHeight"].Checked = true;

						if (fitHeightButton.BackColor != Project.ProjectSettings.ColorScheme.Dark)
						{
							fitHeightButton.BackColor = Project.ProjectSettings.ColorScheme.Dark;
						}
					}
					else
					{
						statusBar.Panels["FitHeight"].Checked = false;

						if (fitHeightButton.BackColor != Color.Transparent)
						{
							fitHeightButton.BackColor = Color.Transparent;
						}
					}
					break;
				case PreviewType.ReferenceHasNoLocations:
					statusBar.Panels["PdfPermissionInfo"].Visible = false;
					break;
				case PreviewType.WindowsPreview:
					statusBar.Panels["PdfPermissionInfo"].Visible = false;
					break;
			}
		}

		/// <summary>
		/// Decides per preview type whether the bar is shown and which panels it carries. Every
		/// type in the first group simply hides the bar.
		/// </summary>
		private void UpdateStatusBarForPreviewType()
		{
			switch (_activePreviewType)
			{
				case PreviewType.CloudAttachmentDownload:
				case PreviewType.CloudAttachmentError:
				case PreviewType.CloudAttachmentUpload:
				case PreviewType.CloudAttachmentProcessed:
				case PreviewType.Download:
				case PreviewType.DownloadCredentialsInput:
				case PreviewType.Error:
				case PreviewType.FileEntryPage:
				case PreviewType.FileNotFound:
				case PreviewType.FileTypeNotSupported:
				case PreviewType.ImageViewerEntryPage:
				case PreviewType.KnowledgeItemHasNoFile:
				case PreviewType.KnowledgeItems:
				case PreviewType.LocationHasInvalidAddress:
				case PreviewType.MediaPlayer:
				case PreviewType.MediaPlayerEntryPage:
				case PreviewType.NoPreview:
				case PreviewType.ReferenceAffiliation:
				case PreviewType.ReferenceContent:
				case PreviewType.ReferenceHasNoLocations:
				case PreviewType.ReferenceQuotations:
				case PreviewType.ReferenceNotes:
				case PreviewType.WindowsPreview:
				case PreviewType.WindowsPreviewEntryPage:
					statusBar.Visible = false;
					break;
				case PreviewType.Browser:
					UpdateStatusBarForBrowser();
					break;
				case PreviewType.BrowserNavigating:
					UpdateStatusBarForBrowserNavigating();
					break;
				// Order matters: the browser setup hides Search and may hide the bar, and the EPUB
				// setup then shows both again with Search relabelled for bookmarks.
				case PreviewType.Epub:
					UpdateStatusBarForBrowser();
					UpdateStatusBarForEpub();
					break;
				case PreviewType.ImageViewer:
					UpdateStatusBarForImageViewer();
					break;
				case PreviewType.Pdf:
					UpdateStatusBarForPdf();
					break;
				case PreviewType.ReferenceCover:
					UpdateStatusBarForReferenceCover();
					// The project window's cover has no pages to search or turn: as on the image page, only the zoom stays (the PDF's panels did nothing).
					if (_style == PreviewControlStyle.MainFormPreview)
						foreach (var key in new[] { "Search", "PdfPageUp", "PdfPageNumber", "PdfPageInfo", "PdfPageDown", "PdfPermissionInfo" }) statusBar.Panels[key].Visible = false;
					break;
			}
		}

		/// <summary>
		/// Hides every PDF-specific panel, then, for the three preview styles handled here, shows
		/// the bar with zoom only if the browser has a document that supports zoom. Any other style
		/// leaves the bar's visibility as it was.
		/// </summary>
		private void UpdateStatusBarForBrowser()
		{
			statusBar.Panels["PdfPageDown"].Visible = false;
			statusBar.Panels["PdfPageUp"].Visible = false;
			statusBar.Panels["PdfPageNumber"].Visible = false;
			statusBar.Panels["PdfPageInfo"].Visible = false;

			statusBar.Panels["PdfPermissionInfo"].Visible = false;
			statusBar.Panels["Search"].Visible = false;

			statusBar.Panels["PdfLogicalPageNumber"].Visible = false;

			switch (_style)
			{
				case PreviewControlStyle.KnowledgeItemFileForm:
				case PreviewControlStyle.KnowledgeItemPreviewSmartRepeater:
				case PreviewControlStyle.MainFormPreview:
					statusBar.Panels["StatusText"].Text = string.Empty;
					HideProgressBar();

					if (_browser.Document == null || !_browser.IsCommandEnabled(WebBrowserCommand.ZoomLevel))
					{
						statusBar.Visible = false;
					}
					else
					{
						// The previous flag value is saved and restored instead of being reset to
						// false, so an enclosing caller that already suspended events stays
						// suspended.
						bool eventsSuspended = this._eventsSuspended;
						try
						{
							this._eventsSuspended = true;
							zoomToolbar.BeginUpdate();
							// These zoom presets are hidden for web content, and the last browser
							// zoom level is reapplied.
							zoomToolbar.Tools["FiveHundred"].SharedProps.Visible = false;
							zoomToolbar.Tools["Thousand"].SharedProps.Visible = false;
							zoomToolbar.Tools["FitHeight"].SharedProps.Visible = false;
							zoomToolbar.Tools["FitWidth"].SharedProps.Visible = false;

							Zoom(_lastBrowserZoom);
							ShowZoomBar();
						}
						finally
						{
							zoomToolbar.EndUpdate();
							this._eventsSuspended = eventsSuspended;
						}

						statusBar.Visible = true;
					}
					break;
				case PreviewControlStyle.QuotationSmartRepeater:
					statusBar.Visible = false;
					break;
			}
		}

		/// <summary>
		/// Shows the bar without the PDF panels while a page loads. Zoom tools and status text are
		/// not touched here.
		/// </summary>
		private void UpdateStatusBarForBrowserNavigating()
		{
			switch (_style)
			{
				case PreviewControlStyle.KnowledgeItemFileForm:
				case PreviewControlStyle.KnowledgeItemPreviewSmartRepeater:
				case PreviewControlStyle.MainFormPreview:
					try
					{
						// BeginUpdate/EndUpdate batch the panel changes, and finally guarantees
						// EndUpdate even if a panel lookup throws.
						statusBar.BeginUpdate();
						statusBar.Visible = true;
						statusBar.Panels["PdfPageDown"].Visible = false;
						statusBar.Panels["PdfPageUp"].Visible = false;
						statusBar.Panels["PdfPageNumber"].Visible = false;
						statusBar.Panels["PdfPageInfo"].Visible = false;

						statusBar.Panels["PdfPermissionInfo"].Visible = false;
						statusBar.Panels["Search"].Visible = false;

						statusBar.Panels["PdfLogicalPageNumber"].Visible = false;
					}
					finally
					{
						statusBar.EndUpdate();
					}
					break;
				case PreviewControlStyle.QuotationSmartRepeater:
					statusBar.Visible = false;
					break;
			}
		}

		/// <summary>
		/// Reuses the Search panel as a bookmarks toggle. The image is cleared and a text label
		/// set, and UpdateStatusBar's EPUB case ties its checked state to the bookmarks pane.
		/// </summary>
		private void UpdateStatusBarForEpub()
		{
			statusBar.Visible = true;
			statusBar.Panels["PdfPermissionInfo"].Visible = false;

			statusBar.Panels["Search"].Visible = true;
			searchButton.Image = null;

			searchButton.Text = Strings.PreviewControl_StatusBar_Bookmarks;
		}

		/// <summary>
		/// Shows every zoom preset for images and starts at FitHeight. The quotation repeater style
		/// zooms but keeps the bar hidden.
		/// </summary>
		private void UpdateStatusBarForImageViewer()
		{
			try
			{
				statusBar.BeginUpdate();

				statusBar.Panels["PdfPageDown"].Visible = false;
				statusBar.Panels["PdfPageUp"].Visible = false;
				statusBar.Panels["PdfPageNumber"].Visible = false;
				statusBar.Panels["PdfPageInfo"].Visible = false;

				statusBar.Panels["PdfPermissionInfo"].Visible = false;
				statusBar.Panels["Search"].Visible = false;
				statusBar.Panels["PdfLogicalPageNumber"].Visible = false;

				switch (_style)
				{
					case PreviewControlStyle.MainFormPreview:
						bool mainFormPreviewEventsSuspended = this._eventsSuspended;
						try
						{
							this._eventsSuspended = true;
							zoomToolbar.BeginUpdate();
							zoomToolbar.Tools["FiveHundred"].SharedProps.Visible = true;
							zoomToolbar.Tools["Thousand"].SharedProps.Visible = true;
							zoomToolbar.Tools["FitHeight"].SharedProps.Visible = true;
							zoomToolbar.Tools["FitWidth"].SharedProps.Visible = true;

							// In this style the zoom is applied before the bar is shown, whereas
							// the knowledge-item styles below show the bar first and then zoom.
							Zoom(PageZoom.FitHeight);
							ShowZoomBar();
							statusBar.Panels["StatusText"].Text = String.Empty;
							statusBar.Panels["PdfPermissionInfo"].Visible = false;
							HideProgressBar();

							statusBar.Visible = true;
							// Breaking inside try still runs the finally block, so EndUpdate and
							// the flag restore happen before the switch is left.
							break;
						}
						finally
						{
							zoomToolbar.EndUpdate();
							this._eventsSuspended = mainFormPreviewEventsSuspended;
						}

					case PreviewControlStyle.KnowledgeItemFileForm:
					case PreviewControlStyle.KnowledgeItemPreviewSmartRepeater:
						bool knowledgeItemPreviewEventsSuspended = this._eventsSuspended;
						try
						{
							this._eventsSuspended = true;
							zoomToolbar.BeginUpdate();
							zoomToolbar.Tools["FiveHundred"].SharedProps.Visible = true;
							zoomToolbar.Tools["Thousand"].SharedProps.Visible = true;
							zoomToolbar.Tools["FitHeight"].SharedProps.Visible = true;
							zoomToolbar.Tools["FitWidth"].SharedProps.Visible = true;

							ShowZoomBar();
							statusBar.Panels["StatusText"].Text = String.Empty;
							HideProgressBar();
							Zoom(PageZoom.FitHeight);

							statusBar.Visible = true;
							break;
						}
						finally
						{
							zoomToolbar.EndUpdate();
							this._eventsSuspended = knowledgeItemPreviewEventsSuspended;
						}

					case PreviewControlStyle.QuotationSmartRepeater:
						// Here Zoom runs without _eventsSuspended being set, unlike the other
						// styles.
						Zoom(PageZoom.FitHeight);
						statusBar.Visible = false;
						break;
				}
			}
			finally
			{
				statusBar.EndUpdate();
			}
		}

		/// <summary>
		/// The whole method runs with _eventsSuspended set, restored in the outer finally.
		/// _pdfViewControl is read without a null check, so it must exist before this is called for
		/// the three visible styles.
		/// </summary>
		private void UpdateStatusBarForPdf()
		{
			bool eventsSuspended = this._eventsSuspended;
			try
			{
				this._eventsSuspended = true;
				switch (_style)
				{
					case PreviewControlStyle.KnowledgeItemFileForm:
					case PreviewControlStyle.KnowledgeItemPreviewSmartRepeater:
					case PreviewControlStyle.MainFormPreview:
						try
						{
							statusBar.BeginUpdate();
							// The permission notice appears only when a document is loaded and at
							// least one of its permissions is denied.
							statusBar.Panels["PdfPermissionInfo"].Visible = _pdfViewControl.Document != null && _pdfViewControl.Document.IsAnyPermissionDenied;

							if (_style == PreviewControlStyle.MainFormPreview)
							{
								statusBar.Panels["Search"].Visible = true;
								// The magnifier bitmap is scaled with Control.ScaleBitmap only
								// once the button's handle exists. Before that the unscaled
								// resource is used.
								searchButton.Image = searchButton.IsHandleCreated ? Control.ScaleBitmap(ZenlaNia.Garvetro.Shell.Properties.Resources.SearchMagnifier) : ZenlaNia.Garvetro.Shell.Properties.Resources.SearchMagnifier;
								searchButton.ImageAlign = ContentAlignment.MiddleRight;
								searchButton.Text = Strings.PreviewControl_StatusBar_SearchTool;

								statusBar.Panels["PdfPageDown"].Visible = true;
								statusBar.Panels["PdfPageUp"].Visible = true;
								statusBar.Panels["PdfPageNumber"].Visible = true;
								statusBar.Panels["PdfPageInfo"].Visible = true;

								statusBar.Panels["PdfLogicalPageNumber"].Visible = true;
							}
							else
							{
								// Outside the main project window, no search or page navigation is
								// offered for PDFs; only zoom and the permission notice can
								// remain.
								statusBar.Panels["Search"].Visible = false;
								statusBar.Panels["PdfPageDown"].Visible = false;
								statusBar.Panels["PdfPageUp"].Visible = false;
								statusBar.Panels["PdfPageNumber"].Visible = false;
								statusBar.Panels["PdfPageInfo"].Visible = false;

								statusBar.Panels["PdfLogicalPageNumber"].Visible = false;
							}

							zoomToolbar.BeginUpdate();
							zoomToolbar.Tools["FiveHundred"].SharedProps.Visible = true;
							zoomToolbar.Tools["Thousand"].SharedProps.Visible = true;
							zoomToolbar.Tools["FitHeight"].SharedProps.Visible = true;
							zoomToolbar.Tools["FitWidth"].SharedProps.Visible = true;

							ShowZoomBar();
							// New PDFs open at FitWidth in these styles, while the quotation
							// repeater uses FitHeight and hides the bar.
							Zoom(PageZoom.FitWidth);
							statusBar.Panels["StatusText"].Text = String.Empty;
							HideProgressBar();

							statusBar.Visible = true;
							break;
						}
						finally
						{
							zoomToolbar.EndUpdate();
							statusBar.EndUpdate();
						}

					case PreviewControlStyle.QuotationSmartRepeater:
						Zoom(PageZoom.FitHeight);
						statusBar.Visible = false;
						break;
				}
			}
			finally
			{
				this._eventsSuspended = eventsSuspended;
			}
		}

		/// <summary>
		/// Shows the PDF navigation, permission and search panels but hides the logical page
		/// number. The caller may hide more of them afterwards depending on style.
		/// </summary>
		private void UpdateStatusBarForReferenceCover()
		{
			try
			{
				statusBar.BeginUpdate();
				statusBar.Panels["PdfPageDown"].Visible = true;
				statusBar.Panels["PdfPageUp"].Visible = true;
				statusBar.Panels["PdfPageNumber"].Visible = true;
				statusBar.Panels["PdfPageInfo"].Visible = true;

				statusBar.Panels["PdfPermissionInfo"].Visible = true;
				statusBar.Panels["Search"].Visible = true;

				statusBar.Panels["PdfLogicalPageNumber"].Visible = false;
			}
			finally
			{
				statusBar.EndUpdate();
			}
		}

		#endregion

		#region KnowledgeItem

		/// <summary>
		/// Label texts are filled in once, guarded by _knowledgeItemHasNoFileLocalized, before
		/// switching the active preview type.
		/// </summary>
		private void ShowKnowledgeItemHasNoFile()
		{
			//Localize
			if (!_knowledgeItemHasNoFileLocalized)
			{
				_knowledgeItemHasNoFileLocalized = true;
				knowledgeItemHasNoFileTitleLabel.Text = ControlTexts.PreviewControl_knowledgeItemHasNoFileTitleLabel;
				knowledgeItemHasNoFileAddLabel.Text = ControlTexts.PreviewControl_knowledgeItemHasNoFileAddLabel;
			}

			ActivePreviewType = PreviewType.KnowledgeItemHasNoFile;
		}

		/// <summary>
		/// Ignores clicks during disposal. Otherwise it asks the top-level control to run
		/// "AttachFile" for the active knowledge item, and does nothing if that control does not
		/// implement ICanPerformCommand.
		/// </summary>
		private void knowledgeItemHasNoFileAddLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			if (IsDisposed || Disposing) return;
			var pcc = TopLevelControl as ICanPerformCommand;
			pcc?.PerformCommand("AttachFile", _activeKnowledgeItem);
		}
		#endregion

		#region ReferenceNotes

		/// <summary>
		/// Each start must be matched by a stop before the next start, because += on an event adds
		/// the same handler again.
		/// </summary>
		private void ObserveNotesEditor(bool start)
		{
			if (start) _referenceNotesEditor.Validating += notesEditor_Validating;
			else _referenceNotesEditor.Validating -= notesEditor_Validating;
		}

		/// <summary>
		/// Unsubscribing uses the current _activeReference, so a stop call must come before
		/// _activeReference is replaced. _observingReferenceNotes records whether a subscription is
		/// active.
		/// </summary>
		private void ObserveReferenceNotes(bool start)
		{
			if (start) _activeReference.PropertyChanged += referenceNotes_PropertyChanged;
			else _activeReference.PropertyChanged -= referenceNotes_PropertyChanged;
			_observingReferenceNotes = start;
		}

		private void ShowReferenceNotes()
		{
			// The label and editor are built lazily on the first call and then reused. The label
			// is placed at a DPI-scaled (10, 10), and the editor fills the tab page.
			if (_referenceNotesEditor == null)
			{
				_referenceNotesLabel = new ZenlaNia.Controls.Label();
				_referenceNotesLabel.Location = new System.Drawing.Point(Control.ScaleX(10), Control.ScaleY(10));
				_referenceNotesLabel.Text = ZenlaNia.Resources.Entities.Reference_Notes + ":";

				notesTabControlPage.Controls.Add(_referenceNotesLabel);

				_referenceNotesEditor = new TextEditor();
				_referenceNotesEditor.DetectLinks = true;
				_referenceNotesEditor.Dock = System.Windows.Forms.DockStyle.Fill;
				_referenceNotesEditor.Multiline = true;
				_referenceNotesEditor.ScrollBars = RichTextBoxScrollBars.Vertical;
				notesTabControlPage.Controls.Add(_referenceNotesEditor);
			}

			if (!_referenceNotesLocalized)
			{
				_referenceNotesLabel.Text = ZenlaNia.Resources.Entities.Reference_Notes + ":";
				_referenceNotesLocalized = true;
			}

			_referenceNotesEditor.Text = _activeReference.Notes;
			// The notes are editable only when the project permission resolves to ReadWrite; every
			// other value makes the editor read-only.
			_referenceNotesEditor.ReadOnly = !(Project.DesktopProjectConfiguration.Permissions.PermissionResolved == ProjectPermissionResolved.ReadWrite);

			ActivePreviewType = PreviewType.ReferenceNotes;

			ObserveReferenceNotes(true);
			ObserveNotesEditor(true);
		}

		/// <summary>
		/// Writes the editor text back to the reference when the editor validates. A failing setter
		/// is logged to telemetry and swallowed, and e.Cancel is left untouched, so focus still
		/// moves on.
		/// </summary>
		private void notesEditor_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			try
			{
				// update the model
				_activeReference.Notes = _referenceNotesEditor.Text;
			}
			catch (Exception ex)
			{
				Telemetry.TrackException(ex, SeverityLevel.Error, ExceptionFlow.Handled);
			}
		}

		/// <summary>
		/// Pushes model changes into the editor on a reset or a Notes change. The comparison
		/// ignores case: model "Draft" against editor "draft" leaves the editor as it is.
		/// </summary>
		private void referenceNotes_PropertyChanged(Reference sender, PropertyChangedEventArgs<Reference> e)
		{
			// start with e.IsReset as it has no Property
			if (e.IsReset || e.Property == ReferencePropertyDescriptor.Notes)
			{
				// A notes change can arrive before the editor has ever been created, so there is
				// nothing to update.
				if (_referenceNotesEditor == null) return;
				if (!_activeReference.Notes.Equals(_referenceNotesEditor.Text, StringComparison.OrdinalIgnoreCase)) _referenceNotesEditor.Text = _activeReference.Notes;
			}
		}

		#endregion

		#region Annotations

		/// <summary>
		/// Does nothing unless a PDF is the active preview and its viewer exists;
		/// GoToPreviousAnnotation below follows the same rule.
		/// </summary>
		internal void GoToNextAnnotation()
		{
			if (ActivePreviewType != PreviewType.Pdf || _pdfViewControl == null) return;
			_pdfViewControl.GoToNextAnnotation();
		}
		internal void GoToPreviousAnnotation()
		{
			if (ActivePreviewType != PreviewType.Pdf || _pdfViewControl == null) return;
			_pdfViewControl.GoToPreviousAnnotation();
		}

		#endregion
	}
}
