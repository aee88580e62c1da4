//using ZenlaNia.AI; (a namespace no part has)
//using ZenlaNia.AI.Converters; (a namespace no part has)
//using ZenlaNia.Annotations; (a namespace no part has)
using ZenlaNia.Azure.Shared;
using ZenlaNia.Garvetro.Controls.Wpf;
using ZenlaNia.Garvetro.Controls;
//using ZenlaNia.Garvetro.Shell.Configurations; (a namespace no part has)
//using ZenlaNia.Garvetro.Shell.Controls.Preview.PdfViewer; (a namespace no part has)
//using ZenlaNia.Garvetro.Shell.Controls.Preview.Utils; (a namespace no part has)
//using ZenlaNia.Garvetro.Shell.Controls.TaskPaneControls; (a namespace no part has)
//using ZenlaNia.Garvetro.Shell.Controls.Wpf; (a namespace no part has)
using ZenlaNia.Garvetro.Shell.Controls;
//using ZenlaNia.Garvetro.Shell.Forms; (a namespace no part has)
//using ZenlaNia.Garvetro.Shell.Helpers; (a namespace no part has)
using ZenlaNia.Garvetro.Shell.Properties;
using ZenlaNia.Garvetro.Metadata;
//using ZenlaNia.Garvetro.ReferenceSources; (a namespace no part has)
//using ZenlaNia.Garvetro.ReferenceSources.Epub; (a namespace no part has)
//using ZenlaNia.Garvetro.ReferenceSources.Epub.NextGen; (a namespace no part has)
//using ZenlaNia.Garvetro.Remote; (a namespace no part has)
//using ZenlaNia.Garvetro.Reporting; (a namespace no part has)
//using ZenlaNia.Garvetro.Security; (a namespace no part has)
//using ZenlaNia.Garvetro.Shell.Win32; (a namespace no part has)
//using ZenlaNia.Garvetro.Exceptions; (a namespace no part has)
using ZenlaNia.Garvetro;
using ZenlaNia.Collections;
//using ZenlaNia.Controls.BackStage; (a namespace no part has)
//using ZenlaNia.Controls.Interfaces; (a namespace no part has)
//using ZenlaNia.Controls.Wpf.PdfViewer; (a namespace no part has)
using ZenlaNia.Controls;
using ZenlaNia.Epub;
//using ZenlaNia.Collaboration.I18N; (a namespace no part has)
//using ZenlaNia.Net.Http; (a namespace no part has)
//using ZenlaNia.Office.WordAddIn; (a namespace no part has)
//using ZenlaNia.Pdf.Annotations; (a namespace no part has)
using ZenlaNia.Pdf;
using ZenlaNia.Resources;
//using ZenlaNia.Resources.Extensions; (a namespace no part has)
using ZenlaNia.Security;
using ZenlaNia.WordProcessing;
using ZenlaNia;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Web;
using System.Windows.Documents;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinToolbars;
using Microsoft.Win32;
using Newtonsoft.Json;
using ZenlaNia.ApplicationInsights;
//using ZenlaNia.Logging; (a namespace no part has)
using Task = System.Threading.Tasks.Task;
//using Thinktecture.IdentityModel.Client; (a namespace no part has)
//using SheetType = ZenlaNia.Garvetro.Shell.Configurations.SheetType; (a namespace no part has)

namespace ZenlaNia.Garvetro.Shell.Controls.Preview
{
    #region Basic Classes

    /// <summary>
    /// Keeps an in-memory registry that pairs source URIs with the local cache files used to
    /// preview them, and uses it to look up, translate back and delete those files.
    /// PreviewFileCache.Put records a pair. Later lookups go through the same static list by
    /// comparing URIs. Clear removes both the cache folder on disk and the list. The PreviewControl
    /// part auto-exports a location's annotations into its PDF, and only from a main-form preview.
    /// It also navigates the PDF viewer to the annotation linked to a knowledge item or task item,
    /// caching a remote PDF first behind a progress dialog.
    /// </summary>
    internal class PreviewFileCacheInfo
    {
        public PreviewFileCacheInfo(Uri sourceUri, Uri cacheUri, bool hideFromTranslation = false, bool isRandomFileName = false)
        {
            SourceUri = sourceUri;
            CacheUri = cacheUri;
            HideFromTranslation = hideFromTranslation;
            IsRandomFileName = isRandomFileName;
        }
        public bool HideFromTranslation { get; private set; }
        public Uri CacheUri { get; private set; }
        public bool IsRandomFileName { get; private set; }
        public Uri SourceUri { get; private set; }
    }

    /// <summary>
    /// Shared by every caller in the process because the class and its list are static. Entries are
    /// never replaced, so several entries may share a source or cache URI, and the Find-based
    /// lookups return the earliest one added.
    /// </summary>
    internal static class PreviewFileCache
    {
        /// <summary>
        /// Holds one entry per Put call, in insertion order; created once by the static constructor
        /// and emptied only by Clear or Delete.
        /// </summary>
        private static List<PreviewFileCacheInfo> _innerList;

        static PreviewFileCache()
        {
            _innerList = new List<PreviewFileCacheInfo>();
        }

        #region Methods

        /// <summary>
        /// Deletes the whole cache folder recursively, not only the files listed, so files unknown
        /// to the list are removed too.
        /// </summary>
        public static void Clear()
        {
            // We cannot use AppExtensions.CacheDirectory.GetDirectories()
            // because there might be still leftover preview files of a
            // different Garvetro installation.

            try
            {
                // The folder path is resolved twice; if the folder vanishes between the check and
                // the delete, the exception is caught below.
                if (Directory.Exists(Program.Engine.DesktopEngineConfiguration.GetFolderPath(GarvetroFolder.Cache)))
                {
                    Directory.Delete(Program.Engine.DesktopEngineConfiguration.GetFolderPath(GarvetroFolder.Cache), true);
                }
            }
            catch (Exception exception)
            {
                // A failed delete is only tracked as a warning; the list is still cleared
                // afterwards, so the registry can end up empty while files remain on disk.
                exception.TrackException(SeverityLevel.Warning);
            }

           
            // Then remove the regular list of cached uris

            _innerList.Clear();
        }

        /// <summary>
        /// Accepts either a cache URI or a source URI. For example, with an entry (source S, cache
        /// C), both Delete(S) and Delete(C) start deletion of file C and remove the entry.
        /// </summary>
        public static void Delete(Uri uri)
        {
            List<PreviewFileCacheInfo> foundList = _innerList.FindAll(item => item.CacheUri == uri);

            foreach (PreviewFileCacheInfo item in foundList)
            {
                // File deletion runs as a separate task per entry, so the file may still exist
                // when this method returns.
                new DeleteFileTask(item.CacheUri.GetLocalPathSafe()).Start();
            }

            foundList = _innerList.FindAll(item => item.SourceUri == uri);

            foreach (PreviewFileCacheInfo item in foundList)
            {
                new DeleteFileTask(item.CacheUri.GetLocalPathSafe()).Start();
            }

            // Entries are removed only after every matching file task has been started, because
            // the removal needs the same matches and the tasks need the cache paths.
            _innerList.RemoveAll(item => item.CacheUri == uri);
            _innerList.RemoveAll(item => item.SourceUri == uri);
        }

        /// <summary>
        /// Returns null when no entry exists or when the recorded cache file is no longer on disk.
        /// In the second case the stale entry stays in the list.
        /// </summary>
        public static Uri FindCacheFileForSource(Uri sourceUri)
        {
            PreviewFileCacheInfo foundItem = _innerList.Find(item => item.SourceUri == sourceUri);

            if (foundItem == null || !File.Exists(foundItem.CacheUri.GetLocalPathSafe())) return null;

            return foundItem.CacheUri;
        }

        /// <summary>
        /// Checks only the registry, not whether the file still exists.
        /// </summary>
        public static bool IsCacheFile(Uri cacheUri)
        {
            return _innerList.Any(item => item.CacheUri == cacheUri);
        }

        /// <summary>
        /// An unknown URI yields false; with duplicate cache URIs only the first entry's flag
        /// counts.
        /// </summary>
        public static bool IsRandomFileName(Uri cacheUri)
        {
            var foundItem = _innerList.Where(item => item.CacheUri == cacheUri).FirstOrDefault();

            return foundItem != null ? foundItem.IsRandomFileName : false;
        }

        /// <summary>
        /// No duplicate check: putting the same source twice adds a second entry that
        /// FindCacheFileForSource will not reach while the first remains.
        /// </summary>
        public static void Put(Uri sourceUri, Uri cacheUri, bool hideFromTranslation = false, bool isRandomFileName = false)
        {
            _innerList.Add(new PreviewFileCacheInfo(sourceUri, cacheUri, hideFromTranslation, isRandomFileName));
        }

        /// <summary>
        /// Entries flagged HideFromTranslation are skipped. An unknown or hidden cache URI comes
        /// back unchanged, so callers always get a usable URI and never null for non-null input.
        /// </summary>
        public static Uri TranslateToSource(Uri cacheUri)
        {
            PreviewFileCacheInfo foundItem = _innerList.Find(item => item.HideFromTranslation == false && item.CacheUri == cacheUri);

            if (foundItem == null) return cacheUri;

            return foundItem.SourceUri;
        }

        #endregion
    }

    #endregion

    /// <summary>
    /// Represents a generic preview container. (PDF, HTML, Image, UnknownType)
    /// </summary>
    public partial class PreviewControl : Controls.GarvetroUserControl, IObserveChildControls
    {
        private static Guid IID_IWebBrowserApp = new Guid("0002DF05-0000-0000-C000-000000000046");

        /// <summary>
        /// Groups the inputs for a background job that saves browser HTML as a PDF, so they can
        /// travel as one worker argument.
        /// </summary>
        private class BrowserSaveHtmlAsPdfBackgroundWorkerArgument
        {
            public string Html { get; set; }
            public Uri Url           { get; set; }
            public PreviewType PreviewType { get; set; }
            public string SourceName { get; set; }
        }

        #region Private Classes

        private class DownloadProgressInfo
        {
            public bool? HasUnknownContentLength { get; set; }
            public string Status { get; set; }
        }

        /// <summary>
        /// Carries the state of one download between steps: the URI being fetched, any relayed URI,
        /// credential and authentication flags, and the target cache file.
        /// </summary>
        private class DownloadInfo
        {
            public Uri ActiveUri { get; set; }

            public bool AuthenticationRequired { get; set; }

            public ICredentials Credentials { get; set; }

            public Uri CacheUri { get; set; }

            /// <summary>
            /// Gets or sets a value indicating whether to use a random file name
            /// </summary>
            public bool IsRandomFileName { get; set; }

            public PreviewType PreviewType { get; set; }

            public bool ProxyAuthenticationRequired { get; set; }

            public Uri RelayedUri { get; set; }
        }

        /// <summary>
        /// Pairs a control with a vertical distance measured from its bottom to a top edge.
        /// </summary>
        private class WrapInfo
        {
            public WrapInfo(Control pushedControl, int bottomToTopDistance)
            {
                PushedControl = pushedControl;
                BottomToTopDistance = bottomToTopDistance;
            }

            public Control PushedControl { get; private set; }
            public int BottomToTopDistance { get; private set; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Exports the annotations of the location into its pdf file.
        /// </summary>
        /// <param name="location">A location.</param>
        public async Task AutoExportPdfAsync(Location location)
        {
            // The outer catch keeps any failure, including ones in the precondition checks, from
            // escaping this async method; such failures are only tracked.
            try
            {
                #region Preconditions

                // Leaves silently without a viewer, location or live project, or during system
                // shutdown.
                if (_pdfViewControl is null || location is null || Project is null || Project.IsDisposed || FormBase.SystemShutdown)
                    return;

                // If another main form shows the same pdf location, the auto export is prevented.

                switch (_style)
                {
                    // Only a main-form preview exports. If another main form of the same shell
                    // already shows this location as a PDF, this one returns without exporting, so
                    // the same file is exported from a single form.
                    case PreviewControlStyle.MainFormPreview:

                        Control topLevelControl = this.TopLevelControl;
                        if (topLevelControl is MainForm mainForm && !mainForm.IsDisposed)
                        {
                            bool? any = mainForm.ProjectShell?.MainForms.Any(f => f._previewControl != this && f._previewControl?._pdfViewControl != null && f._previewControl?._style == PreviewControlStyle.MainFormPreview && f._previewControl?.ActivePreviewType == PreviewType.Pdf && f._previewControl?.ActiveLocation == location);
                            // A null result, which occurs when the form has no ProjectShell,
                            // counts as "no other form", and the export goes ahead.
                            if (any.GetValueOrDefault(false))
                                return;
                        }
                        else
                            return;

                        break;

                    // Every other preview style returns without exporting.
                    default:
                        return;
                }

                // Only locally stored PDFs (relative file, attachment, embedded file) are written
                // to; remote and other resource types return here.
                switch (location.Address.LinkedResourceType)
                {
                    case LinkedResourceType.RelativeFileUri:
                    case LinkedResourceType.Attachment:
                    case LinkedResourceType.EmbeddedFile:
                        // only allowed resource types.
                        break;

                    default:
                        // Forbid all other resource types.
                        return;
                }

                #endregion
                // Existing Ink annotations in the file are removed before export. Both program and
                // document annotations are then written, along with metadata. The password is
                // looked up by the resolved local path of the location.
                PdfExportOptions exportOptions = new PdfExportOptions()
                {
                    DeleteExistingAnnotations = true,
                    DeleteExistingAnnotationTypes = new AnnotType[] { AnnotType.Ink },
                    ExportGarvetroAnnotations = true,
                    Password = _pdfViewControl.GetPassword(location.Address.Resolve().GetLocalPathSafe()),
                    ExportDocumentAnnotations = true,
                    UpdateMetadata = true,
                };
                UltraDesktopAlertShowWindowInfo windowInfo = null;
                try
                {
                    // Mark: If the project is read-only, we must remove states like SELECTION, MOVE and RESIZE
                    if (Project.DesktopProjectConfiguration.Permissions.PermissionResolved == ProjectPermissionResolved.ReadOnly)
                        location.RemoveInvisibleAnnotations();
                    await location.ExportPdfAsync(exportOptions);
                }
                catch (InvalidOperationException ex)
                {
                    windowInfo = new UltraDesktopAlertShowWindowInfo()
                    {
                        Caption = Strings.AutomatikPdfExportErrorCaption,
                        Text = Strings.PdfExport_InvalidOperationException,
                        Image = Properties.Resources.Error
                    };
                    ex.TrackException();
                }
                catch (InvalidDataException ex)
                {
                    windowInfo = new UltraDesktopAlertShowWindowInfo()
                    {
                        Caption = Strings.AutomatikPdfExportErrorCaption,
                        Text = Strings.PdfExport_InvalidDataException,
                        Image = Properties.Resources.Error
                    };
                    ex.TrackException();
                }
                catch (DocumentPermissionViolationException ex)
                {
                    // The violated permissions are turned into a description that is inserted into
                    // the localized message.
                    string violationPermissionDescription = ex.ViolationPermissions.FindDescription();

                    windowInfo = new UltraDesktopAlertShowWindowInfo()
                    {
                        Caption = Strings.AutomatikPdfExportErrorCaption,
                        Text = StringUtility.FormatString(Strings.PdfExport_DocumentPermissionViolationException, violationPermissionDescription),
                        Image = Properties.Resources.Error
                    };
                    ex.TrackException();
                }
                catch (DocumentSecurityException ex)
                {
                    windowInfo = new UltraDesktopAlertShowWindowInfo()
                    {
                        Caption = Strings.AutomatikPdfExportErrorCaption,
                        Text = Strings.PdfExport_DocumentSecurityException,
                        Image = Properties.Resources.Error
                    };
                    ex.TrackException();
                }
                catch (IOException ex)
                {
                    windowInfo = new UltraDesktopAlertShowWindowInfo()
                    {
                        Caption = Strings.AutomatikPdfExportErrorCaption,
                        Text = ex.Message,
                        Image = Properties.Resources.Error
                    };
                    ex.TrackException();
                }
                catch (Exception ex)
                {
                    windowInfo = new UltraDesktopAlertShowWindowInfo()
                    {
                        Caption = Strings.AutomatikPdfExportErrorCaption,
                        Text = ex.Message,
                        Image = Properties.Resources.Error
                    };
                    ex.TrackException();
                }

                // The alert appears only if an export failed, and it appears on the primary main
                // form of the active shell, which need not be the form hosting this control. It is
                // shown for 3000 ms.
                if (windowInfo != null && Program.ActiveProjectShell?.PrimaryMainForm != null)
                {
                    MainForm mainForm = Program.ActiveProjectShell.PrimaryMainForm;
                    mainForm.ShowDesktopAlert(windowInfo, 3000);
                }
            }
            catch (Exception ex)
            {
                ex.TrackException();
            }
        }

        /// <summary>
        /// Picks the link by what the knowledge item mirrors. Abstract and table-of-contents links
        /// use the item's reference as source, and every other item is itself the source. First()
        /// throws if no matching link exists, so a link must already be present.
        /// </summary>
        public async Task GoToPdfAbstract(Form owner, KnowledgeItem knowledgeItem)
        {
            if (PdfViewControl is null)
                return;

            EntityLink pdfLink = null;
            var mirrorsReferencePropertyId = knowledgeItem.MirrorsReferencePropertyId;
            if (mirrorsReferencePropertyId == ReferencePropertyId.Abstract)
                pdfLink = Project.EntityLinks.Where(item => item.Source == knowledgeItem.Reference && item.Indication.Equals("PdfAbstract", StringComparison.Ordinal)).First();
            else if (mirrorsReferencePropertyId == ReferencePropertyId.TableOfContents)
                pdfLink = Project.EntityLinks.Where(item => item.Source == knowledgeItem.Reference && item.Indication.Equals("PdfTableOfContents", StringComparison.Ordinal)).First();
            else
                pdfLink = Project.EntityLinks.Where(item => item.Source == knowledgeItem && item.Indication.Equals("PdfKnowledgeItem", StringComparison.Ordinal)).First();

            // The direct cast throws if the link target is not an Annotation.
            Annotation annotation = (Annotation)pdfLink.Target;

            // Refreshes the status before it is tested, so a file cached since the last check is
            // not downloaded again.
            annotation?.Location?.Address?.RefreshCachingStatus();

            // A remote PDF that is not cached yet is cached first. The caching task is then
            // awaited inside a progress dialog owned by the given form, so the viewer opens a
            // local copy.
            if (annotation?.Location?.Address?.LinkedResourceType == LinkedResourceType.RemotePdf && annotation?.Location?.Address?.CachingStatus != CachingStatus.Cached)
            {
                annotation.Location?.Address?.CacheAsync();

                var task = annotation.Location?.Address?.GetCachingTask(true);
                if (task != null)
                {
                    await GenericProgressDialog.RunTask(owner, task);
                }
            }

            // The preview is reloaded only when it shows another location or is not in PDF mode,
            // which avoids reloading a document already open.
            if (_activeLocation != annotation.Location || ActivePreviewType != PreviewType.Pdf)
                ShowLocationPreview(annotation.Location);

            // Scrolls to and selects the linked annotation in the loaded PDF.
            _pdfViewControl.GoToLink(pdfLink);
        }

        /// <summary>
        /// Go to the pdf selection of the task item
        /// </summary>
        public async Task GoToPdfTaskItem(Form owner, TaskItem taskItem)
        {
            if (_pdfViewControl is null)
                return;

            // Only links marked PdfTaskItem whose source is this task item count; First() throws
            // when none exists.
            EntityLink pdfLink = Project.EntityLinks.Where(item => item.Source == taskItem && item.Indication.Equals("PdfTaskItem", StringComparison.Ordinal)).First();
            Annotation annotation = (Annotation)pdfLink.Target;

            // Same caching sequence as GoToPdfAbstract: refresh, cache if remote and uncached,
            // wait in a progress dialog.
            annotation?.Location?.Address?.RefreshCachingStatus();

            if (annotation?.Location?.Address?.LinkedResourceType == LinkedResourceType.RemotePdf && annotation?.Location?.Address?.CachingStatus != CachingStatus.Cached)
            {
                annotation.Location?.Address?.CacheAsync();
                var task = annotation.Location?.Address?.GetCachingTask(true);
                if (task != null)
                {
                    await GenericProgressDialog.RunTask(owner, task);
                }
            }

            // Keeps the open document when it already shows this location as a PDF, then navigates
            // to the link.
            if (_activeLocation != annotation.Location || ActivePreviewType != PreviewType.Pdf)
                ShowLocationPreview(annotation.Location);

            _pdfViewControl.GoToLink(pdfLink);
        }

        #endregion

        #region Delegates

        /// <summary>
        /// Signature for invoking a download step with its DownloadInfo state.
        /// </summary>
        private delegate void DownloadInvoker(DownloadInfo downloadInfo);

        #endregion
    }
}
