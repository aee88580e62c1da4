using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;

namespace ZenlaNia.Garvetro
{
	/// <summary>
	/// A hidden task that packs the files of a folder into a zip file (the last step of a project
	/// archive). The entries are named relative to the folder. A zip file that is left half-written
	/// by a failure or a cancellation is deleted.
	/// </summary>
	public class ZipDirectoryBackgroundTask : BackgroundTask
	{
		public ZipDirectoryBackgroundTask(string sourceDirectory, string destinationFilePath, bool includeSubdirectories, bool allowOverride, Project project, BackgroundTaskSettings settings = null) : base(settings)
		{
			if (string.IsNullOrEmpty(sourceDirectory))
				throw new ArgumentNullException(nameof(sourceDirectory));
			if (string.IsNullOrEmpty(destinationFilePath))
				throw new ArgumentNullException(nameof(destinationFilePath));

			SourceDirectory = sourceDirectory;
			DestinationFilePath = destinationFilePath;
			IncludeSubdirectories = includeSubdirectories;
			AllowOverride = allowOverride;
			Project = project;
		}

		/// <summary>Whether an existing zip file is replaced; if not, it makes the task fail.</summary>
		public bool AllowOverride { get; }

		public string DestinationFilePath { get; }

		public override bool Hidden => true;

		public bool IncludeSubdirectories { get; }

		public string SourceDirectory { get; }

		protected override async Task RunAsync()
		{
			var source = new DirectoryInfo(SourceDirectory);
			var files = source.GetFiles("*", IncludeSubdirectories ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly)
							  .Where(f => !string.Equals(f.FullName, Path.GetFullPath(DestinationFilePath), StringComparison.OrdinalIgnoreCase))
							  .ToList();

			// CreateNew refuses an existing file when it may not be replaced.
			var stream = new FileStream(DestinationFilePath, AllowOverride ? FileMode.Create : FileMode.CreateNew, FileAccess.Write);
			try
			{
				using (var zip = new ZipArchive(stream, ZipArchiveMode.Create))
				{
					for (var i = 0; i < files.Count; i++)
					{
						CancellationToken.ThrowIfCancellationRequested();

						var name = files[i].FullName.Substring(source.FullName.TrimEnd(Path.DirectorySeparatorChar).Length + 1).Replace(Path.DirectorySeparatorChar, '/');
						using (var entry = zip.CreateEntry(name, CompressionLevel.Optimal).Open())
						{
							await files[i].CopyToAsync(entry, CancellationToken);
						}
						ReportProgress((i + 1) * 100 / files.Count);
					}
				}
			}
			catch
			{
				stream.Dispose();
				try
				{
					File.Delete(DestinationFilePath);
				}
				catch (IOException ex)
				{
					ex.TrackException();
				}
				throw;
			}
		}
	}
}
