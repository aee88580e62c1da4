using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using ZenlaNia.Garvetro.Shell;

namespace Garvetro.Tests.Dialogs
{
    public class ProgressDialogTests
    {
        class DialogContext : SynchronizationContext
        {
            readonly Control _control;
            public DialogContext(Control control) { _control = control; }
            public override void Post(SendOrPostCallback d, object state) => _control.BeginInvoke(d, state);
            public override void Send(SendOrPostCallback d, object state) => _control.Invoke(d, state);
        }

        [Fact]
        public void ShowsTheWorkersProgressAndClosesWhenItCompletes()
        {
            // The dialog runs on a thread of its own, so the worker's reports go to that thread's message loop only.
            System.Exception failure = null;
            var thread = new Thread(() => { try { ShowDialogWithWorker(); } catch (System.Exception e) { failure = e; } });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            Assert.True(thread.Join(30000));
            if (failure != null)
                throw failure;
        }

        static void ShowDialogWithWorker()
        {
            using (var worker = new BackgroundWorker())
            using (var dialog = new ProgressDialog())
            {
                var ran = 0;
                dialog.Initialize(worker, (s, e) =>
                {
                    for (var i = 1; i <= 3; i++)
                    {
                        ((BackgroundWorker)s).ReportProgress(i, "file" + i + ".ctv");
                        Thread.Sleep(50);
                        ran = i;
                    }
                }, 3, "Converting {0}");
                string lastStatus = null;
                var statusLabel = (Label)dialog.Controls.Find("statusLabel", true)[0];
                statusLabel.TextChanged += (s, e) => lastStatus = statusLabel.Text;
                dialog.Shown += (s, e) =>
                {
                    // As in the program, the worker reports to the dialog's thread (Mono's shared Windows Forms context
                    // would send them to whichever test thread used Windows Forms first).
                    SynchronizationContext.SetSynchronizationContext(new DialogContext(dialog));
                    worker.RunWorkerAsync();
                };

                Assert.Equal(DialogResult.OK, dialog.ShowDialog());
                Assert.Equal(3, ran);
                Assert.Equal("Converting file3.ctv", lastStatus);
            }
        }
    }
}
