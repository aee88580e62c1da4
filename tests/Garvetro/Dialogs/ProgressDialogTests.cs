using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using ZenlaNia.Garvetro.Shell;

namespace Garvetro.Tests.Dialogs
{
    public class ProgressDialogTests
    {
        [Fact]
        public void ShowsTheWorkersProgressAndClosesWhenItCompletes()
        {
            // The dialog runs on a UI thread of its own, so the worker's reports go to that thread's message loop.
            Garvetro.Tests.Shell.ShellTest.OnUiThread(ShowDialogWithWorker, 30);
        }

        static void ShowDialogWithWorker()
        {
            using (var worker = new BackgroundWorker())
            using (var dialog = new ProgressDialog())
            {
                var ran = 0;
                // The last argument is a format for the status label: the report's user state
                // fills {0}, so the third report shows "Converting file3.ctv".
                dialog.Initialize(worker, (s, e) =>
                {
                    for (var i = 1; i <= 3; i++)
                    {
                        ((BackgroundWorker)s).ReportProgress(i, "file" + i + ".ctv");
                        Thread.Sleep(50);
                        ran = i;
                    }
                }, 3, "Converting {0}");
                // Set by the label's TextChanged, so after ShowDialog returns it holds the last
                // text the label showed during the work.
                string lastStatus = null;
                var statusLabel = (Label)dialog.Controls.Find("statusLabel", true)[0];
                statusLabel.TextChanged += (s, e) => lastStatus = statusLabel.Text;
                // The worker starts only once the dialog is shown, so its reports and its end
                // reach a dialog whose modal loop is running.
                dialog.Shown += (s, e) => worker.RunWorkerAsync();

                Assert.Equal(DialogResult.OK, dialog.ShowDialog());
                Assert.Equal(3, ran);
                Assert.Equal("Converting file3.ctv", lastStatus);
            }
        }
    }
}
