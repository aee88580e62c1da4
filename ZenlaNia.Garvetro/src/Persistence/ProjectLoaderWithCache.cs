/*
 * Checks whether a project's local cache file still matches the remote database and, if so, fills
 * the project from it. IsCacheValid compares the cache's id and changeset with the database's
 * values and resets the cache on any mismatch. Load calls LoadFromCache, which extracts the
 * password-protected archive to a temporary file through Unzip and hands that file to
 * XmlToProject. Persistence is suspended while the project is filled and restored afterwards, and
 * the temporary file is deleted whether loading succeeds or not.
 */
using Gibraltar.Agent;
using ICSharpCode.SharpZipLib.Zip;
using ZenlaNia.Garvetro.Shell;
using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;

namespace ZenlaNia.Garvetro.Persistence
{
	static class ProjectLoaderWithCache
	{
		public static bool IsCacheValid(Project project, Guid dbCacheId, long dbChangeset)
		{
			bool isCacheValid = true;
			// Offline projects skip every check, so their cache is never reset here.
			if(project.DesktopProjectConfiguration.IsOffline) return true;

			string title;
			string message;


			if(Environment.VerboseLogging)
			{
				Log.Information(string.Empty, "Checking cache validity", "Project: '{0}'\r\nCacheFile: '{1}'", project.DesktopProjectConfiguration.ConnectionIdentifier, project.DesktopProjectConfiguration.Cache.FilePath);
			}
			
			if (project.DesktopProjectConfiguration.Cache.CacheId != dbCacheId)
			{
				title = "The local CacheId is different from the remote db's CacheId";
				message = "Local CacheId: {0}\r\nRemote CacheId: {1}";
				message = message.FormatString(project.DesktopProjectConfiguration.Cache.CacheId, dbCacheId);
				Log.Warning(string.Empty, title, message);
				isCacheValid = false;
			}

			if (project.DesktopProjectConfiguration.Cache.ProjectChangeset > dbChangeset)
			{
				title = "The local ProjectChangeset out of the cache is greater than the remote db's ProjectChangeset";
				message = "Local ProjectChangeset (Cache): {0}\r\nRemote ProjectChangeset: {1}";
				message = message.FormatString(project.DesktopProjectConfiguration.Cache.ProjectChangeset, dbChangeset);
				Log.Warning(string.Empty, title, message);
				isCacheValid = false;
			}

			// The cache may lag by at most 200 changesets: local 100 with remote 300 passes, but
			// with remote 301 it fails because 300 < 301.
			if (project.DesktopProjectConfiguration.Cache.ProjectChangeset + 200L < dbChangeset)
			{
				title = "The local ProjectChangeset out of the cache is over {0} steps behind the remote db's ProjectChangeset";
				title = title.FormatString(200L);
				message = "Local ProjectChangeset (Cache): {0}\r\nRemote ProjectChangeset: {1}";
				message = message.FormatString(project.DesktopProjectConfiguration.Cache.ProjectChangeset, dbChangeset);
				Log.Warning(string.Empty, title, message);
				isCacheValid = false;
			}
			// All three checks run before the reset, so each mismatch that applies gets its own
			// warning.
			if(!isCacheValid) project.DesktopProjectConfiguration.Cache.Reset();
			return isCacheValid;
		}

		public static void Load(Project project, IDbCommand command, BackgroundWorker backgroundWorker)
		{
			if(Environment.VerboseLogging) Log.Information(string.Empty, "Loading from cache", "Project: \"{0}\"\r\nCacheFile: \"{1}\"", project.DesktopProjectConfiguration.ConnectionIdentifier, project.DesktopProjectConfiguration.Cache.FilePath);
			try
			{
				ProjectLoaderWithCache.LoadFromCache(project, command, backgroundWorker);
				if(Environment.VerboseLogging) Log.Verbose(string.Empty, "Loading from cache finished successfully", null);
			}
			catch(Exception ex)
			{
				Log.Error(ex, String.Empty, ex.Message, null);
				// Callers see only a CacheException built from the message text; the full
				// exception is kept only in the log.
				throw new CacheException(ex.Message);
			}
		}

		private static void LoadFromCache(Project project, IDbCommand command, BackgroundWorker backgroundWorker)
		{
			if(Environment.VerboseLogging) Log.Verbose(string.Empty, "Starting LoadFromCache", null);
			
			// GetTempFileName creates an empty file, which Unzip then overwrites with the
			// extracted XML.
			string tempPath = Path.GetTempFileName();

			try
			{
				ZipFile zipFile = null;

				try
				{
					if(Environment.VerboseLogging) Log.Verbose(string.Empty, "Unzipping the cache file.", null);
					zipFile = Unzip(project, tempPath);
					
					if(Environment.VerboseLogging) Log.Verbose(string.Empty, "Loading the unzipped XML.", null);

					// The earlier suspension state is restored in the finally block, so a caller
					// that had already suspended persistence keeps it suspended.
					bool suspended = project.PersistenceManager.IsSuspended;
					try
					{
						project.PersistenceManager.IsSuspended = true;
						XmlToProject.Load(tempPath, project, backgroundWorker);
						project.DesktopProjectConfiguration.Cache.UpdateLastUsed();
					}
					finally
					{
						project.PersistenceManager.IsSuspended = suspended;
					}
				}
				finally
				{
					if (zipFile != null)
					{
						// Marking the archive as stream owner lets Close also release its
						// underlying stream.
						zipFile.IsStreamOwner = true;
						zipFile.Close();
					}
				}
			}
			finally
			{
				try
				{
					// A failed delete is only logged, so it cannot replace an exception thrown by
					// the load.
					File.Delete(tempPath);
				}
				catch (Exception ex)
				{
					Log.Warning(ex, string.Empty, ex.Message, null);
				}
			}
		}

		static ZipFile Unzip(Project project, string tempPath)
		{
			ZipFile zipFile;
			// Opens the Zip file
			using (FileStream fileStream = File.OpenRead(project.DesktopProjectConfiguration.Cache.FilePath))
			{
				zipFile = new ZipFile(fileStream);
				// The Zip entries are crypted with the SID user string.
				zipFile.Password = System.Security.Principal.WindowsIdentity.GetCurrent().User.Value;

				foreach (ZipEntry zipEntry in zipFile)
				{
					string fileName = zipEntry.Name;
					byte[] buffer = new byte[4096];
					
					using (Stream zipStream = zipFile.GetInputStream(zipEntry))
					{
						if(Environment.VerboseLogging) Log.Verbose(string.Empty, "Writing the ZipStream", "TempFile: \"{0}\"", tempPath);
						// Every entry is written to the same temporary path, so if the archive
						// holds several entries the file ends with the last one's content.
						using (FileStream fileWriter = File.Create(tempPath))
						{
							ICSharpCode.SharpZipLib.Core.StreamUtils.Copy(zipStream, fileWriter, buffer);
						}
					}
				}
			}
			// The file stream is already closed here; the caller closes the returned archive in
			// its own finally block.
			return zipFile;
		}
	}
}
