using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;

namespace ZenlaNia.Garvetro.BackupWorker
{
    internal static class Program
    {
        /// <summary>
        /// ZenlaNia.Garvetro.BackupWorker.exe "project file" "backup folder" generations [reportProgress]
        /// Hands the backup to a worker that is already running, or backs up here and exits when
        /// done (with reportProgress, it stays for queries until it is told to close). The exit
        /// code is the backup's BackupWorkerErrorCodes value, -1 for wrong arguments.
        /// </summary>
        [STAThread]
        static int Main(string[] args)
        {
            if (args.Length < 3 || !int.TryParse(args[2], out var numberOfGenerations) || numberOfGenerations < 1)
            {
                Console.Error.WriteLine("Usage: ZenlaNia.Garvetro.BackupWorker.exe \"project file\" \"backup folder\" generations [reportProgress]");
                return -1;
            }

            var backupInfo = new GarvetroBackupInfo
            {
                ProjectPath = args[0],
                BackupFolderPath = args[1],
                NumberOfGenerations = numberOfGenerations,
                ReportProgress = args.Length > 3 && bool.TryParse(args[3], out var reportProgress) && reportProgress,
            };

            if (FindRunningBackupWorker() != IntPtr.Zero)
            {
                GarvetroBackupWorker.AddBackupTaskToRunningInstance(backupInfo);
                return 0;
            }

            var backup = new GarvetroBackup(backupInfo.ProjectPath, backupInfo.BackupFolderPath, backupInfo.NumberOfGenerations, backupInfo.ReportProgress);

            // Under Mono no other process can find the window or send it messages (no user32), so
            // there the backup runs without the window that would answer other processes' queries.
            if (Type.GetType("Mono.Runtime") != null)
            {
                backup.Start(new BackgroundWorker { WorkerSupportsCancellation = true });
                return (int)backup.LastErrorCode;
            }

            // Completion events come back to this thread, whose message loop then ends.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            var worker = new GarvetroBackupWorker();
            worker.StartBackup(backup);
            Application.Run();
            worker.DestroyHandle();
            return (int)backup.LastErrorCode;
        }

        /// <summary>
        /// Where user32 is missing (Mono on Linux), no other worker can be found.
        /// </summary>
        static IntPtr FindRunningBackupWorker()
        {
            try
            {
                return GarvetroBackupWorker.FindRunningBackupWorker();
            }
            catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException)
            {
                return IntPtr.Zero;
            }
        }
    }
}
