using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace ZenlaNia.Garvetro
{
	/// <summary>
	/// Stores the unsaved changes of a cloud project (its change map with the live map merged in) as the project's
	/// restore change map, so that they are not lost when the project closes without a save: while that map exists,
	/// the next opening downloads the project and keeps the map for the restore. The map of this session replaces an
	/// older one.
	/// </summary>
	public class StoreLiveMapBackgroundTask : BackgroundTask
	{
		readonly bool _includeAllLinkedResources;

		StoreLiveMapBackgroundTask(Project project, bool includeAllLinkedResources)
		{
			Project = project;
			_includeAllLinkedResources = includeAllLinkedResources;
		}

		public override int AllowedNumberOfParallelTasks => 1;

		public override AllowedNumberOfParallelTasksBehavior AllowedNumberOfParallelTasksBehavior => AllowedNumberOfParallelTasksBehavior.ProjectSpecific;

		public override bool AllowPending => true;

		public override bool IsCancelable => false;

		public override string LongName => Project?.Name;

		/// <summary>
		/// Starts the task where a cloud project has unsaved changes; the returned task completes when it has ended (a
		/// fault is thrown). With <paramref name="includeAllLinkedResources"/> the map also holds the linked resources
		/// with an address (see <see cref="LocalProjectCache.CreateChangemapFileAsync(Project, string, bool)"/>).
		/// </summary>
		public static Task StartIfNeededAsync(Project project, bool includeAllLinkedResources)
		{
			if (project == null || project.IsDisposed || project.ProjectType != ProjectType.DesktopCloud || project.PersistenceManager == null)
				return Task.CompletedTask;
			if (!project.IsDirty && !project.PersistenceManager.LiveMap.Any())
				return Task.CompletedTask;

			var task = new StoreLiveMapBackgroundTask(project, includeAllLinkedResources);
			task.Start();
			return task.AwaitBackgroundTask();
		}

		protected override async Task RunAsync()
		{
			var restoreManager = Project.PersistenceManager.RestoreManager;
			var fileName = restoreManager.RestoreChangeMapFullFileName;
			if (string.IsNullOrEmpty(fileName))
				throw new InvalidOperationException("The project has no cache folder for its restore change map.");

			Directory.CreateDirectory(Path.GetDirectoryName(fileName));
			// The map file is created new (see CreateChangemapFileAsync).
			restoreManager.DeleteRestoreChangeMap();
			await LocalProjectCache.CreateChangemapFileAsync(Project, fileName, _includeAllLinkedResources).ConfigureAwait(false);
		}
	}
}
