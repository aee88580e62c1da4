/*
 * Downloads a linked resource of type RemoteUri into the project's remote-attachment cache folder
 * as a background task. The source URI is RemoteUriCacheInfo's relayed URI if set, otherwise its
 * overriding URI, otherwise the resource's own resolution. ValidateStart first marks caching as
 * running. RunAsync then downloads with WebClient, reporting progress and cancelling the download
 * when the task's token fires. After a successful download it stores the file name as metadata and
 * marks caching completed; if the file is absent it marks caching failed. On any exception it
 * schedules deletion of a partial file, marks caching failed and rethrows.
 */
using System;
using System.Data.Common;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using ZenlaNia.Garvetro.Shared.Kernel;

namespace ZenlaNia.Garvetro
{
    public class CacheRemoteUriAttachmentTask : BackgroundTask
    {
        #region Fields

        private LinkedResource _linkedResource;

        #endregion

        #region Properties

        public override Int32 AllowedNumberOfParallelTasks => 5;
        public override Boolean AllowPending => true;
        public LinkedResource LinkedResource => _linkedResource;
        public override String LongName => (String)this.LinkedResource;
        public RemoteUriCacheInfo RemoteUriCacheInfo { get; set; }
        public override String ShortName => ZenlaNia.Resources.Strings.CacheRemoteUriAttachmentTask_ShortName;
        public override Project Project => _linkedResource.ParentInternal.GarvetroEntity.Project;

        #endregion

        #region Constructors

        public CacheRemoteUriAttachmentTask(LinkedResource linkedResource)
        {
            if (linkedResource == null)
                throw new ArgumentNullException(nameof(linkedResource));

            _linkedResource = linkedResource;

            // The resource is stored before this type check, but a failing check throws, so no
            // task is created for any other resource type.
            if (_linkedResource.LinkedResourceType != LinkedResourceType.RemoteUri)
                throw new InvalidOperationException();
        }

        #endregion

        #region Methods

        protected async override Task RunAsync()
        {
            String destinationPath = null;

            try
            {
                Uri uri = this.RemoteUriCacheInfo?.RelayedUri ?? this.RemoteUriCacheInfo?.OverridingUri ?? _linkedResource.Resolve();

                String extension = Path.GetExtension(uri.AbsoluteUri);

                if (extension.Contains("?"))
                {
                    extension = extension.Split('?')[0];
                }

                // The name is the owning entity's id plus the extension, so caching the same
                // entity again targets the same path.
                String fileName = _linkedResource.ParentInternal.GarvetroEntity.Id + extension;
                destinationPath = Path.Combine(_linkedResource.ParentInternal.GarvetroEntity.Project.Addresses.GetFolderPath(GarvetroFolder.ProjectCacheRemoteAttachments), fileName);

                // The cache folder must exist before the download writes into it.
                _linkedResource
                    .ParentInternal
                    .GarvetroEntity
                    .Project
                    .DesktopProjectConfiguration
                    .Engine
                    .DesktopEngineConfiguration
                    .EnsureFolderExists(GarvetroFolder.ProjectCacheRemoteAttachments, _linkedResource.ParentInternal.GarvetroEntity.Project);

                using (WebClient webclient = new WebClient())
                {
                    if (this.RemoteUriCacheInfo?.Credentials != null)
                    {
                        webclient.Credentials = this.RemoteUriCacheInfo.Credentials;
                    }

                    webclient.DownloadProgressChanged += this.DownloadProgressChanged;
                    // Cancelling the task cancels the WebClient, which makes the awaited download
                    // throw and sends control to the catch block.
                    this.CancellationToken.Register(webclient.CancelAsync);
                    webclient.Headers.Add(HttpRequestHeader.UserAgent, "Mozilla/5.0 (Windows NT 6.3; Trident/7.0; .NET4.0E; .NET4.0C; rv:11.0) like Gecko");
                    webclient.Headers.Add(HttpRequestHeader.Accept, "*/*");

                    await webclient.DownloadFileTaskAsync(uri, destinationPath);
                }

                // The outcome is decided by whether the file exists on disk, not only by the
                // download finishing without an exception.
                if (File.Exists(destinationPath))
                {
                    _linkedResource.Properties.FileName = Path.GetFileName(uri.AbsoluteUri);

                    Dictionary<String, String> metadata = new Dictionary<String, String>
                    {
                        { "ContentDisposition", _linkedResource.Properties.FileName }
                    };

                    new FileInfo(destinationPath).SetMetadata(metadata);

                    _linkedResource.SetCachingCompleted(destinationPath);
                }
                else
                {
                    _linkedResource.SetCachingFailed();
                }
            }
            catch
            {
                // destinationPath is still null if the failure came before it was built;
                // File.Exists returns false for null, so nothing is deleted then.
                if (File.Exists(destinationPath))
                {
                    new DeleteFileTask(destinationPath).Start();
                }

                _linkedResource.SetCachingFailed();
                throw;
            }
        }

        private void DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            ReportProgress(e.ProgressPercentage);
        }

        protected override Boolean ValidateStart()
        {
            // The status is set to Running before the base class decides whether the task may
            // start.
            _linkedResource.CachingStatus = CachingStatus.Running;

            return base.ValidateStart();
        }

        #endregion
    }
}
