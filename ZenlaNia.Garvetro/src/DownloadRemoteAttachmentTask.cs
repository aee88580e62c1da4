/*
 * Downloads a remote blob attachment into the project's attachment folder as a background task.
 * The constructor rejects DesktopCloudLocal and DesktopCloudRemote projects. RunAsync checks that
 * the blob exists and reads its properties to choose a file name. It gets a unique destination
 * path and then either copies an existing cache file or streams the blob through a progress
 * wrapper. The LinkedResource is marked completed or failed, the exception is rethrown, and
 * LastProgress is reset at the end.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Azure.Storage.Blobs.Specialized;
using HeyRed.Mime;
using ZenlaNia.Azure.Shared;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Citations;
using ZenlaNia.Resources;

using ZenlaNia.ApplicationInsights;
namespace ZenlaNia.Garvetro
{
    public class DownloadRemoteAttachmentTask : BackgroundTask
    {
        private string _destinationPath;

        /// <summary>
        /// Gets the number of tasks of this type that are allowed to run in parallel.
        /// </summary>
        public override int AllowedNumberOfParallelTasks =>1;

        internal LinkedResource LinkedResource { get; }

        /// <summary>
        /// Gets the Project the file is to be downloaded into.
        /// </summary>
        public override Project Project=> LinkedResource.ParentInternal.GarvetroEntity.Project;

        public override string LongName => (string)LinkedResource;
        public override ProjectCloseBehaviorWhenFaulted ProjectCloseBehaviorWhenFaulted => ProjectCloseBehaviorWhenFaulted.Warning;
        public override string ShortName => Strings.DownloadRemoteAttachmentTask_ShortName;

        internal DownloadRemoteAttachmentTask(LinkedResource linkedResource, BackgroundTaskSettings settings = null) : base(settings)
        {
            if (linkedResource == null)
                throw new ArgumentNullException(nameof(linkedResource));

            // The same cloud project types are refused as in the copy task, so the destination
            // always comes from a local attachment folder.
            if (linkedResource.ParentInternal.GarvetroEntity.Project.ProjectType == ProjectType.DesktopCloudLocal || linkedResource.ParentInternal.GarvetroEntity.Project.ProjectType== ProjectType.DesktopCloudRemote)
                throw new ArgumentException($"{nameof(ProjectType)} {linkedResource.ParentInternal.GarvetroEntity.Project.ProjectType} is not supported by {nameof(DownloadRemoteAttachmentTask)}");

            LinkedResource = linkedResource;
        }

        protected override async Task RunAsync()
        {
            try
            {
                Telemetry.TrackTrace($"DownloadRemoteAttachmentTask.RunAsync:");

                // The resolved address of the linked resource is used directly as the blob's URI.
                var blob = new BlockBlobClient(LinkedResource.Resolve(true));
                // A missing blob becomes a generic exception in the else branch, which the handler
                // below reports with the attaching-error message.
                if (await blob.ExistsAsync())
                {
                    var blobProperties = (await blob.GetPropertiesAsync(null, CancellationToken)).Value;

                    var fileName = String.Empty;
                    // The Content-Disposition header takes priority as the source of the file
                    // name.
                    if (!String.IsNullOrEmpty(blobProperties.ContentDisposition))
                        fileName = LinkedResourceUtility.FileNameFromContentDisposition(blobProperties.ContentDisposition);

                    if (String.IsNullOrEmpty(fileName))
                    {
                        // With no usable header name, a random name gets its extension from the
                        // MIME content type when a mapping exists; otherwise the random name is
                        // kept as it is.
                        fileName = System.IO.Path.GetRandomFileName();
                        if (!String.IsNullOrEmpty(blobProperties.ContentType))
                        {
                            var extension = MimeTypesMap.GetExtension(blobProperties.ContentType);
                            if (!String.IsNullOrEmpty(extension))
                                fileName = System.IO.Path.ChangeExtension(fileName, extension);
                        }
                     Telemetry.TrackTrace($"DownloadRemoteAttachmentTask.RunAsync:fileName" + fileName);
                    }

                    // Auto naming is forced here, so the stored AttachmentNaming of the resource
                    // is not used for downloads.
                    _destinationPath = LinkedResource.ParentInternal.CreateUniqueAttachmentFile(fileName, AttachmentNaming.Auto);

                    // The cache file is copied only when the blob also has a Content-Disposition,
                    // and overwrite is allowed at the chosen path.
                    if (File.Exists(LinkedResource.CacheFilePath) && !String.IsNullOrEmpty(blobProperties.ContentDisposition))
                    {
                        Telemetry.TrackTrace($"DownloadRemoteAttachmentTask.RunAsync:Copy" + _destinationPath);
                        File.Copy(LinkedResource.CacheFilePath, _destinationPath, overwrite: true);
                    }
                    else
                    {
                        using (var fileStream = new FileStream(_destinationPath, FileMode.Create))
                        {
                            // Each progress value is stored on the resource as well as reported by
                            // the task.
                            var progress = new Progress<int>(percentage =>
                            {
                                LinkedResource.LastProgress = percentage;
                                ReportProgress(percentage);
                            });

                            using (var downloadStream = new ProgressStream(fileStream, progress))
                            {
                                // Gives the progress wrapper the blob's length before downloading.
                                if (blobProperties.ContentLength != null)
                                    downloadStream.SetLength(blobProperties.ContentLength);

                            Telemetry.TrackTrace($"DownloadRemoteAttachmentTask.RunAsync:DownloadToStreamAsync" + _destinationPath);
                                await blob.DownloadToAsync(downloadStream, CancellationToken);
                            }
                        }
                    }

                    LinkedResource.SetAttachingCompleted(_destinationPath);
                }
                else
                    throw new Exception("The blob does not exist.");
            }
            catch (OperationCanceledException)
            {
                // Both handlers rethrow after marking the resource as failed, so the task itself
                // ends canceled or faulted. No delete of the destination file is started here.
                LinkedResource.SetAttachingFailed(Strings.LinkedResourceAttachingCanceled);
                throw;
            }
            catch (Exception ex)
            {
                LinkedResource.SetAttachingFailed(StringUtility.FormatString(Strings.LinkedResourceAttachingError, ex.Message));
                throw;
            }
            finally
            {
                // Runs after success and after either rethrow, so the resource never keeps a stale
                // progress value.
                LinkedResource.LastProgress = 0;
            }
        }
    }
}
