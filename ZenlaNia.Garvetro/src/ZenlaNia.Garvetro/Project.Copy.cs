using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using ZenlaNia.Garvetro.Persistence;

namespace ZenlaNia.Garvetro
{
	// Saving a project as a new local project (the Shell's create-project dialog with a project to copy).
	partial class Project
	{
		/// <summary>
		/// Copies this project (a DB-server or a local one) into a new local project named by
		/// <paramref name="parameters"/>' ConnectionString (the folder and the name chosen), reporting its phases
		/// (<see cref="CopyProjectProgressStep"/>) and the copy's progress to <paramref name="worker"/>. Gives the new project's
		/// file path, or null when the worker was cancelled.
		/// </summary>
		public object CreateCopy(ProjectCreationParameters parameters, BackgroundWorker worker)
		{
			worker?.ReportProgress(0, CopyProjectProgressStep.CreatingProjectFolders);
			var filePath = CreateCopyFolders(parameters);
			var temporaryFilePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + Path.GetExtension(filePath));

			worker?.ReportProgress(10, CopyProjectProgressStep.CopyingProjectTemporarily);
			var progress = worker == null ? null : new WorkerProgress(worker);
			Task.Run(() => CopyToLocalProjectAsync(temporaryFilePath, filePath, progress, CancellationToken.None)).GetAwaiter().GetResult();
			if (worker?.CancellationPending == true)
			{
				File.Delete(temporaryFilePath);
				return null;
			}

			worker?.ReportProgress(90, CopyProjectProgressStep.CopyingProjectMoving);
			File.Move(temporaryFilePath, filePath);
			return filePath;
		}

		/// <summary>
		/// Copies this project into a new local project named by <paramref name="parameters"/>' ConnectionString (the folder and
		/// the name chosen): its folders are made, its data copied with new IDs and its attachments with it. Gives the new
		/// project's file path.
		/// </summary>
		public async Task<string> CreateDbServerToSqliteCopy(ProjectCreationParameters parameters)
		{
			var filePath = CreateCopyFolders(parameters);
			await CopyToLocalProjectAsync(filePath, filePath, null, CancellationToken.None);
			return filePath;
		}

		/// <summary>Hands the copy's progress to the worker at once, on the copying thread (not after the worker ended).</summary>
		sealed class WorkerProgress : IProgress<PercentageAndTextProgressInfo>
		{
			readonly BackgroundWorker _worker;

			public WorkerProgress(BackgroundWorker worker) => _worker = worker;

			public void Report(PercentageAndTextProgressInfo info) => _worker.ReportProgress(Math.Max(0, Math.Min(100, info.Percentage)), info.Text);
		}

		string CreateCopyFolders(ProjectCreationParameters parameters) =>
			Engine.Projects.CreateProjectFolders(new DirectoryInfo(Path.GetDirectoryName(parameters.ConnectionString)), Path.GetFileName(parameters.ConnectionString));

		Task CopyToLocalProjectAsync(string databaseFilePath, string projectFilePath, IProgress<PercentageAndTextProgressInfo> progress, CancellationToken cancellationToken)
		{
			var direction = ProjectType == ProjectType.DesktopSqlServer ? ProjectCopyDirection.SqlToSqlite : ProjectCopyDirection.SqliteToSqlite;
			var attachmentsFolderPath = Path.Combine(Path.GetDirectoryName(projectFilePath), "Garvetro Attachments");
			var helper = new ProjectCopyHelper(DesktopProjectConfiguration.ConnectionString, databaseFilePath, Addresses.AttachmentsFolderPath, attachmentsFolderPath, direction) { CreateNewIds = true };
			return helper.RunAsync(progress, cancellationToken);
		}
	}
}
