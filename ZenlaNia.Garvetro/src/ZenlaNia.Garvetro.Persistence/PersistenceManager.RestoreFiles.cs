using System.IO;

namespace ZenlaNia.Garvetro.Persistence
{
	public partial class PersistenceManager
	{
		/// <summary>
		/// The restore change map lies in the project's cache folder; under its older name it lay in the
		/// cache root, named by the project's key.
		/// </summary>
		partial void GetRestoreChangeMapFileNames(ref string fileName, ref string oldFileName)
		{
			var configuration = Project?.Engine?.DesktopEngineConfiguration;
			if (configuration == null) return;

			fileName = Path.Combine(configuration.GetFolderPath(GarvetroFolder.ProjectCache, Project), "RestoreChangeMap.json");
			oldFileName = Path.Combine(GarvetroDesktopEngineConfiguration.ProjectCacheFolder, Project.Key + ".restore");
		}
	}
}
