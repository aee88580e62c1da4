using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;
using ZenlaNia.Garvetro.BackupWorker;

namespace Garvetro.Tests.Part007
{
    public class BackupWorkerTests
    {
        private static string NewFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "backup-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        private static string NewProject(string folder)
        {
            var project = Path.Combine(folder, "Proj.ctv6");
            // The bytes run 0..255 and wrap, since (byte)256 is 0, giving 20000 bytes of
            // non-uniform content to compare after unzipping.
            File.WriteAllBytes(project, Enumerable.Range(0, 20000).Select(i => (byte)i).ToArray());
            return project;
        }

        // The worker program backs the project up into <folder>\<Project>\<Project> <time>.zip
        // and keeps the newest N timestamped zips; other zips stay.
        [Fact]
        public void Main_BacksUpProject_KeepingGenerations()
        {
            var folder = NewFolder();
            var project = NewProject(folder);
            var backups = Directory.CreateDirectory(Path.Combine(folder, "out", "Proj")).FullName;
            // The timestamps are written out of date order. Keeping 2 leaves the new backup and
            // the 01-03 zip; 01-01 and 01-02 go, and other.zip stays.
            foreach (var name in new[] { "Proj 2020-01-01 10-00-00.zip", "Proj 2020-01-03 10-00-00.zip", "Proj 2020-01-02 10-00-00.zip", "other.zip" })
                File.WriteAllText(Path.Combine(backups, name), "");

            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ZenlaNia.Garvetro.BackupWorker.exe");
            var mono = Type.GetType("Mono.Runtime") != null;
            // Under Mono the exe is started through the mono host with its path as the first
            // argument.
            var start = new ProcessStartInfo(mono ? "mono" : exe, (mono ? "\"" + exe + "\" " : "") + $"\"{project}\" \"{Path.Combine(folder, "out")}\" 2")
            {
                UseShellExecute = false,
                RedirectStandardError = true,
            };
            using (var process = Process.Start(start))
            {
                // Standard error is read to its end before waiting, so a child that fills the pipe
                // cannot stall both processes.
                var errors = process.StandardError.ReadToEnd();
                Assert.True(process.WaitForExit(60000));
                Assert.True(process.ExitCode == 0, errors);
            }

            // In ordinal order "Proj" sorts before "other" because 'P' is below 'o', and the new
            // timestamp sorts after the older ones.
            var names = Directory.GetFiles(backups).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal).ToList();
            Assert.Equal(3, names.Count);
            Assert.Equal("Proj 2020-01-03 10-00-00.zip", names[0]);
            Assert.Equal("other.zip", names[2]);
            Assert.Matches(@"^Proj \d{4}-\d\d-\d\d \d\d-\d\d-\d\d\.zip$", names[1]);

            using (var zip = new ZipFile(Path.Combine(backups, names[1])))
            using (var entry = zip.GetInputStream(zip.GetEntry("Proj.ctv6")))
            using (var copy = new MemoryStream())
            {
                entry.CopyTo(copy);
                Assert.Equal(File.ReadAllBytes(project), copy.ToArray());
            }
        }

        [Fact]
        public void Start_Cancelled_LeavesNoPartialZip()
        {
            var folder = NewFolder();
            var project = NewProject(folder);
            var backup = new GarvetroBackup(project, folder, 1, false);
            var worker = new BackgroundWorker { WorkerSupportsCancellation = true };
            // Cancellation is pending before Start, so the backup aborts at its first check.
            worker.CancelAsync();

            backup.Start(worker);

            Assert.Equal(BackupWorkerErrorCodes.WorkerAborted, backup.LastErrorCode);
            // The project's subfolder exists but holds no zip.
            Assert.Empty(Directory.GetFiles(Path.Combine(folder, "Proj")));
        }

        [Fact]
        public void Start_ReportsInvalidPaths()
        {
            var folder = NewFolder();
            var worker = new BackgroundWorker();

            // An empty backup folder is reported before anything is written.
            var noFolder = new GarvetroBackup(NewProject(folder), "", 1, false);
            noFolder.Start(worker);
            Assert.Equal(BackupWorkerErrorCodes.InvalidBackupFolderPath, noFolder.LastErrorCode);

            var noProject = new GarvetroBackup(Path.Combine(folder, "missing.ctv6"), folder, 1, false);
            noProject.Start(worker);
            Assert.Equal(BackupWorkerErrorCodes.ProjectFileNotFound, noProject.LastErrorCode);
        }
    }
}
