using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Windows.Forms;
using ZenlaNia.Garvetro.BackupWorker.Properties;
using ZenlaNia.Resources;

namespace ZenlaNia.Garvetro.BackupWorker
{
    public class GarvetroBackupWorker : NativeWindow
    {
        #region Constants

        /// <summary>
        /// Value of the Win32 WM_COPYDATA message.
        /// </summary>
        const int WM_COPYDATA = 0x004A;

        #endregion

        #region Variables

        bool _newBackupTaskInProgress;
        bool _showStatusInTray;
        readonly Dictionary<BackgroundWorker, GarvetroBackup> _runningBackups = new Dictionary<BackgroundWorker, GarvetroBackup>();
        NotifyIcon _statusIcon;

        #endregion

        #region Properties

        NotifyIcon StatusIcon
        {
            get
            {
                if (_statusIcon == null)
                {
                    _statusIcon = new NotifyIcon();
                    _statusIcon.Icon = ZenlaNia.Garvetro.BackupWorker.Properties.Resources.App3;
                }
                return _statusIcon;
            }
        }
        #endregion

        public GarvetroBackupWorker()
        {
            Initialize();
        }

        #region Methods

        /// <summary>
        /// Adds a new <see cref="GarvetroBackup"/> task to a running instance of <see cref="GarvetroBackupWorker"/>
        /// </summary>
        /// <param name="backup"></param>
        internal static void AddBackupTaskToRunningInstance(GarvetroBackupInfo backup)
        {
            var hWnd = FindRunningBackupWorker();

            if (hWnd == IntPtr.Zero)
                return;

            int size = Marshal.SizeOf(typeof(GarvetroBackupInfo));
            var byteArray = new byte[size];

            // The buffer is pinned so its address stays valid while SendMessage blocks and the
            // receiver copies the structure out of it.
            GCHandle handle = GCHandle.Alloc(byteArray, GCHandleType.Pinned);
            IntPtr ptrStruct = handle.AddrOfPinnedObject();

            Marshal.StructureToPtr(backup, ptrStruct, false);
            NativeMethods.CopyDataStruct data = new NativeMethods.CopyDataStruct();
            data.cbData = size;
            data.lpData = ptrStruct;
            // The receiver dispatches on the WParam, not on this value.
            data.dwData = (IntPtr)1;
            NativeMethods.SendMessage(hWnd, WM_COPYDATA, GarvetroWindowMessages.WM_CITAVIBACKUP_START, ref data);
            // Freed only after SendMessage returns, because the receiving window reads the pinned
            // buffer synchronously during the call.
            handle.Free();
        }

        /// <summary>
        /// Cancels the <see cref="BackgroundWorker"/> of a new <see cref="GarvetroBackup"/> task you want to abort
        /// </summary>
        void CancelBackup()
        {
            try
            {
                // Cancellation is requested on every worker before waiting on any, so all of them
                // can wind down at the same time.
                foreach (var runningBackup in _runningBackups)
                    runningBackup.Key.CancelAsync();

                // Pumping messages while waiting lets the RunWorkerCompleted handlers run on this
                // thread; a plain sleep here would never let IsBusy clear.
                foreach (var runningBackup in _runningBackups.ToList())
                    while (runningBackup.Key.IsBusy)
                        Application.DoEvents();

                if(!_showStatusInTray)
                    StatusIcon.Visible = false;
            }
            catch { }
        }

        /// <summary>
        /// Finds an open <see cref="GarvetroBackupWorker"/> instance
        /// </summary>
        /// <returns>Window handle of an existing or a <see cref="IntPtr.Zero"/></returns>
        public static IntPtr FindRunningBackupWorker()
        {
            // The caption must match the one set in Initialize, since the window is located by
            // title alone.
            return NativeMethods.FindWindow(null, "GarvetroBackupWorkerWindow");
        }

        /// <summary>
        /// Creates the underlying <see cref="NativeWindow"/> object
        /// </summary>
        void Initialize()
        {
            CreateParams param = new CreateParams();
            param.Caption = "GarvetroBackupWorkerWindow";
            param.Width = 0;
            param.Height = 0;
            // A top-level window without a visible style stays invisible but can still be found
            // by FindWindow and receive messages sent through SendMessage.
            param.Parent = IntPtr.Zero;
            CreateHandle(param);
        }

        /// <summary>
        /// Starts a <see cref="BackgroundWorker"/> with the given <paramref name="backup"/> as argument. The <see cref="BackgroundWorker"/> will be added to the <see cref="_runningBackups"/> dictionary.
        /// </summary>
        /// <param name="backup"></param>
        internal void StartBackup(GarvetroBackup backup)
        {
            // Compared by reference, and every start request builds a new GarvetroBackup, so a
            // repeated request for the same project is not caught here.
            if (_runningBackups.Any(item => item.Value == backup))
            {
                if (Environment.VerboseLogging)
                    Gibraltar.Agent.Log.Warning(string.Empty, "Start Backup", "Backup is already running", backup.ProjectPath);
                else
                    Gibraltar.Agent.Log.Warning(string.Empty, "Start Backup", "Backup is already running", null);
                return;
            }

            //Prepare a worker for our backup process
            var worker = new BackgroundWorker();

            // Registered before RunWorkerAsync, so the completion handler can always find this
            // worker in the dictionary.
            _runningBackups.Add(worker, backup);

            // Hook up the appropriate events. 
            worker.WorkerSupportsCancellation = true;
            worker.RunWorkerCompleted += worker_RunWorkerCompleted;
            worker.DoWork += worker_DoWork;

            // Begin the backup.
            worker.RunWorkerAsync(backup);
        }

        void ShowStatusIcon(string projectName)
        {
            if (!_showStatusInTray)
                return;

            // Hiding and re-showing the icon lets a new balloon replace the one already on screen.
            StatusIcon.Visible = false;
            StatusIcon.BalloonTipText = string.Format(Strings.Backup_CreatingBackup, projectName);
            StatusIcon.BalloonTipTitle = Strings.GarvetroBackup;
            StatusIcon.Visible = true;
            StatusIcon.ShowBalloonTip(10000);
        }

        #endregion

        #region Overrides

        /// <summary>
        /// With this attribute, access violations from bad pointers in incoming messages reach the
        /// catch block instead of ending the process.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void WndProc(ref Message m)
        {
            try
            {
                // Check Copy Data messages first.
                if (m.Msg == WM_COPYDATA)
                {
                    var msg = (int)m.WParam;
                    // Initialize a backup task
                    if (msg == GarvetroWindowMessages.WM_CITAVIBACKUP_START)
                    {
                        // Keeps the completion handler from exiting the application while a start
                        // request is still being handled; the finally block clears it.
                        _newBackupTaskInProgress = true;

                        var data = (NativeMethods.CopyDataStruct)Marshal.PtrToStructure(m.LParam, typeof(NativeMethods.CopyDataStruct));

                        var backup = new GarvetroBackup(data);

                        //Send reply so receiver knows data is received
                        NativeMethods.ReplyMessage(IntPtr.Zero);

                        ShowStatusIcon(new FileInfo(backup.ProjectPath).Name);

                        StartBackup(backup);
                    }
                    else if (msg == GarvetroWindowMessages.WM_CITAVIBACKUP_CANCEL) //Cancel all running tasks
                    {
                        Gibraltar.Agent.Log.Information(string.Empty, "Cancel Backup", null);

                        CancelBackup();
                        NativeMethods.ReplyMessage(IntPtr.Zero);
                    }
                    // Determine whenever a specific project is running
                    else if (msg == GarvetroWindowMessages.WM_CITAVIBACKUP_ISRUNNING)
                    {
                        // Get copied data
                        var data = (NativeMethods.CopyDataStruct)Marshal.PtrToStructure(m.LParam, typeof(NativeMethods.CopyDataStruct));

                        // Convert IntPtr into the original string
                        var projectPath = Marshal.PtrToStringUni(data.lpData);

                        // Ordinal comparison means paths differing only by case or separator style
                        // count as different projects.
                        var isRunning = _runningBackups.Any(item => string.CompareOrdinal(item.Value.ProjectPath, projectPath) == 0);

                        if (!isRunning)
                        {
                            NativeMethods.ReplyMessage(IntPtr.Zero);
                            return;
                        }

                        var backup = _runningBackups.First(item => string.CompareOrdinal(item.Value.ProjectPath, projectPath) == 0).Value;

                        // Replies 1 only while the backup is unfinished; an unknown project and a
                        // finished one both reply 0.
                        NativeMethods.ReplyMessage(backup.Finished ? IntPtr.Zero : (IntPtr)1);
                    }
                    // The process, which sent the query, wants to estimate the progress of a running backup
                    else if (msg == GarvetroWindowMessages.WM_CITAVIBACKUP_GETPROGRESS)
                    {
                        var data = (NativeMethods.CopyDataStruct)Marshal.PtrToStructure(m.LParam, typeof(NativeMethods.CopyDataStruct));
                        var projectPath = Marshal.PtrToStringUni(data.lpData);

                        // Check if the project is running
                        var isRunning = _runningBackups.Any(item => string.CompareOrdinal(item.Value.ProjectPath, projectPath) == 0);

                        // An unknown project reports 100, so a project with no backup running
                        // looks complete to the caller.
                        var progress = 100;

                        if (isRunning)
                            progress = (int)Math.Round(_runningBackups.First(item => string.CompareOrdinal(item.Value.ProjectPath, projectPath) == 0).Value.Progress);

                        // Please don't annoy me with more than 100%
                        if (progress > 100)
                            progress = 100;

                        NativeMethods.ReplyMessage((IntPtr)progress);
                    }
                    else if (msg == GarvetroWindowMessages.WM_CITAVIBACKUP_GETLASTERROR)
                    {
                        var data = (NativeMethods.CopyDataStruct)Marshal.PtrToStructure(m.LParam, typeof(NativeMethods.CopyDataStruct));
                        var projectPath = Marshal.PtrToStringUni(data.lpData);

                        // Check if the project is running
                        var isRunning = _runningBackups.Any(item => string.CompareOrdinal(item.Value.ProjectPath, projectPath) == 0);

                        if (!isRunning)
                        {
                            NativeMethods.ReplyMessage(IntPtr.Zero);
                            return;
                        }

                        var backup = _runningBackups.First(item => string.CompareOrdinal(item.Value.ProjectPath, projectPath) == 0).Value;

                        // Zero here is ambiguous: it means either no error or that the project is
                        // not running.
                        NativeMethods.ReplyMessage((IntPtr)(int)backup.LastErrorCode);
                    }
                    // Handled WM_COPYDATA messages return without reaching the default window
                    // procedure.
                    return;
                }
                else if (m.Msg == 0x0012)
                {
                    CancelBackup();
                    Application.Exit();
                    // abort the application
                    return;
                }
            }
            catch (Exception ex) { Gibraltar.Agent.Log.Warning(ex, string.Empty, ex.Message, null); NativeMethods.ReplyMessage(IntPtr.Zero); }
            finally
            {
                _newBackupTaskInProgress = false;
            }

            base.WndProc(ref m);
        }

        #endregion

        #region Events

        void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            var backup = e.Argument as GarvetroBackup;
            backup.Start(sender as BackgroundWorker);
        }

        void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            var reportProgress = _runningBackups[sender as BackgroundWorker].ReportProgress;

            (sender as BackgroundWorker).Dispose();

            // Backups that report progress stay in the dictionary after completion, so later
            // progress and status queries can still find them; such an entry also prevents the
            // exit below.
            if (reportProgress)
                return;

            _runningBackups.Remove(sender as BackgroundWorker);

            // The process exits once no backups are left and no start request is still being
            // processed.
            if (!_runningBackups.Any() && !_newBackupTaskInProgress)
            {
                if (!_showStatusInTray)
                    StatusIcon.Visible = false;
                Application.Exit();
            }
        }

        #endregion
    }
}
