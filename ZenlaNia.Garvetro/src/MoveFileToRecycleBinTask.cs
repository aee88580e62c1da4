using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using ZenlaNia.ApplicationInsights;
using ZenlaNia.Garvetro.Metadata;
using ZenlaNia.Garvetro.Settings;

namespace ZenlaNia.Garvetro
{
    /// <summary>
    /// Represents a task that moves a file into the recycle bin folder of a project.
    /// </summary>
    public class MoveFileToRecycleBinTask : BackgroundTask
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MoveFileToRecycleBinTask"/> class.
        /// </summary>
        /// <param name="project">The <see cref="Project"/> of the <paramref name="path"/>.</param>
        /// <param name="path">Path of the file to be moved.</param>
        /// <param name="settings">The settings which specify how the task is executed.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="project"/> is null.
        /// -or-
        /// <paramref name="path"/> is null or empty.
        /// </exception>
        internal MoveFileToRecycleBinTask(Project project, string path, BackgroundTaskSettings settings = null) : base(settings)
        {
            // Moves a file into the recycle bin by copying it under a unique name and then
            // deleting the original.
            if (project == null)
                throw new ArgumentNullException(nameof(project));

            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentNullException(nameof(path));
            }
            // A malformed path is logged and swallowed; FileInfo stays null and the run does
            // nothing.
            try
            {
                FileInfo = new FileInfo(path);
            }
            catch (Exception ex)
            {
                Telemetry.TrackException(ex, SeverityLevel.Warning, ExceptionFlow.Eat, ("Description", "Could not create a FileInfo object from path"), ("path", path));
            }

            Project = project;
        }

        /// <summary>
        /// Gets the path of the file to move.
        /// </summary>
        public FileInfo FileInfo { get; }

        public override bool Hidden => true;

        protected override async Task RunAsync()
        {
            // A missing source file is not an error; the task finishes quietly.
            if (FileInfo == null || !FileInfo.Exists)
                return;

            Project.Addresses.EnsureFolderExists(GarvetroFolder.RecycleBin);
            // A unique name keeps earlier recycled files with the same name from being
            // overwritten.
            var destinationPath = Path2.CreateUniqueFile(new DirectoryInfo(Project.Addresses.GetFolderPath(GarvetroFolder.RecycleBin)), FileInfo.Name);

            using (var fileStream = File.Create(destinationPath))
            {
                var progress = new Progress<int>(percentage => ReportProgress(percentage));
                using (var progressStream = new ProgressStream(fileStream, progress))
                {
                    // The source length gives the progress stream its total for percentage
                    // reporting.
                    progressStream.SetLength(FileInfo.Length);
                    await FileInfo.CopyToAsync(progressStream, CancellationToken);
                }
            }

            // The original is deleted only after the copy has fully completed, so a failed copy
            // leaves the source in place.
            var deleteFileTask = new DeleteFileTask(FileInfo.FullName);
            Telemetry.TrackTrace($"MoveFileToRecycleBinTask.RunAsync:deleteFileTask" + FileInfo.FullName);
            deleteFileTask.Start();
            await deleteFileTask.Task;
        }
    }
}
