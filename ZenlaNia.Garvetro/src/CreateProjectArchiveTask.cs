/*
 * Builds an archive file from a project inside a fresh temporary directory. It writes
 * ArchiveInfo.json there, copies the project into a new SQLite project in the same directory,
 * optionally turns file links into attachments, saves, and zips the directory to the target path
 * with ZipDirectoryBackgroundTask. When no settings are given, defaults are built from the
 * project's engine. The temporary directory is removed in every case. On failure a partial archive
 * file is deleted and the exception rethrown. ResultingFilePath is set only after the zip task has
 * finished.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Linq;
using System.Threading;
using System.Collections.Generic;
using ZenlaNia.Garvetro.Shared.Kernel.Models;

namespace ZenlaNia.Garvetro
{
    public class CreateProjectArchiveTask : BackgroundTask
    {
        private Project _project;

        public override AllowedNumberOfParallelTasksBehavior AllowedNumberOfParallelTasksBehavior => AllowedNumberOfParallelTasksBehavior.ProjectSpecific;
        public override String LongName => this.Project.Name;
        public override Project Project => _project;

        public ProjectArchiveTaskSettings ArchiveTaskSettings { get; private set; }
        public override ProjectCloseBehaviorWhenFaulted ProjectCloseBehaviorWhenFaulted => ProjectCloseBehaviorWhenFaulted.Warning;
        public String ResultingFilePath { get; private set; }
        public override String ShortName => ZenlaNia.Resources.Strings.CreateProjectArchiveTask_ShortName;

        public CreateProjectArchiveTask(Project project) : this(project, null) { }

        public CreateProjectArchiveTask(Project project, ProjectArchiveTaskSettings settings)
        {
            _project = project ?? throw new ArgumentNullException(nameof(project));
            this.ArchiveTaskSettings = settings ?? new ProjectArchiveTaskSettings(project.Engine);
        }

        protected override async Task RunAsync()
        {
            String tempDirectory = Path2.GetTemporaryDirectory();

            ProjectArchiveInfo archiveInfo = new ProjectArchiveInfo { ArchiveDateTime = DateTime.Now, OriginalProjectName = this.Project.Name };

            using (FileStream stream = File.Create(Path.Combine(tempDirectory, "ArchiveInfo.json")))
            {
                using (StreamWriter writer = new StreamWriter(stream))
                {
                    writer.Write(JsonConvert.SerializeObject(archiveInfo));
                }
            }

            // With ArchiveFileName "Backup.old", the ".old" is dropped and FileExtension appended;
            // without it, the name is the valid-file-name form of the project name plus " Archive
            // " plus today's date as yyyy-MM-dd plus FileExtension.
            String archiveFileName = this.ArchiveTaskSettings.ArchiveFileName != null
                ? $"{Path.GetFileNameWithoutExtension(this.ArchiveTaskSettings.ArchiveFileName)}{this.ArchiveTaskSettings.FileExtension}"
                : $"{Path2.GetValidFileName(this.Project.Name)} Archive {DateTime.Today:yyyy-MM-dd}{this.ArchiveTaskSettings.FileExtension}";

            // The new project file always gets the default Garvetro extension, which ProjectName
            // then strips again.
            String newProjectName = this.ArchiveTaskSettings.NewProjectName != null
                ? $"{this.ArchiveTaskSettings.NewProjectName}{ZenlaNia.Resources.FileDialogFilters.GarvetroDefaultExtension}"
                : $"{Path2.GetValidFileName(this.Project.Name)} Archive {DateTime.Today:yyyy-MM-dd}{ZenlaNia.Resources.FileDialogFilters.GarvetroDefaultExtension}";

            String fileName = Path.Combine(this.ArchiveTaskSettings.ArchiveDirectory, archiveFileName);

            try
            {
                ProjectCreationOptions projectCreationOptions = new ProjectCreationOptions
                {
                    ProjectType = ProjectType.DesktopSQLite,
                    ConnectionString = Path.Combine(tempDirectory, newProjectName),
                    AddToKnownProjects = false,
                    ProjectName = Path.GetFileNameWithoutExtension(newProjectName)
                };

                // Clone is taken so that setting LinkedResourceCloneOption does not change the
                // shared RetainOriginalId options.
                GarvetroEntityCloneOptions cloneOptions = GarvetroEntityCloneOptions.RetainOriginalId.Clone();

                if (this.ArchiveTaskSettings.AttachmentArchiveMode == AttachmentArchiveMode.AttachmentsAndLinks)
                {
                    cloneOptions.LinkedResourceCloneOption = LinkedResourceCloneOption.Clone;
                }
                else
                {
                    // Without attachment archiving, links are zeroed out for cloud projects and
                    // skipped for all other project types.
                    cloneOptions.LinkedResourceCloneOption = this.Project.ProjectType == ProjectType.DesktopCloud
                        ? LinkedResourceCloneOption.Zeroout
                        : LinkedResourceCloneOption.Skip;
                }

                using (Project archiveProject = await this.Project.CopyToNewProjectAsync(projectCreationOptions, cloneOptions, this.Progress, this.CancellationToken))
                {
                    IEnumerable<LinkedResource> resources = archiveProject.GetLinkedResources(typeof(Location), typeof(Reference), typeof(KnowledgeItem));
                    // Linked resources are collected only for Location, Reference and
                    // KnowledgeItem entities.
                    archiveProject.IgnoreSharedAttachmentPath = true;

                    if (this.ArchiveTaskSettings.AttachmentArchiveMode == AttachmentArchiveMode.AttachmentsAndLinks)
                    {
                        IEnumerable<BackgroundTask> fileAttachmentTasks = resources.Select(i => i.GetAttachingTask());

                        // The Select is lazy, so GetAttachingTask is called again on every poll;
                        // the loop waits in 100 ms steps until no task is running or pending, and
                        // null tasks count as idle.
                        while (fileAttachmentTasks.Any(i => i?.IsRunningOrPending ?? false))
                        {
                            await Task.Delay(100);
                        }

                        // Only absolute and relative file links are attached, all at once, with
                        // automatic naming.
                        await Task.WhenAll(resources.Where(i => i.LinkedResourceType == LinkedResourceType.AbsoluteFileUri || i.LinkedResourceType == LinkedResourceType.RelativeFileUri)
                                                    .Select(i => i.AttachLinkedFileAsync(false, AttachmentNaming.Auto)));
                    }

                    if (!Directory.Exists(Path.GetDirectoryName(fileName)))
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(fileName));
                    }

                    IEnumerable<BackgroundTask> attachingTasks = resources.Select(i => i.GetAttachingTask());

                    // A second wait covers attaching tasks begun by the step above, so none is
                    // still writing when the project is saved.
                    while (attachingTasks.Any(i => i?.IsRunningOrPending ?? false))
                    {
                        await Task.Delay(100);
                    }

                    await archiveProject.SaveAsync();

                    ZipDirectoryBackgroundTask task = new ZipDirectoryBackgroundTask(tempDirectory, fileName, true, this.ArchiveTaskSettings.AllowOverride, archiveProject);

                    // Cancelling this task also cancels the zip task.
                    this.CancellationToken.Register(task.Cancel);

                    // ToList takes a snapshot of the engine's background tasks that belong to the
                    // archive project at this moment; tasks started later are not in it.
                    task.Settings = new BackgroundTaskSettings(GarvetroEngine.BackgroundTasks.Where(i => i.Project == archiveProject).ToList(), false);
                    task.Start();

                    await task.AwaitBackgroundTask();

                    this.ResultingFilePath = fileName;
                }
            }
            catch
            {
                //try to delete remaining file, if creation was terminated while writing
                try
                {
                    ("CreateProjectArchiveTask.RunAsync:try{}.Delete " + fileName).TrackTrace();

                    // Errors while deleting the partial archive are swallowed so that the rethrow
                    // below passes on the original exception.
                    if (File.Exists(fileName))
                    {
                        File.Delete(fileName);
                    }
                }
                catch
                {
                    //cleanup fails, only work on temp files
                }

                throw;
            }
            finally
            {
                // Deleting the temp directory recursively also removes the copied project and
                // ArchiveInfo.json.
                if (Directory.Exists(tempDirectory)) //clean up temp files
                {
                    Directory.Delete(tempDirectory, true);
                }
            }
        }
    }
}
