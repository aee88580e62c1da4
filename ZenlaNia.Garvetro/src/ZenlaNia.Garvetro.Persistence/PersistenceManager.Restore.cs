using System.Collections.Concurrent;
using System.IO;

namespace ZenlaNia.Garvetro.Persistence
{
	public partial class PersistenceManager
	{
		RestoreManager _restoreManager;

		/// <summary>
		/// The changes not yet in the change map of a save: the ones a cached cloud project brought along
		/// (ProjectCollection adds them after opening from the cache) and the ones the sync has still to
		/// send. Read and changed under <see cref="LiveMapLockingObj"/>.
		/// </summary>
		public ConcurrentDictionary<object, EntityChange> LiveMap { get; } = new ConcurrentDictionary<object, EntityChange>();

		public object LiveMapLockingObj { get; } = new object();

		/// <summary>
		/// SignalR: another member saved the cloud project, up to the change set given (-1: not known). A newer
		/// one than the project's makes it catch up: a save with the multi-user update.
		/// </summary>
		public void UpdateLocalRepositoryCallback(long changeset)
		{
			if (changeset != -1 && changeset <= Changeset) return;
			Project.SaveAsync(new DesktopDatabaseSaveOptions { ForceMultiUserUpdate = true }, System.Threading.CancellationToken.None)
				.ContinueWith(save => ApplicationInsights.Telemetry.TrackException(save.Exception), System.Threading.Tasks.TaskContinuationOptions.OnlyOnFaulted);
		}

		/// <summary>The restore change map of the project: the unsaved changes kept on disk for after a crash.</summary>
		public RestoreManager RestoreManager => _restoreManager ?? (_restoreManager = new RestoreManager(this));

		/// <summary>The restore change map's file and the file of its older name (PersistenceManager.RestoreFiles.cs: they lie in the engine's project cache).</summary>
		partial void GetRestoreChangeMapFileNames(ref string fileName, ref string oldFileName);

		internal string GetRestoreChangeMapFileName(bool old)
		{
			string fileName = null, oldFileName = null;
			GetRestoreChangeMapFileNames(ref fileName, ref oldFileName);
			return old ? oldFileName : fileName;
		}
	}

	/// <summary>
	/// The restore change map of a project: a file that holds the changes of a session that were not
	/// saved (written when the cached project had changes that a new download would lose). While it
	/// exists, the project is not opened from its cache. A save of a cloud project deletes it.
	/// </summary>
	public class RestoreManager
	{
		readonly PersistenceManager _persistenceManager;

		internal RestoreManager(PersistenceManager persistenceManager)
		{
			_persistenceManager = persistenceManager;
		}

		public string RestoreChangeMapFullFileName => _persistenceManager.GetRestoreChangeMapFileName(old: false);

		/// <summary>The file under its older name; ProjectCollection moves it to <see cref="RestoreChangeMapFullFileName"/>.</summary>
		public string RestoreChangeMapFullFileName_Old => _persistenceManager.GetRestoreChangeMapFileName(old: true);

		public bool RestoreChangeMapExists => Exists(RestoreChangeMapFullFileName);

		public bool RestoreChangeMapExists_Old => Exists(RestoreChangeMapFullFileName_Old);

		/// <summary>Deletes the restore change map (after its changes were saved); nothing happens when there is none.</summary>
		public void DeleteRestoreChangeMap()
		{
			if (RestoreChangeMapExists) File.Delete(RestoreChangeMapFullFileName);
		}

		static bool Exists(string fileName) => !string.IsNullOrEmpty(fileName) && File.Exists(fileName);
	}
}
