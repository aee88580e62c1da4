/*
 * Supplies the PDF side of the preview control: it sets a new knowledge item's page range from the
 * PDF position of its annotation, runs full-text searches in the PDF viewer, and finds existing
 * annotations that fully cover a new selection. It also reads the viewer's selection, relinks
 * source highlights to a new annotation, and answers viewer events by creating items or opening
 * the linked entity. The helpers share the viewer held in _pdfViewControl (also reached through
 * PdfViewControl), the active location and the project's entity links. Page numbers are worked out
 * by offsetting a known printed page number by the distance between PDF page indexes.
 */
using Infragistics.Win;
using Infragistics.Win.UltraWinToolbars;
//using ZenlaNia.Garvetro.Collaboration; (a namespace no part has)
//using ZenlaNia.Garvetro.Controls.Converter; (a namespace no part has)
using ZenlaNia.Garvetro.Controls.Wpf;
//using ZenlaNia.Garvetro.Controls.Wpf.Bookmark; (a namespace no part has)
//using ZenlaNia.Garvetro.Controls.Wpf.Search; (a namespace no part has)
//using ZenlaNia.Garvetro.Extensions; (a namespace no part has)
//using ZenlaNia.Garvetro.Latex; (a namespace no part has)
//using ZenlaNia.Garvetro.Metadata.Xml; (a namespace no part has)
using ZenlaNia.Garvetro.Metadata;
//using ZenlaNia.Garvetro.Models; (a namespace no part has)
//using ZenlaNia.Garvetro.Models.Search; (a namespace no part has)
//using ZenlaNia.Garvetro.Plugins; (a namespace no part has)
//using ZenlaNia.Garvetro.Projects; (a namespace no part has)
//using ZenlaNia.Garvetro.Search.Filters; (a namespace no part has)
using ZenlaNia.Garvetro.Shell.Dialogs;
//using ZenlaNia.Garvetro.Shell.Integration.Word.Controls; (a namespace no part has)
//using ZenlaNia.Garvetro.Shell.Presentation.Styles; (a namespace no part has)
using ZenlaNia.Garvetro.Shell.Providers;
//using ZenlaNia.Garvetro.ViewModels; (a namespace no part has)
using ZenlaNia.Collections;
using ZenlaNia.Controls;
using ZenlaNia.Pdf.Analysis;
using ZenlaNia.Resources;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using PointF = System.Drawing.PointF;

namespace ZenlaNia.Garvetro.Shell.Controls.Preview
{
    public partial class PreviewControl : GarvetroUserControl, IObserveChildControls
    {
        /// <summary>
        /// Defines the page range.
        /// </summary>
        private void DefinePageRange(KnowledgeItem knowledgeItem, Content content)
        {
            // Without a reference there is nothing to derive from, so a non-empty page range read
            // with the selection is copied as is.
            if (knowledgeItem.Reference is null)
            {
                if (!string.IsNullOrEmpty(content.PageRange))
                {
                    knowledgeItem.PageRange = knowledgeItem.PageRange.Update(content.PageRange);
                }
            }
            else
            {
                var reference = knowledgeItem.Reference;


                // Copies only the numbering type from the reference's page range; the page numbers
                // are set by the branches below.
                if (reference.HasCoreField(ReferenceTypeCoreFieldId.PageRange))
                {
                    knowledgeItem.PageRange = knowledgeItem.PageRange.Update(reference.PageRange.NumberingType);
                }

                // Applies only when the reference's Arabic range has as many pages as the open
                // PDF. Example: range starting at 11, quads on page indexes 2 to 3 gives 11 + (2 -
                // 1) = 12 and 12 + (3 - 2) = 13, so "12-13".
                if (reference.HasCoreField(ReferenceTypeCoreFieldId.PageRange) && reference.PageRange != PageRange.Empty && reference.PageRange.NumberingType == NumberingType.Arabic && reference.PageRange.Count == PdfViewControl.PageCount && content.Annotation.Quads.Any())
                {
                    // Special Case: whole document is quoted, the page number range may be plain. Avoid a warning that the page range is wrong.

                    var pageNumber = reference.PageRange.StartPage.Number.Value;
                    // The lowest and highest page indexes of the selection's quads mark the first
                    // and last page it covers.
                    var pageIndexMin = content.Annotation.Quads.Min(q => q.PageIndex);
                    var pageIndexMax = content.Annotation.Quads.Max(q => q.PageIndex);
                    var singleOrStartPageNumber = pageNumber + (pageIndexMin - 1);
                    var endPageNumber = singleOrStartPageNumber + (pageIndexMax - pageIndexMin);
                    // A selection on one page gets a single number rather than a range such as
                    // "12-12".
                    if (singleOrStartPageNumber == endPageNumber)
                    {
                        knowledgeItem.PageRange = knowledgeItem.PageRange.Update(singleOrStartPageNumber.ToString());
                    }
                    else
                    {
                        knowledgeItem.PageRange = knowledgeItem.PageRange.Update(StringUtility.FormatString("{0}-{1}", singleOrStartPageNumber, endPageNumber));
                    }
                }
                else
                {
                    // Looks for another quotation of the same reference whose PDF annotation is in
                    // the open location, whose page range starts with an Arabic number, whose page
                    // count fits its quads, and for which CheckPagePlausibility returns false.
                    // LastOrDefault keeps the last match in the order of the reference's
                    // quotations.
                    var quotation = reference.Quotations.SelectMany(q => q.EntityLinks, (q, e) => new { q, e })
                        .Select(a => new { a.q, a.e, annot = a.e.Target as Annotation })
                        .Where(a => a.q != knowledgeItem &&
                            a.q.PageRange.NumberingType == NumberingType.Arabic &&
                            a.q.PageRange.StartPage.Number.HasValue &&
                            a.e.Indication.Equals("PdfKnowledgeItem", StringComparison.OrdinalIgnoreCase) &&
                            a.annot != null &&
                            PdfViewControl.Location != null &&
                            a.annot.Location != null &&
                            a.annot.Location == PdfViewControl.Location &&
                            !KnowledgeItemUtility.CheckPagePlausibility(a.q, null, false, out var messageBoxShown) &&
                            IsValidRange(a.q, a.annot.Quads) &&
                            a.annot.Quads.Any())
                        .Select(a => new { Quoation = a.q, a.annot.Quads })
                        .LastOrDefault();
#pragma warning disable IDE0045

                    // Offsets the found quotation's printed start page by the page-index distance
                    // to the new selection. Example: found quads start at index 4 with printed
                    // page 20; new quads span 6 to 7; GetDiff gives 2, so "22-23".
                    if (quotation != null)
                    {
                        var quotationPageIndex = quotation.Quads.Min(q => q.PageIndex);
                        var currentQuotationPageNumber = quotation.Quoation.PageRange.StartPage.Number.Value;

                        // The lowest and highest page indexes of the new selection give its first
                        // page and how many pages it spans.
                        var currentPageIndex = content.Annotation.Quads.Min(q => q.PageIndex);
                        var annotMax = content.Annotation.Quads.Max(q => q.PageIndex);
                        var diffNpage = GetDiff(quotationPageIndex, currentPageIndex);

                        var startPage = currentQuotationPageNumber + diffNpage;
                        var endPage = startPage + (annotMax - currentPageIndex);

                        if (startPage == endPage)
                        {
                            knowledgeItem.PageRange = knowledgeItem.PageRange.Update(startPage.ToString());
                        }
                        else
                        {
                            knowledgeItem.PageRange = knowledgeItem.PageRange.Update(StringUtility.FormatString("{0}-{1}", startPage, endPage));
                        }
                    }
                    else
                    {
                        // Repeats the search without the CheckPagePlausibility condition, so any
                        // matching quotation of the same location can serve as the anchor.
                        quotation = reference.Quotations.SelectMany(q => q.EntityLinks, (q, e) => new { q, e })
                        .Select(a => new { a.q, a.e, annot = a.e.Target as Annotation })
                        .Where(a => a.q != knowledgeItem &&
                            a.q.PageRange.NumberingType == NumberingType.Arabic &&
                            a.q.PageRange.StartPage.Number.HasValue &&
                            a.e.Indication.Equals("PdfKnowledgeItem", StringComparison.OrdinalIgnoreCase) &&
                            a.annot != null &&
                            PdfViewControl.Location != null &&
                            a.annot.Location != null &&
                            a.annot.Location == PdfViewControl.Location &&
                            IsValidRange(a.q, a.annot.Quads) &&
                            a.annot.Quads.Any())
                        .Select(a => new { Quoation = a.q, a.annot.Quads })
                        .LastOrDefault();

                        // Same offset arithmetic as above, now anchored on the quotation found by
                        // the second search.
                        if (quotation != null)
                        {
                            var quotationPageIndex = quotation.Quads.Min(q => q.PageIndex);
                            var currentQuotationPageNumber = quotation.Quoation.PageRange.StartPage.Number.Value;

                            var currentPageIndex = content.Annotation.Quads.Min(q => q.PageIndex);
                            var annotMax = content.Annotation.Quads.Max(q => q.PageIndex);
                            var diffNpage = GetDiff(quotationPageIndex, currentPageIndex);

                            var startPage = currentQuotationPageNumber + diffNpage;
                            var endPage = startPage + (annotMax - currentPageIndex);

                            if (startPage == endPage)
                            {
                                knowledgeItem.PageRange = knowledgeItem.PageRange.Update(startPage.ToString());
                            }
                            else
                            {
                                knowledgeItem.PageRange = knowledgeItem.PageRange.Update(StringUtility.FormatString("{0}-{1}", startPage, endPage));
                            }
                        }
                        else if (!string.IsNullOrEmpty(content.PageRange))
                        {
                            knowledgeItem.PageRange = knowledgeItem.PageRange.Update(content.PageRange);
                        }
                    }

#pragma warning restore IDE0045
                }
            }
        }
        /// <summary>
        /// The result always equals target - source. Example: GetDiff(4, 7) is 3, GetDiff(7, 4) is
        /// -3, and equal inputs give 0.
        /// </summary>
        private int GetDiff(int source, int target)
        {
            if (source < target)
            {
                return target - source;
            }
            if (source > target)
            {
                return (source - target) * -1;
            }
            return 0;
        }
        /// <summary>
        /// Returns true only when a one-page range sits on quads of a single page, or a range of
        /// several pages sits on quads spanning at least two distinct pages; a null item, no quads,
        /// or a range count of zero gives false.
        /// </summary>
        private bool IsValidRange(KnowledgeItem knowledgeItem, IEnumerable<Pdf.Analysis.Quad> quads)
        {
            if (knowledgeItem is null || !quads.Any()) return false;
            var isSinglePage = quads.Select(q => q.PageIndex).Distinct().Count() < 2;
            if (knowledgeItem.PageRange.Count == 1 && isSinglePage) return true;
            else if (knowledgeItem.PageRange.Count > 1 && !isSinglePage) return true;
            else return false;
        }
        /// <summary>
        /// Searches in the pdf document.
        /// </summary>
        public async Task ExecutePdfSearch(Search.Query query)
        {
            // Searches only when a query exists and the PDF preview is active.
            if (query is null) return;
            if (ActivePreviewType != PreviewType.Pdf) return;

            var textTerm = string.Empty;
            // Takes the first full-text term query; a text query whose term is an unparsed regular
            // expression is skipped, leaving the term empty.
            var fullTextQuery = query.GetTermQueries()
                .Where(termQuery => termQuery.IsFullTextTermQuery(Project))
                .FirstOrDefault();
            if (fullTextQuery != null && !(fullTextQuery.QueryType == Search.QueryType.TextQuery && ((Search.TextQuery)fullTextQuery).TextTerm.IsUnparsedRegex))
            {
                textTerm = fullTextQuery.Term.OriginalString;
            }
            // Strips spaces, no-break spaces and asterisks from both ends, so "*climate*" is
            // searched as "climate"; a term that ends up empty stops the search.
            textTerm = textTerm.Trim(' ', '\u00A0', '*');
            if (string.IsNullOrEmpty(textTerm)) return;
            // Opens the viewer sidebar and stores that choice in the preview settings before the
            // search starts.
            _pdfViewControl.IsSidebarVisible = true;
            Program.Settings.Preview.IsSidebarVisible = true;
            var pdfSearchInfo = new PdfSearchInfo(textTerm, Search.QueryEngine.MatchCase, Search.QueryEngine.MatchWholeWord);
            await PdfViewControl.Search(pdfSearchInfo);
        }
        /// <summary>
        /// Finds the annotation.
        /// </summary>
        private IEnumerable<Annotation> FindAnnotationViaHitTest(QuotationType quotationtype, short relevance, Annotation newAnnotation)
        {
            // Returns an empty sequence when there is no new annotation, no viewer or no open
            // location.
            if (newAnnotation is null || _pdfViewControl is null || _pdfViewControl.Location is null) return Enumerable.Empty<Annotation>();
            // Keeps the PDF knowledge-item links in the open location whose annotation has an
            // adornment canvas in the viewer. The quotation type must always match; a relevance of
            // -1 accepts any relevance.
            var entityLinks = _pdfViewControl.Location.Project.EntityLinks.ToList().Where(entityLink => entityLink.Indication.Equals("PdfKnowledgeItem", StringComparison.OrdinalIgnoreCase)
                && entityLink.Source is KnowledgeItem
                && entityLink.Target is Annotation
                && (((KnowledgeItem)entityLink.Source).QuotationType == quotationtype && ((KnowledgeItem)entityLink.Source).Relevance == relevance || ((KnowledgeItem)entityLink.Source).QuotationType == quotationtype && relevance == -1)
                && ((Annotation)entityLink.Target).Location == _pdfViewControl.Location
                && _pdfViewControl.AdornmentCanvases.FirstOrDefault(ap => ap.Annotation == entityLink.Target) != null)
                .ToList();

            // Orders the candidates by their canvas ZIndex, highest first, so the topmost
            // annotation comes first in the result.
            entityLinks = entityLinks.OrderByDescending(el => _pdfViewControl.AdornmentCanvases.FirstOrDefault(ap => ap.Annotation == el.Target).ZIndex).ToList();

            var annotationList = entityLinks.Select(el => el.Target as Annotation).ToList();

            var resultList = new List<Annotation>();

            foreach (var annotation in annotationList)
            {
                // Counts the pairs in which an existing quad contains a new quad and compares that
                // count with the number of new quads. Example: three new quads each lying inside
                // one quad of the candidate give 3 == 3, so the candidate is kept.
                var isAnnotationInside = newAnnotation.Quads.SelectMany(qA => annotation.Quads, (qA, qB) => new { qA, qB })
                    .Where(a => a.qB.Contains(a.qA, true))
                    .Select(a => a.qA).Count()
                    == newAnnotation.Quads.Count();
                if (isAnnotationInside == true) resultList.Add(annotation);
            }
            return resultList;

        }
        private MainForm GetParentMainForm()
        {
            // Walks up the parent chain to the first Form; the result is null if that form is not
            // a MainForm or if no Form is found.
            var control = TraversParent(this);
            return control is MainForm ? (MainForm)control : null;
        }

        private Form TraversParent(Control control)
        {
            if (control.Parent is Form) return (Form)control.Parent;
            else if (control.Parent != null) return TraversParent(control.Parent);
            else return null;
        }
        /// <summary>
        /// Gets the pdf content.
        /// </summary>
        private Content GetPdfContentInfo(int maxWordCount, bool quadsOnly = false, params ContentType[] acceptedContentSourceTypes)
        {
            // Returns null when there is no viewer or when the selection's content type is not in
            // the accepted list.
            if (_pdfViewControl is null) return null;

            var sourceType = _pdfViewControl.GetSelectedContentType();

            // Calling without any accepted types passes an empty array, so no type is accepted and
            // the result is null; only an explicit null skips this check.
            if (acceptedContentSourceTypes != null && !acceptedContentSourceTypes.Contains(sourceType)) return null;

            var contentInfo = _pdfViewControl.GetSelectedContentFromType(sourceType, maxWordCount, quadsOnly, true);

            return contentInfo;
        }

        /// <summary>
        /// Removes and relinks pdf sources.
        /// </summary>
        /// <param name="contentInfo">Take the values from.</param>
        private void RemoveAndRelinkPdfSources(Content contentInfo)
        {
            // Adds the new annotation to the active location if it is not there yet, so it can be
            // found before the links below point at it.
            if (!_activeLocation.Annotations.Contains(contentInfo.Annotation)) _activeLocation.Annotations.Add(contentInfo.Annotation);
            if (contentInfo.Sources.Any())
            {
                // remove current links
                CollectionUtility.RemoveAll(Project.EntityLinks, link => contentInfo.Sources.Contains(link.Target) && link.Source is KnowledgeItem);
                // add new links
                foreach (var highlight in contentInfo.Sources)
                {
                    // The hidden highlight stays in the project, linked to the new annotation with
                    // the indication "SourceAnnotLink".
                    highlight.Visible = false;
                    Project.EntityLinks.Add(highlight, contentInfo.Annotation, "SourceAnnotLink");
                }
            }
        }

        /// <summary>
        /// Shows one radio button per option, preselecting the one at selectedIndex, and returns
        /// the chosen index from the message box.
        /// </summary>
        private int ShowMessageBox(string description, int selectedIndex, out bool dontShowAgainMessageBox, params string[] options)
        {
            using (var messageBox = new GarvetroMessageBox(FindForm()))
            {
                messageBox.Description = description;

                foreach (var option in options)
                {
                    messageBox.AddRadioButton(option, options.IndexOf(option) == selectedIndex);
                }

                messageBox.CancelledButton.Visible = true;
                messageBox.DontShowAgainCheckBox.Visible = true;

                // Any result other than OK returns -1 and resets the don't-show-again flag, so a
                // cancelled dialog never stores that choice.
                if (messageBox.ShowDialog(FindForm()) != DialogResult.OK)
                {
                    dontShowAgainMessageBox = false;
                    return -1;
                }

                dontShowAgainMessageBox = messageBox.DontShowAgainCheckBox.Checked;
                return messageBox.Result;
            }
        }
        internal void ShowPdfExportDialog()
        {
            // Hands the open location and the active URI to the project shell's export dialog;
            // without a viewer nothing happens.
            if (_pdfViewControl is null) return;
            var mainForm = (TopLevelControl as ProjectShellForm);
            mainForm.ProjectShell.ShowPdfExportDialog(mainForm, _pdfViewControl.Location, ActiveUri);
        }
        /// <summary>
        /// Hides the save-local-copy button while the document opens and shows it again only when
        /// the conditions below hold.
        /// </summary>
        void ShowPdfWpf()
        {
            toolbarsManager.Tools["SaveLocalPdfCopy"].SharedProps.Caption = Resources.ControlTexts.PreviewControl_saveLocalCopy;
            toolbarsManager.Tools["SaveLocalPdfCopy"].SharedProps.Visible = false;
            PdfViewControl.OpenDocument(_activeLocation, _activeUri.GetLocalPathSafe(), null);
            // Refreshes the caching status before the visibility check below reads CachingStatus.
            _activeLocation?.Address.RefreshCachingStatus();
            ActivePreviewType = PreviewType.Pdf;
            // The button shows only with owner access, the default control style, a file-linked
            // resource and a cached copy.
            toolbarsManager.Tools["SaveLocalPdfCopy"].SharedProps.Visible = Project.DesktopProjectConfiguration.Permissions.PermissionResolved == ProjectPermissionResolved.OwnerAccess && _style == PreviewControlStyle.Default && _activeLocation.Address.LinkedResourceType == LinkedResourceType.File && _activeLocation.Address.CachingStatus == CachingStatus.IsCached;
        }

        void UpdatePdfViewer()
        {
            if (_pdfViewControl == null) return;
            // Forwards the application idle signal to the viewer; without a viewer nothing
            // happens.
            _pdfViewControl.ApplicationIdle();
        }

        private async void PdfWpfViewer_AnnotationCreating(object sender, AnnotationCreatingArgs e)
        {


            // Each creation request from the viewer goes to its own handler; types not listed here
            // are ignored.
            switch (e.Type)
            {
                case AnnotationCreatingType.CreateReference:
                    await CreateKnowledgeItemFromPdfSelectionAsync(QuotationType.ParaPhrase);
                    break;
                case AnnotationCreatingType.CreateIdea:
                    await CreateKnowledgeItemFromPdfSelectionAsync(QuotationType.Idea, e.IsSourceToolMarker);
                    break;
                case AnnotationCreatingType.CreateTask:
                    NewReferenceTask(KnownTaskName.Custom, false);
                    break;
                case AnnotationCreatingType.CreateBookmarksToc:
                    CreateToCFromDocumentBookmarks();
                    break;
                case AnnotationCreatingType.CreateBookmarkKeywords:
                    CreateKeywordsFromCurrentSelection();
                    break;
                case AnnotationCreatingType.CreateKnowledgeItemColor:
                    CreateColoredHighlight(e.ContentInfo, e.Relevance, e.IsSourceToolMarker);
                    break;
            }


        }
        private async void PdfWpfViewer_AnnotationDisplaying(object sender, EventArgs e)
        {
            MainForm mainForm = (MainForm)TopLevelControl;
            // With the center pane collapsed, or the full-screen preview form visible, the event
            // goes to the edit handler instead of showing the linked entity.
            if (mainForm.IsCenterPaneCollapsed || (mainForm.IsPreviewFullScreenForm && mainForm.Visible))
            {
                PdfWpfViewer_AnnotationEdited(sender, e);
            }
            else
            {
                await ShowAnnotationAsync(sender as Annotation);
            }
        }

        private async void PdfWpfViewer_AnnotationHighlighted(object sender, EventArgs e)
        {
            MainForm mainForm = (MainForm)TopLevelControl;
            // Highlighting shows the linked entity only while the center pane is visible and the
            // full-screen preview form is not showing.
            if (mainForm.IsCenterPaneCollapsed || (mainForm.IsPreviewFullScreenForm && mainForm.Visible)) return;
            await ShowAnnotationAsync(sender as Annotation);
        }
        Task ShowAnnotationAsync(Annotation annotation)
        {
            if (annotation is null) return Task.CompletedTask;

            // Looks for the annotation's link in a fixed order: knowledge item, then task, then
            // abstract, then table of contents. These indication checks compare by exact,
            // case-sensitive text.
            var entityLink = annotation.EntityLinks.Where(link => link.Source is KnowledgeItem && link.Indication.Equals("PdfKnowledgeItem")).FirstOrDefault();

            if (entityLink is null)
            {
                entityLink = annotation.EntityLinks.Where(link => link.Source is TaskItem && link.Indication.Equals("PdfTaskItem")).FirstOrDefault();
            }
            if (entityLink is null)
            {
                entityLink = annotation.EntityLinks.Where(link => link.Source is Reference && link.Indication.Equals("PdfAbstract")).FirstOrDefault();
            }
            if (entityLink is null)
            {
                entityLink = annotation.EntityLinks.Where(link => link.Source is Reference && link.Indication.Equals("PdfTableOfContents")).FirstOrDefault();
            }
            // An annotation with none of these links completes at once without opening anything.
            if (entityLink is null) return Task.CompletedTask;

            var mainForm = (MainForm)TopLevelControl;
            // Opens or shows the linked entity in the main form, passing the indication of the
            // link that was found.
            return mainForm.CreateOrShowPdfLinkAsync(entityLink.Source, entityLink.Indication, true);
        }

    }

}
