/*
 * Carries one backup job, built either from explicit arguments or from a structure marshalled out
 * of a copy-data message, and runs it on a BackgroundWorker thread. Start zips the project file
 * into a per-project subfolder under a timestamped name and advances Progress per chunk copied. It
 * then prunes older timestamped zips beyond NumberOfGenerations. Each outcome is recorded in
 * LastErrorCode instead of being thrown. Jobs are matched by ProjectPath: Equals and the operators
 * ignore case, while CompareTo is case-sensitive ordinal.
 */
using Gibraltar.Agent;

using ICSharpCode.SharpZipLib.Zip;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace ZenlaNia.Garvetro.BackupWorker
{
	/// <summary>
	/// Identity is the project path alone; the backup folder and generation count play no part in
	/// comparisons.
	/// </summary>
	internal class GarvetroBackup : IComparable<GarvetroBackup>, IEquatable<GarvetroBackup>
	{
		#region Constructors

		internal GarvetroBackup(string projectPath, string backupFolderPath, int numberOfGenerations, bool reportProgress)
		{
			BackupFolderPath = backupFolderPath;
			NumberOfGenerations = numberOfGenerations;
			ProjectPath = projectPath;
			ReportProgress = reportProgress;
		}

		internal GarvetroBackup(NativeMethods.CopyDataStruct copyDataStruct)
		{
			// lpData must point to memory laid out as GarvetroBackupInfo.
			var backupInfo = (GarvetroBackupInfo)Marshal.PtrToStructure(copyDataStruct.lpData, typeof(GarvetroBackupInfo));
			BackupFolderPath = backupInfo.BackupFolderPath;
			NumberOfGenerations = backupInfo.NumberOfGenerations;
			ProjectPath = backupInfo.ProjectPath;
			ReportProgress = backupInfo.ReportProgress;
		}

		#endregion Constructors

		#region Properties

		internal string BackupFolderPath { get; private set; }
		internal bool Finished { get; private set; }
		internal BackupWorkerErrorCodes LastErrorCode { get; private set;  }
		internal int NumberOfGenerations { get; private set; }
		internal string ProjectPath { get; private set; }
		internal double Progress { get; private set; }
		internal bool ReportProgress { get; private set; }

		#endregion Properties

		#region Methods

		public int CompareTo(GarvetroBackup obj)
		{
			return string.CompareOrdinal(ProjectPath, obj.ProjectPath);
		}

		/// <summary>
		/// Two jobs whose paths differ only in letter case count as equal here.
		/// </summary>
		public bool Equals(GarvetroBackup other)
		{
			if (other == null) return false;
			return StringComparer.OrdinalIgnoreCase.Compare(ProjectPath, other.ProjectPath) == 0;
		}

		public override bool Equals(object obj) => Equals(obj as GarvetroBackup);

		public override int GetHashCode()
		{
			// A null or empty path falls back to the reference hash, so such jobs hash by
			// instance.
			if (string.IsNullOrEmpty(ProjectPath))
				return base.GetHashCode();
			return ProjectPath.GetHashCode();
		}

		/// <summary>
		/// The two checks below return before the try, so Finished stays false for them; every exit
		/// from inside the try sets Finished. NoError is written only when the try runs to its end,
		/// and each early return keeps the code it set.
		/// </summary>
		internal void Start(BackgroundWorker worker)
		{
			if(string.IsNullOrEmpty(BackupFolderPath))
			{
				LastErrorCode = BackupWorkerErrorCodes.InvalidBackupFolderPath;
				return;
			}
			if(string.IsNullOrEmpty(ProjectPath) || ! File.Exists(ProjectPath))
			{
				LastErrorCode = BackupWorkerErrorCodes.ProjectFileNotFound;
				return;
			}

			try
			{
				Log.Information(string.Empty, "Start Backup", null);
				Log.Information(string.Empty, "BackupPath", "{0}", BackupFolderPath);
				Log.Information(string.Empty, "ProjectPath", "{0}", ProjectPath);
				Log.Information(string.Empty, "NumberOfGenerations", "{0}", NumberOfGenerations);
				// Backups go to a subfolder named after the project file without extension, e.g.
				// BackupFolderPath\Plan for Plan.gpr.
				var backupFolder = new DirectoryInfo(Path.Combine(BackupFolderPath, Path.GetFileNameWithoutExtension(ProjectPath)));
				try
				{
					if (!backupFolder.Exists)
						backupFolder.Create();
				}
				catch (Exception ex)
				{
					Log.Error(ex, string.Empty, ex.Message, "Create Backup Folder");
					LastErrorCode = BackupWorkerErrorCodes.CannotCreateBackupFolder;
					return;
				}
				var backupFileName = $"{Path.GetFileNameWithoutExtension(ProjectPath)} {DateTime.Now:yyyy-MM-dd HH-mm-ss}.zip";
				var backupFile = Path2.GetUniqueFilePath(backupFolder, backupFileName);
				var sleep = true;

				try
				{
					Thread.Sleep(1000);
					while (true)
					{
						// File.Create sits outside the inner try, so its failure lands in the
						// outer catch and is reported as CannotCreateBackupFolder.
						var outputStream = new ZipOutputStream(File.Create(backupFile));
						try
						{
							var garvetroProject = new FileInfo(ProjectPath);
							// No declared size: a copy broken off on cancel must still close, so the check below
							// can delete it.
							var entry = new ZipEntry(garvetroProject.Name);
							outputStream.PutNextEntry(entry);
							// FileShare.None makes the open fail with IOException while another
							// process holds the project, which drives the single retry below.
							using var sourceStream = File.Open(ProjectPath, FileMode.Open, FileAccess.Read, FileShare.None);
							var numBytes = 0;
							var buffer = new byte[4096];
							// Step is 100 divided by the count of whole 4096-byte chunks, e.g.
							// 409600 bytes gives 100 chunks and 1.0 per read.
							var step = 100D / (sourceStream.Length / 4096);
							while ((numBytes = sourceStream.Read(buffer, 0, buffer.Length)) > 0)
							{
								if (worker.CancellationPending) break;
								Progress += step;
								outputStream.Write(buffer, 0, numBytes);
							}
						}
						catch (IOException ex)
						{
							LastErrorCode = BackupWorkerErrorCodes.CannotCreateBackup;
							Log.Error(ex, string.Empty, ex.Message, "Create Backup: File.Open");
							Log.Information(string.Empty, "Create Backup", "Next Try: {0}", sleep);
							// The first IOException waits two seconds and loops, recreating the
							// zip after finally disposed the old stream. A second one gives up
							// with CannotCreateBackup.
							if (sleep)
							{
								sleep = false;
								Thread.Sleep(2000);
								continue;
							}
							return;
						}
						catch(UnauthorizedAccessException ex)
						{
							LastErrorCode = BackupWorkerErrorCodes.CannotCreateBackup;
							Log.Error(ex, string.Empty, ex.Message, "Create Backup: File.Open");
							return;
						}
						catch (Exception ex)
						{
							LastErrorCode = BackupWorkerErrorCodes.CannotCreateBackupFile;
							Log.Error(ex, string.Empty, ex.Message, "Create Backup: File.Open");
							return;
						}
						finally
						{
							outputStream?.Dispose();
						}
						break;
					}
				}
				catch (Exception ex)
				{
					LastErrorCode = BackupWorkerErrorCodes.CannotCreateBackupFolder;
					Log.Error(ex, string.Empty, ex.Message, "Create Backup: File.Create");
					return;
				}

				// A cancelled copy broke out of the read loop with a partial archive, which is
				// removed here.
				if (worker.CancellationPending)
				{
					try
					{
						File.Delete(backupFile);
					}
					catch { }
					LastErrorCode = BackupWorkerErrorCodes.WorkerAborted;
					return;
				}
				var backupList = new List<FileInfo>();
				foreach (var file in backupFolder.GetFiles("*.zip"))
				{
					// The suffix " yyyy-MM-dd HH-mm-ss.zip" is 24 characters, so a longer name has
					// a prefix. For "Plan" plus the suffix (28 characters), the timestamp is the
					// 19 characters from index 5.
					if (file.Name.Length > 24)
					{
						try
						{
							if (worker.CancellationPending) break;
							if (DateTime.TryParseExact(file.Name.Substring(file.Name.Length - 23, 19), "yyyy-MM-dd HH-mm-ss",
								DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None, out _))
							{
								backupList.Add(file);
							}
						}
						catch (Exception ex)
						{
							Log.Error(ex, string.Empty, ex.Message, null);
						}
					}
				}
				if (backupList.Count > NumberOfGenerations)
				{
					backupList.Sort(BackupFileComparer.Default);
					// The last NumberOfGenerations entries in comparer order are kept, and the
					// rest are deleted. For 7 files and 5 generations, the first 2 go. With zero
					// generations every matched zip, the new one included, is deleted.
					backupList.RemoveRange(backupList.Count - NumberOfGenerations, NumberOfGenerations);
					foreach (var file in backupList)
					{
						try
						{
							if (worker.CancellationPending) return;
							file.Delete();
						}
						catch (Exception ex)
						{
							Log.Error(ex, string.Empty, ex.Message, null);
						}
					}
				}
				Log.Information("Backup", "End Backup", "{0}", ProjectPath);
			}
			catch (Exception ex)
			{
				Progress = -1;
				LastErrorCode = BackupWorkerErrorCodes.UnknownError;
				Log.Error(ex, string.Empty, ex.Message, "Project: {0}", ProjectPath);
				return;
			}
			finally { Finished = true; }
			LastErrorCode = BackupWorkerErrorCodes.NoError;
		}

		#endregion Methods

		#region Operators

		public static bool operator == (GarvetroBackup x, GarvetroBackup y)
		{
			// Two nulls are equal, and a single null is never equal.
			if (ReferenceEquals(x, null) || ReferenceEquals(y, null)) return ReferenceEquals(x, y);
			return StringComparer.OrdinalIgnoreCase.Compare(x.ProjectPath, y.ProjectPath) == 0;
		}

		public static bool operator != (GarvetroBackup x, GarvetroBackup y)
		{
			return !(x == y);
		}

		#endregion Operators
	}
}
