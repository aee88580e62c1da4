/*
 * Copies a local file into the project's attachments as a background task, and removes the source
 * afterwards when the attachment action is Move. The constructor rejects DesktopCloudLocal and
 * DesktopCloudRemote projects. RunAsync resolves the source path, gets a destination path from
 * CreateUniqueAttachmentFile, streams the copy through a progress wrapper and reports the result
 * on the LinkedResource. If the copy fails or is canceled, a DeleteFileTask removes the partly
 * written destination, the resource is marked as failed, and its progress is reset to zero.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Web;
using ZenlaNia.ApplicationInsights;
using ZenlaNia.Garvetro.Citations;
using ZenlaNia.Resources;

namespace ZenlaNia.Garvetro
{
    public class CopyOrMoveFileAttachmentTask : BackgroundTask
    {
        private string _destinationPath;

        internal CopyOrMoveFileAttachmentTask(LinkedResource linkedResource, BackgroundTaskSettings settings = null) : base(settings)
        {
            if (linkedResource == null)
                throw new ArgumentNullException(nameof(linkedResource));
            
            // Both cloud project types are refused here, so RunAsync only ever runs for projects
            // that use local attachment folders.
            if (linkedResource.ParentInternal.GarvetroEntity.Project.ProjectType == ProjectType.DesktopCloudLocal || linkedResource.ParentInternal.GarvetroEntity.Project.ProjectType== ProjectType.DesktopCloudRemote)
                throw new ArgumentException($"{nameof(ProjectType)} {linkedResource.ParentInternal.GarvetroEntity.Project.ProjectType} is not supported by {nameof(CopyOrMoveFileAttachmentTask)}");

            LinkedResource = linkedResource;
        }

        /// <summary>
        /// Limits parallel runs to one, with the limit applied per project by the behavior below.
        /// </summary>
        public override int AllowedNumberOfParallelTasks => 1;
        public override AllowedNumberOfParallelTasksBehavior AllowedNumberOfParallelTasksBehavior => AllowedNumberOfParallelTasksBehavior.ProjectSpecific;
        public override bool AllowPending => true;
        public override string LongName => (string)LinkedResource;

        /// <summary>
        /// Gets the <see cref="Citations.LinkedResource" /> this Task works for and will execute on.
        /// </summary>
        public LinkedResource LinkedResource { get; }

        /// <summary>
        /// Gets the parent <see cref="GarvetroEntity"/> of the attachment.
        /// </summary>
        /// <value>
        /// The parent <see cref="GarvetroEntity"/> of the attachment.
        /// </value>
        public GarvetroEntity ParentEntity => LinkedResource?.ParentInternal?.GarvetroEntity;

        /// <summary>
        /// Gets the Project the file is to be copied to or moved into.
        /// </summary>
        public override Project Project=> LinkedResource?.ParentInternal?.GarvetroEntity?.Project;
        public override ProjectCloseBehaviorWhenFaulted ProjectCloseBehaviorWhenFaulted => ProjectCloseBehaviorWhenFaulted.Warning;
        public override string ShortName => Strings.CopyOrMoveFileAttachmentTask_ShortName;

        protected override BackgroundTaskErrorInfo EvaluateErrorInformation()
        {
            // Looks only at the first inner exception of the finished task; any other exception
            // type gets the base class's handling.
            var exception = Task?.Exception?.InnerException;

            if (exception == null)
                return base.EvaluateErrorInformation();

            if (exception is FileNotFoundException)
                return new BackgroundTaskErrorInfo(BackgroundTaskErrorInfo.BackgroundTaskErrorCode.AttachmentNotFound, exception);

            return base.EvaluateErrorInformation();
        }

        protected override async Task RunAsync()
        {
            try
            {
                // Resolve(true) yields a URI that is turned into a local path before the existence
                // check.
                var fileInfo = new FileInfo(UriUtility.GetLocalPathSafe(LinkedResource.Resolve(true)));

                // A missing source goes to the catch below, which marks the attachment as failed
                // with the file-not-found message.
                if (!fileInfo.Exists)
                    throw new FileNotFoundException(StringUtility.FormatString(Strings.FileNotFound, fileInfo.FullName));

                // The destination is stored in a field before any bytes are written, so both catch
                // blocks can delete a partial copy.
                _destinationPath = LinkedResource.ParentInternal.CreateUniqueAttachmentFile(fileInfo.Name, LinkedResource.AttachmentNaming);

                // Each progress value is stored on the resource as well as reported by the task;
                // the finally block sets it back to zero.
                var progress = new Progress<int>(percentage =>
                {
                    LinkedResource.LastProgress = percentage;
                    ReportProgress(percentage);
                });

                using (var fileStream = File.Create(_destinationPath))
                using (var progressStream = new ProgressStream(fileStream, progress))
                {
                    // Passes the source file's length to the progress wrapper before the copy
                    // starts.
                    progressStream.SetLength(fileInfo.Length);
                    await fileInfo.CopyToAsync(progressStream, CancellationToken);
                }

                // The source is deleted only after the copy finished without an exception, so a
                // failed Move leaves the original in place.
                if (LinkedResource.AttachmentAction == AttachmentAction.Move)
                {
                    try
                    {
                        Telemetry.TrackTrace($"CopyOrMoveFileAttachmentTask.RunAsync:fileInfo.Delete " + fileInfo.Name);
                        // A failed delete is logged and swallowed, so the attachment still
                        // completes and the source file remains.
                        fileInfo.Delete();
                    }
                    catch (Exception ex)
                    {
                        Telemetry.TrackException(ex);
                    }
                }

                LinkedResource.SetAttachingCompleted(_destinationPath);
            }
            catch (OperationCanceledException)
            {
                // Cancellation after the destination was chosen removes it in a separate task that
                // is started but not awaited.
                if(!String.IsNullOrEmpty(_destinationPath)){
                    Telemetry.TrackTrace($"CopyOrMoveFileAttachmentTask.RunAsync:OperationCanceledException.DeleteFileTask " + _destinationPath);
                    new DeleteFileTask(_destinationPath).Start();
                }
                // Cancellation is reported as a failure with the canceled message, and the
                // exception is not rethrown.
                LinkedResource.SetAttachingFailed(Strings.LinkedResourceAttachingCanceled);
            }
            catch (Exception ex)
            {
                // Any other failure is handled the same way: the destination is removed if chosen,
                // the resource is marked failed with a message matched to the exception type, and
                // nothing is rethrown.
                if(!string.IsNullOrEmpty(_destinationPath))
                {
                    Telemetry.TrackTrace($"CopyOrMoveFileAttachmentTask.RunAsync:Exception.DeleteFileTask " + _destinationPath);
                    new DeleteFileTask(_destinationPath).Start();
                }
                if (ex is OperationCanceledException)
                    LinkedResource.SetAttachingFailed(Strings.LinkedResourceAttachingCanceled, ex);
                else if (ex is FileNotFoundException)
                    LinkedResource.SetAttachingFailed(StringUtility.FormatString(Strings.LinkedResourceAttachingFileNotFound, ex.Message), ex);
                else
                    LinkedResource.SetAttachingFailed(StringUtility.FormatString(Strings.LinkedResourceAttachingError, ex.Message), ex);
            }
            finally
            {
                // Runs on success, failure and cancellation alike.
                LinkedResource.LastProgress = 0;
            }
        }
    }
}
