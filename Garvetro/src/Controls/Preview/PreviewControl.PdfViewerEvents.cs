/*
 * Handles the events raised by the embedded WPF PDF viewer and turns them into status-bar text,
 * toolbar state, saved preview settings and changes to the project. Editing an annotation opens
 * the editor for its linked item. That editor appears in the main form's center pane, or in a
 * separate form when the pane is collapsed or the preview is full screen. Deleting annotations
 * first asks whether to remove only the PDF side or also the linked source items, then applies
 * that choice. Most handlers read the shared _pdfViewControl and return early when it is null, and
 * the resize handler briefly sets the shared _eventsSuspended flag while it updates the zoom
 * caption.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using Infragistics.Win.UltraWinToolbars;
using ZenlaNia.Garvetro.Controls;
using ZenlaNia.Garvetro.Controls.Wpf;
using ZenlaNia.Controls;
using ZenlaNia.Resources;
using PageViewMode = pdftron.PDF.PDFViewWPF.PageViewMode;

namespace ZenlaNia.Garvetro.Shell.Controls.Preview
{
    public partial class PreviewControl : GarvetroUserControl, IObserveChildControls
    {
        #region PdfWpfViewer Methods

        /// <summary>
        /// Runs as an async void event handler, so the viewer does not wait for the editor to open
        /// before it continues.
        /// </summary>
        private async void PdfWpfViewer_AnnotationEdited(object sender, EventArgs e)
        {
            var mainForm = (MainForm)TopLevelControl;

            // A full-screen preview form that is currently hidden opens no editor at all.
            if (mainForm.IsPreviewFullScreenForm && !mainForm.Visible)
                return;

            // With the center pane shown in an ordinary main form, the annotation is shown there
            // and put into default edit mode. Otherwise a standalone form is opened for the first
            // matching linked item.
            if (!mainForm.IsCenterPaneCollapsed && !mainForm.IsPreviewFullScreenForm)
            {
                await ShowAnnotationAsync(sender as Annotation);
                mainForm.EditItem(EditMode.Default);
            }
            else
            {
                // Keeps only links whose source type and indication agree: knowledge items with
                // "PdfKnowledgeItem", references with "PdfAbstract" or "PdfTableOfContents", and
                // task items with "PdfTaskItem". A knowledge item linked as "PdfAbstract", for
                // example, is skipped.
                var entityLink = Enumerable.Where(((GarvetroEntity)(sender as Annotation)).EntityLinks,
                    link => (link.Source is KnowledgeItem && link.Indication.Equals("PdfKnowledgeItem")) ||
                           (link.Source is Reference && (link.Indication.Equals("PdfAbstract", StringComparison.Ordinal) ||
                            link.Indication.Equals("PdfTableOfContents", StringComparison.Ordinal))) ||
                           (link.Source is TaskItem && link.Indication.Equals("PdfTaskItem"))).FirstOrDefault();

                // Without such a link the annotation has no item that can be edited, so nothing
                // opens.
                if (entityLink == null)
                    return;

                switch (entityLink.Source)
                {
                    case KnowledgeItem knowledgeItem:
                        mainForm.ProjectShell.ShowKnowledgeItemFormForExistingItem(mainForm, knowledgeItem);
                        break;
                    case Reference reference:
                        // The filter above lets only the two reference indications through, so one
                        // of these cases always matches.
                        switch (entityLink.Indication)
                        {
                            case "PdfAbstract":
                                mainForm.ProjectShell.ShowAbstractForm(reference);
                                break;
                            case "PdfTableOfContents":
                                mainForm.ProjectShell.ShowTableOfContentsForm(reference);
                                break;
                        }

                        break;
                    case TaskItem taskItem:
                        mainForm.ProjectShell.ShowTaskItemForm(mainForm, taskItem);
                        break;
                }
            }
        }

        /// <summary>
        /// Confirms and carries out the deletion of the annotations and entity links the viewer
        /// reports. Result 0 removes only annotations, and result 1 also removes the linked
        /// quotations, tasks, abstract text or table-of-contents text.
        /// </summary>
        private void PdfWpfViewer_AnnotationDeleting(object sender, AnnotationDeletingArgs args)
        {
            // With neither annotations nor links selected there is nothing to confirm or delete.
            if (!args.Annotations.Any() && !args.EntityLinks.Any())
                return;

            // Stays 0 on the simple yes/no path, so that path removes annotations but keeps source
            // items.
            var result = 0;
            var form = FindForm();
            int count;

            // Collects the links, excluding "SourceAnnotLink" ones, whose source is a knowledge
            // item with quotation type AnnotatedPage.
            var quotationLinks = Enumerable.Where(
                Enumerable.Select(
                    Enumerable.Where(args.EntityLinks, l => !l.Indication.Equals("SourceAnnotLink", StringComparison.Ordinal)),
                    link => new
                    {
                        link,
                        knowledgeItem = link.Source as KnowledgeItem
                    }),
                a => a.knowledgeItem is object && a.knowledgeItem.QuotationType == QuotationType.AnnotatedPage)
            .Select(a => a.link);

            var totalLinkCount = Enumerable.Count(args.EntityLinks, l => !l.Indication.Equals("SourceAnnotLink", StringComparison.Ordinal));
            var quotationLinkCount = Enumerable.Count(quotationLinks);

            // When every counted link is such an annotated-page quotation, which includes the case
            // of no counted links, a yes/no question is enough. For example, 2 such links plus 3
            // annotations ask about 5 items.
            if (quotationLinkCount == totalLinkCount)
            {
                count = quotationLinkCount + Enumerable.Count(args.Annotations);
                if (MessageBox.Show(form,
                        StringUtility.FormatSmart(Strings.UserQuestionSelectionRemoved, count),
                        ProductName, MessageBoxButtons.YesNo) ==
                    DialogResult.No)
                    return;
            }
            else
            {
                // Otherwise the user picks one of two radio buttons, with the first preselected,
                // and the dialog's Result drives the switch below. Closing or cancelling the
                // dialog returns without deleting anything.
                using var message = new GarvetroMessageBox(form)
                {
                    Description = Strings.DeletePdfLink
                };

                // Counts the links carrying one of the four PDF source indications, and this
                // number fills both option texts.
                var pdfSourceCount = Enumerable.Count(args.EntityLinks,
                    link => link.Indication.Equals("PdfKnowledgeItem", StringComparison.Ordinal) ||
                            link.Indication.Equals("PdfAbstract", StringComparison.Ordinal) ||
                            link.Indication.Equals("PdfTableOfContents", StringComparison.Ordinal) ||
                            link.Indication.Equals("PdfTaskItem"));

                var deleteEntityLinksText = StringUtility.FormatSmart(Strings.DeletePdfLink_EntityLink, pdfSourceCount);
                var deleteSourceItemsText = StringUtility.FormatSmart(Strings.DeletePdfLink_SourceItems, pdfSourceCount);

                message.AddRadioButton(deleteEntityLinksText, true);
                message.AddRadioButton(deleteSourceItemsText);
                message.CancelledButton.Visible = true;

                if (message.ShowDialog(form) != DialogResult.OK)
                    return;

                result = message.Result;
            }

            // A result other than 0 or 1 changes nothing.
            switch (result)
            {
                // Removes each link's target annotation from its location and leaves the source
                // items untouched. ToList iterates over a copy taken before any removal, and
                // targets that are not annotations are only reported as a telemetry warning.
                case 0:
                    foreach (var entityLink in args.EntityLinks.ToList())
                    {
                        if (entityLink.Target is Annotation annotation)
                            annotation.Location.Annotations.Remove(annotation);
                        else
                            ApplicationInsights.Telemetry.TrackTrace(
                                "Unexpected data: EntityLink.Target is not Annotation",
                                ApplicationInsights.SeverityLevel.Warning,
                                ("EntityLink.Target", (entityLink.Target).GetType().FullName));
                    }

                    // Annotations passed directly are hidden, not removed from their location.
                    foreach (var annotation in args.Annotations)
                    {
                        annotation.Visible = false;
                    }

                    break;
                // Deletes the source item as well. Quotations and tasks are removed from their
                // reference, while an abstract or table of contents is emptied and only its link
                // is removed from the project, because the reference itself stays.
                case 1:
                    foreach (var entityLink in args.EntityLinks.ToList())
                    {
                        switch (entityLink.Source)
                        {
                            case KnowledgeItem knowledgeItem:
                                switch (entityLink.Indication)
                                {
                                    case "PdfKnowledgeItem":
                                        // Only "PdfKnowledgeItem" links delete the quotation, and
                                        // other indications leave the knowledge item in place.
                                        knowledgeItem.Reference.Quotations.Remove(knowledgeItem);
                                        break;
                                }
                                break;

                            case Reference reference:
                                switch (entityLink.Indication)
                                {
                                    case "PdfAbstract":
                                        reference.Abstract.Text = string.Empty;
                                        Project.EntityLinks.Remove(entityLink);
                                        break;

                                    case "PdfTableOfContents":
                                        reference.TableOfContents.Text = string.Empty;
                                        Project.EntityLinks.Remove(entityLink);
                                        break;
                                }

                                break;
                            case TaskItem taskItem:
                                switch (entityLink.Indication)
                                {
                                    case "PdfTaskItem":
                                        taskItem.Reference.Tasks.Remove(taskItem);
                                        break;
                                }

                                break;
                        }

                        // After the source is handled, the target annotation is removed whatever
                        // the source type was.
                        switch (entityLink.Target)
                        {
                            case Annotation annotation:
                                annotation.Location.Annotations.Remove(annotation);
                                break;
                        }
                    }

                    foreach (var annotation in args.Annotations)
                    {
                        annotation.Visible = false;
                    }

                    break;
            }
        }

        /// <summary>
        /// Auto-exports annotations when a document closes. This needs a live project with the
        /// export setting on, a project type other than InternetExplorer, and a PdfViewControl
        /// sender whose password prompt is inactive and whose document has changed.
        /// </summary>
        private async void PdfWpfViewer_DocumentClosing(object sender, DocumentClosingArgs args)
        {
            if (Project.IsDisposed ||
                !Project.ProjectSettings.AutoExportPdfAnnotations ||
                Project.ProjectType == ProjectType.InternetExplorer ||
                sender is not PdfViewControl { IsPasswordControlActive: false, IsDocumentChanged: true })
                return;

            await AutoExportPdfAsync(args.Location);
        }

        /// <summary>
        /// Refreshes the page count, current page, logical page label and permission indicator
        /// after the viewer loads a different document.
        /// </summary>
        private void PdfWpfViewer_DocumentChanged(object sender, EventArgs e)
        {
            if (_pdfViewControl == null)
                return;

            // A 12-page document shows "/ 12".
            var pageNumber = StringUtility.FormatString("/ {0}", _pdfViewControl.PageCount.ToString());
            statusBar.Panels["PdfPageInfo"].Text = pageNumber;
            pdfPageNumberEditor.Text = _pdfViewControl.CurrentPage.ToString();
            pdfPageNumberEditor.SelectAll();
            pdfPageNumberEditor.SelectionCharOffset = -1;

            var logicalPageNumber = _pdfViewControl.GetLogicalPageNumberFromCurrentPage();
            // When the document gives no logical page label an ellipsis is shown. With a label
            // such as "iv", the panel text ends in "iv)".
            statusBar.Panels["PdfLogicalPageNumber"].Text =
                $"    ({Strings.PageAbbreviated} {(string.IsNullOrEmpty(logicalPageNumber) ? '…'.ToString() : logicalPageNumber)})";

            // Shown only when a document is loaded and it denies at least one permission.
            statusBar.Panels["PdfPermissionInfo"].Visible = _pdfViewControl.Document is not null && _pdfViewControl.Document.IsAnyPermissionDenied;

            // Repeats the main form's last non-empty search on the new document while the sidebar
            // is visible. This lets search results carry over from one document to the next.
            if (_pdfViewControl.Document is not null && _pdfViewControl.IsSidebarVisible)
            {
                var mainForm = GetParentMainForm();
                if (mainForm is not null && mainForm.LastPdfSearch is not null && !string.IsNullOrEmpty(mainForm.LastPdfSearch.Text))
                {
                    _pdfViewControl.Search(mainForm.LastPdfSearch);
                }
            }
        }

        /// <summary>
        /// Logs every viewer exception as a re-raised error, tagged with this control's name. The
        /// event arguments then decide whether to show the message and whether to rethrow.
        /// </summary>
        private void PdfWpfViewer_ExceptionThrow(object sender, ExceptionThrowArgs args)
        {
            ApplicationInsights.Telemetry.TrackException(args.Exception,
                ApplicationInsights.SeverityLevel.Error, ApplicationInsights.ExceptionFlow.ReRaisedException,
                ("Control.Name", Name)
            );

            if (args.ShowErrorMessage)
                MessageBox.Show(FindForm(), args.Exception.Message, ProductName,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);

            // Rethrowing happens only after logging and any message box have completed.
            if (args.Rethrow)
                throw args.Exception;
        }

        private void PdfWpfViewer_Focusing(object sender, EventArgs e)
        {
            pdfWpfElementHost.Focus();
        }

        private void PdfWpfViewer_IsBitmapScalingActiveChanged(object sender, EventArgs e)
        {
            // The sender itself carries the new state and is unboxed to bool, so any other sender
            // type throws InvalidCastException.
            Program.Settings.Preview.IsBitmapScalingActive = (bool)sender;
        }

        private void PdfWpfViewer_IsSidebarVisibleChanged(object sender, EventArgs e)
        {
            if (_pdfViewControl == null)
                return;

            // Only the main form's preview saves sidebar visibility, so previews with another
            // style leave the saved setting alone.
            if (Style == PreviewControlStyle.MainFormPreview)
                Program.Settings.Preview.IsSidebarVisible = _pdfViewControl.IsSidebarVisible;
        }

        /// <summary>
        /// Repeats the page-related updates of the document-changed handler, without the page
        /// count, permission or search steps.
        /// </summary>
        private void PdfWpfViewer_PageNumberChanged(object sender, EventArgs e)
        {
            if (_pdfViewControl == null)
                return;

            var logicalPageNumber = _pdfViewControl.GetLogicalPageNumberFromCurrentPage();
            statusBar.Panels["PdfLogicalPageNumber"].Text =
                $"    ({Strings.PageAbbreviated} {(string.IsNullOrEmpty(logicalPageNumber) ? '…'.ToString() : logicalPageNumber)})";
            pdfPageNumberEditor.Text = _pdfViewControl.CurrentPage.ToString();
            pdfPageNumberEditor.SelectAll();
            pdfPageNumberEditor.SelectionCharOffset = -1;
        }

        /// <summary>
        /// For InternetExplorer projects only, once the user unlocks a PDF, the password that
        /// PdfViewControl.D1284302788628769 returns for the active local path is stored on the
        /// active location.
        /// </summary>
        private async void PdfWpfViewer_PasswordValidatedSuccessfully(object sender, EventArgs e)
        {
            if (_activeLocation == null || Project.ProjectType != ProjectType.InternetExplorer)
                return;

            var password = PdfViewControl.D1284302788628769(_activeUri.GetLocalPathSafe());

            if (!string.IsNullOrEmpty(password))
            {
                try
                {
                    // A failure to store the password is logged and swallowed, so the unlocked
                    // viewer stays usable.
                    await _activeLocation.SetPassword(password);
                }
                catch (Exception ignored)
                {
                    ApplicationInsights.Telemetry.TrackException(ignored);
                }
            }
        }

        /// <summary>
        /// Only fit-page and fit-width modes change the zoom on resize, so only those modes refresh
        /// the zoom caption.
        /// </summary>
        private void PdfWpfViewer_ViewerSizeChanged(object sender, EventArgs e)
        {
            if (_pdfViewControl == null)
                return;

            var mode = _pdfViewControl.PageViewMode;

            switch (mode)
            {
                case PageViewMode.e_fit_page:
                case PageViewMode.e_fit_width:
                    // Saves the previous flag so that an outer suspension survives, and the
                    // finally block restores it even if updating the caption throws.
                    var lastEventsSuspended = _eventsSuspended;

                    try
                    {
                        _eventsSuspended = true;

                        // CurrentZoom is a factor. For example, 0.755 becomes 75.5, which
                        // Convert.ToInt32 rounds to the even 76, giving the caption "76%".
                        var newZoom = Convert.ToInt32(_pdfViewControl.CurrentZoom * 100);
                        zoomToolbar.Tools["ZoomValue"].SharedProps.Caption = $"{newZoom}%";

                        _currentZoom = newZoom;
                    }
                    finally
                    {
                        _eventsSuspended = lastEventsSuspended;
                    }
                    break;
            }
        }

        /// <summary>
        /// Keeps the latest search on the main form so the document-changed handler can repeat it
        /// on the next document.
        /// </summary>
        private void PdfWpfViewer_SearchExecuted(object sender, PdfSearchExecutedEventArgs args)
        {
            var mainForm = GetParentMainForm();
            if (mainForm == null)
                return;

            mainForm.LastPdfSearch = args.PdfSearchInfo;
        }

        /// <summary>
        /// Acts only while the text selection tool is active. Any selection that is not a quotation
        /// selection re-checks the TextSelectionPlus toolbar button.
        /// </summary>
        private void PdfWpfViewer_SelectionChanged(object sender, EventArgs e)
        {
            if (_pdfViewControl.Tool.ToolType != ToolType.TextSelection)
                return;

            if (_pdfViewControl.GetSelectedContentType() != ContentType.QuotationSelection)
                ((StateButtonTool)toolbarsManager.Tools["TextSelectionPlus"]).Checked = true;
        }

        #endregion PdfWpfViewer Methods
    }
}
