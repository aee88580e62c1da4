using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinToolbars;
using ZenlaNia.ApplicationInsights;
using ZenlaNia.Garvetro.Collections;
using ZenlaNia.Garvetro.Controls.Wpf;
using ZenlaNia.Garvetro.Metadata;
using ZenlaNia.Garvetro.Shell.Controls.Editors;
//using ZenlaNia.Garvetro.Shell.Controls.Panels; (a namespace no part has)
using ZenlaNia.Garvetro.Shell.Controls.SmartRepeaters;
//using ZenlaNia.Garvetro.Shell.Defaults; (a namespace no part has)
//using ZenlaNia.Garvetro.Web; (a namespace no part has)
using ZenlaNia.Collections;
using ZenlaNia.Controls;
using ZenlaNia.Drawing;
using ZenlaNia.Resources;
//using ZenlaNia.Resources.Icons; (a namespace no part has)

namespace ZenlaNia.Garvetro.Shell.Controls.Preview
{
	public partial class PreviewControl : GarvetroUserControl, IObserveChildControls
	{
		#region methods
		/// <summary>
		/// Shows the preview for a specified knowledge item's file.
		/// </summary>
		public void ShowKnowledgeItemFilePreview(KnowledgeItem knowledgeItem)
		{
			if (knowledgeItem == null) throw new ArgumentNullException(nameof(knowledgeItem));

			// Each Show… entry point first detaches all observers and clears the active objects,
			// so events from the previous item can no longer redraw this pane.
			StopObservation();

			_activeKnowledgeItem = knowledgeItem;
			_addressOwner = knowledgeItem;

			if (Project.ProjectType == ProjectType.OnlineProject)
			{
				// An online project whose attachment still has to be downloaded cannot be shown
				// offline, so that check runs before the status switch.
				if (_activeKnowledgeItem.Address.LinkedResourceStatus.HasFlag(LinkedResourceStatus.Download) && AblyConnectivity.CurrentConnectivityState == CloudConnectivityState.Offline)
				{
					ShowCloudAttachmentOffline();
					return;
				}

				switch (_activeKnowledgeItem.Address.LinkedResourceStatus)
				{
					// Attachment was added locally but not successfully uploaded to the cloud yet.
					case LinkedResourceStatus.Upload:
						ShowCloudAttachmentUpload(_activeKnowledgeItem.Address);
						return;

					// Attachment is being processed in the cloud and isn't ready, yet.
					case LinkedResourceStatus.Processing:
						ShowCloudAttachmentProcessed();
						return;

					// Attachment is available but needs to be downloaded before using it.
					case LinkedResourceStatus.Download:
						// The caching status is refreshed before it is read, so a file cached
						// since the last check is opened directly.
						_addressOwner.Address.RefreshCachingStatus();
						switch (_addressOwner.Address.CachingStatus)
						{
							case CachingStatus.AvailableInCloud:
								// Caching starts in the background and download progress is shown
								// meanwhile; when it is already caching nothing is redrawn. Other
								// caching states fall through and resolve the address below.
								_activeKnowledgeItem.Address.CacheAsync();
								ShowCloudAttachmentDownload(_activeKnowledgeItem.Address);
								return;

							case CachingStatus.Caching:
								return;
						}
						break;

					// There's a problem with the attachment.
					default:
						// LinkedResourceStatus is treated as flags here, so any status carrying
						// GenericError counts as an error.
						if (_activeKnowledgeItem.Address.LinkedResourceStatus.HasFlag(LinkedResourceStatus.GenericError))
						{
							ShowCloudAttachmentError();
							return;
						}
						break;
				}
			}
			else
			{
				switch (_activeKnowledgeItem.Address.LinkedResourceStatus)
				{
					// Attachment was just added in the current work session.
					case LinkedResourceStatus.Attaching:
						ShowAttachmentAttaching(_activeKnowledgeItem.Address);
						return;
				}
			}

			// A null result means there is no usable file or URL, and a placeholder page is shown
			// instead.
			var uri = _activeKnowledgeItem.Address.Resolve();

			if (uri == null)
			{
				ShowKnowledgeItemHasNoFile();
				return;
			}

			ActiveUri = uri;

			// Local files use the saved preference; web addresses are browsed inline only in the
			// knowledge item styles, the other styles show an entry page.
			if (_activeUri.IsFile)
			{
				ShowFile(PreviewBehaviour.UserPreference);
			}
			else
			{
				switch (_style)
				{
					case PreviewControlStyle.KnowledgeItemFileForm:
					case PreviewControlStyle.KnowledgeItemPreviewSmartRepeater:
						Browse(false);
						break;

					case PreviewControlStyle.MainFormPreview:
					case PreviewControlStyle.QuotationSmartRepeater:
						// Apparently we can't show this in the PreviewControl. Show download button.
						ShowFileEntryPage();
						break;
				}
			}
		}

		/// <summary>
		/// Shows the preview for a specified knowledge item.
		/// </summary>
		public void ShowKnowledgeOrganizerPreview(KnowledgeItem knowledgeItem, bool append = false) => ShowKnowledgeOrganizerPreview(new List<KnowledgeItem> { knowledgeItem }, append);

		/// <summary>
		/// Shows the preview for a specified list of knowledge items.
		/// </summary>
		public void ShowKnowledgeOrganizerPreview(IList<KnowledgeItem> knowledgeItems, bool append = false)
		{
			if (knowledgeItems == null) throw new ArgumentNullException(nameof(knowledgeItems));

			// In append mode each item toggles: an item already listed is removed, a new one is
			// added, and the list is sorted again. Observation and the active objects are kept as
			// they are.
			if(_knowledgeItemsSmartRepeater != null && append)
			{
				var currentDataSource = _knowledgeItemsSmartRepeater.DataSource.ToList();
				foreach (var knowledgeItem in knowledgeItems)
				{
					if (currentDataSource.Contains(knowledgeItem))
						currentDataSource.Remove(knowledgeItem);
					else
						currentDataSource.Add(knowledgeItem);
				}
				currentDataSource.Sort();

				_knowledgeItemsSmartRepeater.DataSource.ReplaceBy(currentDataSource);
				return;
			}

			StopObservation();

			ShowKnowledgeItems(knowledgeItems, false);
		}

		/// <summary>
		/// Shows the preview for a specified location.
		/// </summary>
		public void ShowLocationPreview(Location location, PreviewBehaviour previewBehaviour = PreviewBehaviour.UserPreference, bool focusIfFullScreen = true) => ShowLocationPreview(location, location.Reference, previewBehaviour, focusIfFullScreen);

		/// <summary>
		/// Shows the preview for a specified location.
		/// </summary>
		public void ShowLocationPreview(Location location, Reference reference, PreviewBehaviour previewBehaviour = PreviewBehaviour.UserPreference, bool focusIfFullScreen = true)
		{
			if (reference == null) throw new ArgumentNullException(nameof(reference));

			// A non-null location has to belong to the given reference; a null location with a
			// reference means showing the reference with no location.
			if (location != null && reference != location.Reference)
			{
				throw new ArgumentException("Either location must be null or the reference parameter must match the location's reference.");
			}

			if (location != null)
			{
				if (this.TopLevelControl is MainForm mainForm)
				{
					// If another visible full-screen preview already shows this location, that
					// form is brought to front instead of loading the file again. Only a preview
					// of something else is cleared, so the same file never ends up open twice.
					var fullScreenPreviewForm = (from form in mainForm.ProjectShell._previewFullScreenForms
												 where form != TopLevelControl && form.PreviewControl.ActiveLocation == location && form.Visible
												 select form).FirstOrDefault();
					if (fullScreenPreviewForm != null)
					{
						if (ActivePreviewType != PreviewType.NoPreview && ((ActiveLocation != null && ActiveLocation != location) || ActiveReference != location.Reference))
						{
							ShowNoPreview();
						}
						if (focusIfFullScreen)
						{
							Program.ActivateForm(fullScreenPreviewForm);
						}
						return;
					}
				}
			}

			StopObservation();

			_activeLocation = location;
			_addressOwner = location;
			_activeReference = reference;

			// Refreshed before the attachment checks below, which read CachingStatus.
			_addressOwner?.Address?.RefreshCachingStatus();

			if (_activeLocation == null)
			{
				ActiveUri = null;

				// no locations to show - still show this, so that the user can click "add location"
				ShowReferenceHasNoLocations();
				return;
			}

			var uri = _addressOwner.Address.Resolve();

			// Cloud attachment links may not resolve before they are cached, so a null uri is
			// allowed for them and handled by the status checks that follow.
			if (uri == null && !(_addressOwner.Address.LinkedResourceType == LinkedResourceType.AttachmentLink))
			{
				ShowLocationHasInvalidAddress();
				return;
			}

			ActiveUri = uri;

			if (location != null && location.Address.LinkedResourceType == LinkedResourceType.AttachmentLink)
			{

				// Offline or any other non-online state blocks only downloads that aren't cached
				// yet; attachments already cached still open.
				if (AblyConnectivity.CurrentConnectivityState != CloudConnectivityState.Online)
				{
					// check this first before trying to show anything as this is a cloud attachment and the user is offline
					if (location.Address.LinkedResourceStatus.HasFlag(LinkedResourceStatus.Download) &&
						location.Address.CachingStatus != CachingStatus.Cached)
					{
						ShowCloudAttachmentOffline();
						return;
					}
				}

				switch (location.Address.LinkedResourceStatus)
				{
					// Attachment is available but needs to be downloaded before using it.
					case LinkedResourceStatus.Download:
						switch (location.Address.CachingStatus)
						{
							case CachingStatus.AvailableInCloud:
								// Here caching starts without drawing anything, unlike the
								// knowledge item path, which shows download progress at once.
								location.Address.CacheAsync();
								return;

							case CachingStatus.Caching:
								ShowCloudAttachmentDownload(location.Address);
								return;
						}
						break;

					// Attachment was added locally but not successfully uploaded to the cloud yet.
					case LinkedResourceStatus.Upload:
						ShowCloudAttachmentUpload(location.Address);
						return;

					// Attachment is being processed in the cloud and isn't ready, yet.
					case LinkedResourceStatus.Processing:
						ShowCloudAttachmentProcessed();
						return;

					// There's a problem with the attachment.
					default:
						if (location.Address.LinkedResourceStatus.HasFlag(LinkedResourceStatus.GenericError))
						{
							ShowCloudAttachmentError();
							return;
						}
						break;
				}
			}
			else
			{
				// location is never null at this point, because a null location returned earlier.
				switch (location?.Address.LinkedResourceStatus)
				{
					// Attachment was just added in the current work session.
					case LinkedResourceStatus.Attaching:
						ShowAttachmentAttaching(location.Address);
						return;
				}
			}

			if (previewBehaviour == PreviewBehaviour.UserPreference)
			{
				previewBehaviour = _activeLocation.PreviewBehaviour;
			}

			// only use external preview/Windows Preview Handler if right-hand pane is collapsed
			if (previewBehaviour != PreviewBehaviour.Extern && Style == PreviewControlStyle.MainFormPreview)
			{
				if (this.TopLevelControl is MainForm mainForm && mainForm.IsRightPaneCollapsed && !mainForm.IsPreviewFullScreenForm)
				{
					previewBehaviour = PreviewBehaviour.Extern;
				}
			}

			try
			{
				if (_activeUri.IsFile)
				{
					ShowFile(previewBehaviour);
				}
				else if (previewBehaviour == PreviewBehaviour.InApp)
				{
					Browse(false);
				}
				else
				{
					ShowFileEntryPage();
				}
			}
			catch (Exception e)
			{
				// Opening a file can throw for bad paths or handlers; the error is logged and the
				// invalid-address page is shown instead of crashing the pane.
				Telemetry.TrackException(e, SeverityLevel.Error, ExceptionFlow.PreviewControl);
				ShowLocationHasInvalidAddress();
			}
		}

		/// <summary>
		/// Shows the PDF attachment of the specified <paramref name="knowledgeItem"/> in the default PDF viewer, regardless of the settings. To be called on a background thread from the MainForm to open links to a PDF.
		/// </summary>
		public async Task ShowPdfLinkAsync(Form owner, KnowledgeItem knowledgeItem)
		{
			// First, we determine if everything's in place to show the PDF.
			if ((Project is null) || (owner is null)) return;
			if (knowledgeItem?.Address is null) return;
			var uri = await knowledgeItem.Address.TryResolveAsync();
			if (uri is null) return;
			// HTTP links open in the system browser; any scheme that is neither HTTP nor a file is
			// ignored.
			if (uri.HasHttpScheme())
			{
				System.Diagnostics.Process.Start(uri.ToString());
				return;
			}
			else if (!uri.IsFile)
			{
				return;
			}

			/* Now, all is in place to show the PDF and we create a PreviewControl out of the application's view, which we would only want to use in the view if the user wants it (because, for example, the MainForm's preview is currently disabled in the settings).
             * We need to create new instances of the PDF viewer and its host because they might be accessed from another thread soon, and .NET doesn't allow creating and addressing a new control from different threads.
             * We create a new PreviewControl because it conveniently wraps our preview logic.
             */

            var wpfHostControl = new ElementHost
            {
                Dock = DockStyle.Fill,
                Location = pdfWpfElementHost.Location,
                Size = pdfWpfElementHost.Size,
                AutoSize = true /* By default, setting the host to a size makes it stubborn and it won't be adjustable in its height - neither by .NET, nor by the parent control. This property fixes this issue and explicitly has to be set as it's false by default. */
            };

            // The new viewer and host are created here, so they belong to the thread running this
            // code; only their location and size are copied from the pane's own viewer.
            var pdfViewControl = new PdfViewControl(Project)
            {
                Location = _pdfViewControl.Location,
                Size = _pdfViewControl.Size
            };
            wpfHostControl.Child = pdfViewControl;

            var previewControl = new PreviewControl();
            previewControl.pdfWpfElementHost = wpfHostControl;
            previewControl._pdfViewControl = pdfViewControl;
            // Target groups are copied into the new control's project configuration so the
            // separate viewer keeps the same settings.
            this.Project.DesktopProjectConfiguration.TargetGroups.CopyTargetGroupsTo(previewControl.Project.DesktopProjectConfiguration.TargetGroups);

            // Now we just need to associate the current uri with the new preview control and show it.
            previewControl.StopObservation();
            previewControl._addressOwner = knowledgeItem;
            previewControl.ActiveUri = uri;
            previewControl.ShowFile(PreviewBehaviour.InApp);

            // Finally, we open a new form with our new preview control and clean up once it's closed (disposal of the form also automatically disposes its containing controls).
            if (owner.InvokeRequired)
            {
                owner.Invoke((MethodInvoker)(() =>
                {
                    var form = new PdfViewerForm(previewControl);
                    Program.ActiveProjectShellForm.AddOwnedFormAndSetBounds(form);
                    form.Show(owner);
                }
                ));
            }
            else
            {
                var form = new PdfViewerForm(previewControl);
                Program.ActiveProjectShellForm.AddOwnedFormAndSetBounds(form);
                form.Show(owner);
            }
        }

        /// <summary>
        /// Shows the PDF attachment of the specified <paramref name="taskItem"/> in the default PDF viewer, regardless of the settings. To be called on a background thread from the MainForm to open links to a PDF.
        /// </summary>
        public async Task ShowPdfLinkAsync(Form owner, TaskItem taskItem)
        {
            // First, we determine if everything's in place to show the PDF.
            if ((Project is null) || (owner is null)) return;
            if (taskItem?.Address is null) return;
            var uri = await taskItem.Address.TryResolveAsync();
            if (uri is null) return;
            if (uri.HasHttpScheme())
            {
                System.Diagnostics.Process.Start(uri.ToString());
                return;
            }
            else if (!uri.IsFile)
            {
                return;
            }

            /* Now, all is in place to show the PDF and we create a PreviewControl out of the application's view, which we would only want to use in the view if the user wants it (because, for example, the MainForm's preview is currently disabled in the settings).
             * We need to create new instances of the PDF viewer and its host because they might be accessed from another thread soon, and .NET doesn't allow creating and addressing a new control from different threads.
             * We create a new PreviewControl because it conveniently wraps our preview logic.
             */

            var wpfHostControl = new ElementHost
            {
                Dock = DockStyle.Fill,
                Location = pdfWpfElementHost.Location,
                Size = pdfWpfElementHost.Size,
                AutoSize = true /* By default, setting the host to a size makes it stubborn and it won't be adjustable in its height - neither by .NET, nor by the parent control. This property fixes this issue and explicitly has to be set as it's false by default. */
            };

            var pdfViewControl = new PdfViewControl(Project)
            {
                Location = _pdfViewControl.Location,
                Size = _pdfViewControl.Size
            };
            wpfHostControl.Child = pdfViewControl;

            var previewControl = new PreviewControl();
            previewControl.pdfWpfElementHost = wpfHostControl;
            previewControl._pdfViewControl = pdfViewControl;
            this.Project.DesktopProjectConfiguration.TargetGroups.CopyTargetGroupsTo(previewControl.Project.DesktopProjectConfiguration.TargetGroups);

            // Now we just need to associate the current uri with the new preview control and show it.
            previewControl.StopObservation();
            previewControl._addressOwner = taskItem;
            previewControl.ActiveUri = uri;
            previewControl.ShowFile(PreviewBehaviour.InApp);

            // Finally, we open a new form with our new preview control and clean up once it's closed (disposal of the form also automatically disposes its containing controls).
            if (owner.InvokeRequired)
            {
                owner.Invoke((MethodInvoker)(() =>
                {
                    var form = new PdfViewerForm(previewControl);
                    Program.ActiveProjectShellForm.AddOwnedFormAndSetBounds(form);
                    form.Show(owner);
                }
                ));
            }
            else
            {
                var form = new PdfViewerForm(previewControl);
                Program.ActiveProjectShellForm.AddOwnedFormAndSetBounds(form);
                form.Show(owner);
            }
        }

		/// <summary>
		/// Shows the preview for a specified reference's content.
		/// </summary>
		public void ShowReferenceContentPreview(Reference reference)
		{
			if (reference == null) throw new ArgumentNullException(nameof(reference));

			StopObservation();

			_activeReference = reference;
			ShowReferenceContent();
		}

		/// <summary>
		/// Shows the preview for a specified reference's cover.
		/// </summary>
		public void ShowReferenceCoverPreview(Reference reference)
		{
			if (reference == null) throw new ArgumentNullException(nameof(reference));

			StopObservation();

			_activeReference = reference;

			_parentReference = reference.ParentReference;

			ShowReferenceCover();
		}

		/// <summary>
		/// Shows the preview for a specified knowledge item.
		/// </summary>
		public void ShowReferenceEditorOverviewKnowledgeItemPreview(KnowledgeItem knowledgeItem, bool append = false) => ShowReferenceEditorOverviewKnowledgeItemPreview(new List<KnowledgeItem> { knowledgeItem }, append);

		/// <summary>
		/// Shows the preview for a specified list of knowledge items.
		/// </summary>
		public void ShowReferenceEditorOverviewKnowledgeItemPreview(IList<KnowledgeItem> knowledgeItems, bool append = false)
		{
			if (knowledgeItems == null) throw new ArgumentNullException(nameof(knowledgeItems));

			if (_knowledgeItemsSmartRepeater != null && append)
			{
				var currentDataSource = _knowledgeItemsSmartRepeater.DataSource.ToList();
				foreach (var knowledgeItem in knowledgeItems)
				{
					if (currentDataSource.Contains(knowledgeItem))
						currentDataSource.Remove(knowledgeItem);
					else
						currentDataSource.Add(knowledgeItem);
				}
				currentDataSource.Sort();

				_knowledgeItemsSmartRepeater.DataSource.ReplaceBy(currentDataSource);
				return;
			}

			StopObservation();

			ShowKnowledgeItems(knowledgeItems, true);
		}

		/// <summary>
		/// Shows the preview for a specified reference's affiliation.
		/// </summary>
		public void ShowReferenceAffiliationPreview(Reference reference)
		{
			if (reference == null) throw new ArgumentNullException(nameof(reference));

			StopObservation();

			_activeReference = reference;

			ShowReferenceAffiliation();
		}

		/// <summary>
		/// Shows the preview for a specified reference's notes.
		/// </summary>
		public void ShowReferenceNotesPreview(Reference reference)
		{
			if (reference == null) throw new ArgumentNullException(nameof(reference));

			StopObservation();

			_activeReference = reference;

			ShowReferenceNotes();
		}

		/// <summary>
		/// Shows the preview for a reference's quotations.
		/// </summary>
		public void ShowReferenceQuotationsPreview(QuotationSmartRepeater smartRepeater)
		{
			if (smartRepeater == null) throw new ArgumentNullException(nameof(smartRepeater));

			StopObservation();

			ShowReferenceQuotations(smartRepeater);
		}

		private void ShowProgressBar()
		{
			// Returns early when already visible, which skips the BeginUpdate, EndUpdate and
			// Refresh cycle.
			if (statusBar.Panels["Progress"].Visible) return;

			try
			{
				statusBar.BeginUpdate();
				statusBar.Panels["Progress"].Visible = true;
			}
			finally
			{
				statusBar.EndUpdate();
				statusBar.Refresh();
			}
		}

		private void ShowZoomBar()
		{
			// When the zoom panels are already visible only the fit buttons are updated, because
			// they depend on whether the current preview is a PDF.
			if (statusBar.Panels["ZoomIn"].Visible)
			{
				statusBar.Panels["FitWidth"].Visible = (_activePreviewType == PreviewType.Pdf && _pdfViewControl != null);
				statusBar.Panels["FitHeight"].Visible = (_activePreviewType == PreviewType.Pdf && _pdfViewControl != null);
				return;
			}

			try
			{
				statusBar.BeginUpdate();
				statusBar.Panels["ZoomIn"].Visible = true;
				statusBar.Panels["ZoomOut"].Visible = true;
				statusBar.Panels["ZoomValue"].Visible = true;
				statusBar.Panels["FitWidth"].Visible = (_activePreviewType == PreviewType.Pdf && _pdfViewControl != null);
				statusBar.Panels["FitHeight"].Visible = (_activePreviewType == PreviewType.Pdf && _pdfViewControl != null);
			}
			finally
			{
				statusBar.EndUpdate();
			}
		}

		private void StopObservation()
		{
			ActiveUri = null;
			_activeLocation = null;
			_activeKnowledgeItem = null;
			_addressOwner = null;

			// reference cover
			if (_observingReferenceCover)
			{
				// The parent's cover is unsubscribed before _parentReference is cleared further
				// below; clearing it first would leave the handler attached.
				if (_parentReference != null) ObserveParentReferenceCover(false);
				ObserveReferenceCover(false);
			}

			// affiliation
			if (_activePreviewType == PreviewType.ReferenceAffiliation && _referenceAffiliationEditor != null) _referenceAffiliationEditor.Validate();
			if (_observingReferenceAffiliation) ObserveReferenceAffiliation(false);

			// notes
			if (_activePreviewType == PreviewType.ReferenceNotes && _referenceNotesEditor != null) _referenceNotesEditor.Validate();
			if (_observingReferenceNotes) ObserveReferenceNotes(false);

			_activeReference = null;
			_parentReference = null;

			if (_knowledgeItemsSmartRepeater != null)
			{
				ObserveProjectAllKnowledgeItems(false);
				ObserveKnowledgeItemsSmartRepeater(false);
			}

			if (_referenceQuotationsSourceSmartRepeater != null)
			{
				ObserveReferenceQuotationsSourceSmartRepeater(false);
				ObserveReferenceQuotationsPreviewSmartRepeater(false);
				// Cleared here, so StopObservation can be called twice without detaching the
				// repeater twice.
				_referenceQuotationsSourceSmartRepeater = null;
			}
		}

		private void Wrap(Control control, params WrapInfo[] dependentControls)
		{
			// Width is the tab control width minus the left offset and a 35 px margin, kept
			// between 200 and 800 scaled px. For example, a tab of 600 with Left 20 gives 545.
			control.Width = Math.Min(800.ScaleX(), Math.Max(200.ScaleX(), (mainTabControl.Width - control.Left - 35.ScaleX())));
			if (dependentControls == null || dependentControls.Length == 0) return;

			// move next one below the first
			dependentControls[0].PushedControl.Top = control.Bottom + dependentControls[0].BottomToTopDistance.ScaleY();
			for (var i = 1; i < dependentControls.Length; i++)
			{
				// move next one below the previous one
				dependentControls[i].PushedControl.Top = dependentControls[i-1].PushedControl.Bottom + dependentControls[i].BottomToTopDistance.ScaleY();
			}
		}

		public void Zoom(int value)
		{
			var oldEventsSuspended = _eventsSuspended;

			try
			{
				// Events are suspended while the caption is set so the caption change is not
				// handled as user input and does not call Zoom again; the previous flag is
				// restored in finally so nested calls keep the outer state.
				_eventsSuspended = true;

				switch (ActivePreviewType)
				{
					case PreviewType.Epub:
					case PreviewType.Browser:
						// Browser and EPUB zoom is clamped to 50..200 percent; the clamped value
						// is remembered in _lastBrowserZoom as well as in _currentZoom.
						value = Math.Max(50, Math.Min(200, value));
						_browser.Zoom(value);
						_lastBrowserZoom = value;
						break;

					case PreviewType.Pdf:
						// PDF zoom is clamped to 10..1000 percent and passed as a factor, so 150
						// becomes 1.5.
						value = Math.Max(10, Math.Min(1000, value));
						// CurrentZoom is honoured only in e_zoom mode, so the mode is switched
						// first; otherwise a fit mode left on by Zoom(PageZoom) would keep
						// overriding the value.
						_pdfViewControl.PageViewMode = pdftron.PDF.PDFViewWPF.PageViewMode.e_zoom;
						_pdfViewControl.CurrentZoom = value / 100.0;
						break;

					case PreviewType.ImageViewer:
						_imageViewer.Zoom = Convert.ToDouble(value) / 100;
						break;

					case PreviewType.ReferenceCover:
						var referenceCoverZoom = Convert.ToDouble(value) / 100;
						_referenceCoverImageViewer.Zoom = referenceCoverZoom;
						// Setting the cover viewer's zoom raises its AfterZoomChange, whose handler
						// updates the caption and _currentZoom, so the cover case returns here.
						return;

					default:
						return;
				}

				zoomToolbar.Tools["ZoomValue"].SharedProps.Caption = value + "%";

				_currentZoom = value;
			}
			catch (Exception e)
			{
				// A failing viewer call is reported to the user instead of propagating out of a
				// toolbar handler.
				MessageBox.Show(TopLevelControl, e.Message, ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
			finally
			{
				_eventsSuspended = oldEventsSuspended;
			}
		}

		/// <summary>
		/// Performs the specified zoom actions.
		/// </summary>
		public void Zoom(PageZoom pageZoom)
		{
			switch (ActivePreviewType)
			{
				case PreviewType.Pdf:
					switch (pageZoom)
					{
						case PageZoom.FitHeight:
							_pdfViewControl.PageViewMode = pdftron.PDF.PDFViewWPF.PageViewMode.e_fit_page;
							break;

						default:
							_pdfViewControl.PageViewMode = pdftron.PDF.PDFViewWPF.PageViewMode.e_fit_width;
							break;
					}

					var oldEventsSuspended = _eventsSuspended;
					try
					{
						_eventsSuspended = true;
						// In a fit mode the viewer computes its own zoom, so caption and
						// _currentZoom are read back from it afterwards; 1.25 becomes 125%.
						zoomToolbar.Tools["ZoomValue"].SharedProps.Caption = Convert.ToInt32(_pdfViewControl.CurrentZoom * 100) + "%";
						_currentZoom = Convert.ToInt32(_pdfViewControl.CurrentZoom * 100);
					}
					finally
					{
						_eventsSuspended = oldEventsSuspended;
					}
					break;

				case PreviewType.ImageViewer:
					switch (pageZoom)
					{
						case PageZoom.FitHeight:
							_imageViewer.ZoomMode = GdPicture.ViewerZoomMode.ZoomModeFitToViewer;
							break;

						default:
							_imageViewer.ZoomMode = GdPicture.ViewerZoomMode.ZoomModeWidthViewer;
							break;
					}

					var oldDrawingEventsSuspended = _eventsSuspended;
					try
					{
						_eventsSuspended = true;
						// Read back after ZoomMode is set, so the caption shows the factor the
						// image viewer chose for the fit.
						zoomToolbar.Tools["ZoomValue"].SharedProps.Caption = Convert.ToInt32(_imageViewer.Zoom * 100) + "%";
						_currentZoom = Convert.ToInt32(_imageViewer.Zoom * 100);
					}
					finally
					{
						_eventsSuspended = oldDrawingEventsSuspended;
					}
					break;

				case PreviewType.ReferenceCover:
					switch (pageZoom)
					{
						case PageZoom.FitHeight:
							_referenceCoverImageViewer.SetZoomFitViewer();
							break;

						default:
							_referenceCoverImageViewer.SetZoomWidthViewer();
							break;
					}
					break;
			}
		}

		private void deleteLocationLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			// Deleting a location needs full permission; with anything less the link does nothing.
			if (_activeLocation == null || Project.DesktopProjectConfiguration.Permissions.PermissionResolved != ProjectPermissionResolved.AllowAll) return;

			if (MessageBox.Show(TopLevelControl, Strings.DeleteLocationFromForm, ProductName, MessageBoxButtons.OKCancel) == DialogResult.OK)
			{
				_activeLocation.Reference.Locations.Remove(_activeLocation);
			}
		}

		private void editLocationLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			if (_activeLocation == null || !(TopLevelControl is ProjectShellForm projectShellForm)) return;
			projectShellForm.ProjectShell.ShowLocationForm(projectShellForm, _activeLocation);
		}

		private void mainTabControl_Resize(object sender, EventArgs e)
		{
			switch (ActivePreviewType)
			{
				case PreviewType.Download:
					Wrap(downloadInfoTextEditor, new WrapInfo(downloadStatusLabel, 5));
					break;

				case PreviewType.Error:
					Wrap(errorInfoEditor);
					break;

				case PreviewType.FileEntryPage:
					Wrap(fileEntryPageInfoEditor, new WrapInfo(fileEntryPageSkipEntryPageLabel, 10));
					break;

				case PreviewType.FileNotFound:
					Wrap(fileNotFoundInfoEditor, new WrapInfo(fileNotFoundDeleteLocationLabel, 10));
					break;

				case PreviewType.FileTypeNotSupported:
					Wrap(fileTypeNotSupportedInfoEditor);
					break;

				case PreviewType.ImageViewerEntryPage:
					Wrap(imageViewerInfoEditor, new WrapInfo(imageViewerSkipEntryPageLabel, 10));
					break;

				case PreviewType.LocationHasInvalidAddress:
					Wrap(locationHasInvalidAddressInfoEditor, new WrapInfo(locationHasInvalidAddressDeleteLocationLabel, 10));
					break;

				case PreviewType.MediaPlayerEntryPage:
					Wrap(mediaPlayerInfoEditor, new WrapInfo(mediaPlayerSkipEntryPageLabel, 10));
					break;

				case PreviewType.NoPreview:
					Wrap(noPreviewTitleLabel);
					break;

				case PreviewType.WindowsPreviewEntryPage:
					Wrap(windowsPreviewInfoEditor, new WrapInfo(windowsPreviewSkipEntryPageLabel, 10));
					break;
			}
		}

		private void parentReferenceCover_PropertyChanged(Reference sender, PropertyChangedEventArgs<Reference> e)
		{
			switch (ActivePreviewType)
			{
				case PreviewType.ReferenceCover:
					if (e.IsReset || e.Property == ReferencePropertyDescriptor.CoverPath)
					{
						// A change to the parent's cover matters only while this reference has no
						// valid cover of its own, since the parent's cover is then what is shown.
						if (ReferenceCoverStatus != CoverControlStatus.LocalReferenceCoverOK) ResetCover();
					}
					break;
			}
		}

		private void pdfPageDownButton_Click(object sender, EventArgs e)
		{
			if (_pdfViewControl == null) return;
			_pdfViewControl.NextPage();
		}

		private void pdfPageNumberEditor_KeyDown(object sender, KeyEventArgs e)
		{
			switch (e.KeyCode)
			{
				// block Windows' notification sound
				case Keys.Enter:
					// SuppressKeyPress keeps Enter from reaching the editor; the jump itself
					// happens in KeyUp.
					e.Handled = true;
					e.SuppressKeyPress = true;
					break;
			}
		}

		private void pdfPageNumberEditor_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Only control characters and digits get through, so the editor holds digits while
			// Backspace and similar keys still work.
			e.Handled = (!char.IsControl(e.KeyChar) && !char.IsNumber(e.KeyChar));
		}

		private void pdfPageNumberEditor_KeyUp(object sender, KeyEventArgs e)
		{
			switch (e.KeyCode)
			{
				case Keys.Enter:
					e.Handled = true;
					// Enter moves focus to the PDF host, which raises Leave on the editor, and
					// Leave performs the page jump.
					pdfWpfElementHost.Focus();
					break;
			}
		}

		private void pdfPageNumberEditor_Leave(object sender, EventArgs e)
		{
			if (_pdfViewControl == null) return;

			var text = pdfPageNumberEditor.Text;
			if (!int.TryParse(text, out var pageNumber)) return;
			// Values above the page count are cut to the last page; 0 or other values below 1
			// reach CurrentPage unchanged. Text that isn't an integer leaves the page as it is.
			if (_pdfViewControl.PageCount < pageNumber) pageNumber = _pdfViewControl.PageCount;
			_pdfViewControl.CurrentPage = pageNumber;
			pdfPageNumberEditor.Text = pageNumber.ToString();
		}

		private void pdfPageUpButton_Click(object sender, EventArgs e)
		{
			if (_pdfViewControl == null) return;
			// PreviousPage and NextPage move one page at a time; a missing viewer makes both
			// buttons do nothing rather than throw.
			_pdfViewControl.PreviousPage();
		}

		private void referenceCover_PropertyChanged(Reference sender, PropertyChangedEventArgs<Reference> e)
		{
			if (_activePreviewType != PreviewType.ReferenceCover) return;

			if (e.IsReset)
			{
				// After a reset or a new parent, the handler moves from the old parent to the new
				// one before the cover is redrawn, so only the current parent is ever observed.
				if (_parentReference != null) ObserveParentReferenceCover(false);
				_parentReference = _activeReference.ParentReference;
				if (_parentReference != null) ObserveParentReferenceCover(true);

				ResetCover();
				return;
			}

			if (e.Property == ReferencePropertyDescriptor.CoverPath)
			{
				ResetCover();
				return;
			}

			if (e.Property == ReferencePropertyDescriptor.ParentReference)
			{
				if (_parentReference != null) ObserveParentReferenceCover(false);
				_parentReference = _activeReference.ParentReference;
				if (_parentReference != null) ObserveParentReferenceCover(true);

				if (ReferenceCoverStatus != CoverControlStatus.LocalReferenceCoverOK) ResetCover();
				return;
			}
		}

		private void searchButton_Click(object sender, EventArgs e)
		{
			switch (ActivePreviewType)
			{
				case PreviewType.Pdf:
					if (_pdfViewControl == null) return;
					_pdfViewControl.IsSidebarVisible = !_pdfViewControl.IsSidebarVisible;
					Program.Settings.Preview.IsSidebarVisible = _pdfViewControl.IsSidebarVisible;
					break;

				case PreviewType.Epub:
					browserSplitContainer.Panel1Collapsed = !browserSplitContainer.Panel1Collapsed;
					// For EPUB the collapsed flag itself is stored, while the PDF case stores the
					// visible flag.
					Program.Settings.Preview.IsSidebarVisible = browserSplitContainer.Panel1Collapsed;
					break;
			}
		}

		private void fitHeightButton_Click(object sender, EventArgs e)
		{
			Zoom(PageZoom.FitHeight);
		}

		private void fitWidthButton_Click(object sender, EventArgs e)
		{
			Zoom(PageZoom.FitWidth);
		}

		private void zoomInButton_Click(object sender, EventArgs e)
		{
			// A zoom of 0 is lifted to 1 before adding, so the first zoom-in from an unset state
			// gives 11 rather than 10; Zoom(int) then clamps to the range of the active preview
			// type.
			if (_currentZoom == 0) _currentZoom = 1;
			Zoom(Convert.ToInt32(_currentZoom + 10));
		}

		private void zoomOutButton_Click(object sender, EventArgs e)
		{
			// No lower bound is applied here; Zoom(int) clamps browser and EPUB to 50..200 and PDF
			// to 10..1000, but image and cover viewers receive the raw value, so repeated clicks
			// can pass zero or go negative.
			Zoom(Convert.ToInt32(_currentZoom - 10));
		}

		private async void zoomToolbar_ToolClick(object sender, ToolClickEventArgs e)
		{
			await PerformCommand(e.Tool.Key);
		}

		#endregion methods

		#region IObserveChildControls

		/// <summary>
		/// Gets a value indicating whether this instance observe child controls.
		/// </summary>
		/// <returns>true if this instance observe child controls; otherwise, false. </returns>
		bool IObserveChildControls.ObserveChildControls => true;

		#endregion
	}
}
