using System.Linq;
using System.Windows.Forms;
using Xunit;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Shell;

namespace Garvetro.Tests.Dialogs
{
    public class LocalFileMoreOptionsDialogTests
    {
        [Fact]
        public void SaveAsDefaultStoresTheAttachmentOptionsInTheShellSettings()
        {
            // Other tests use the Shell settings at the same time: only the two values this dialog writes change.
            var settings = (Program.Settings ?? (Program.Settings = new ShellSettings())).ElectronicLocations;
            // Kept so that the finally block restores them for the other tests.
            var (previousAction, previousRename) = (settings.AttachmentAction, settings.RenameWithGarvetroShortTitle);
            // Known starting values, so the asserts below show the dialog's changes.
            settings.AttachmentAction = AttachmentAction.Copy;
            settings.RenameWithGarvetroShortTitle = false;
            try
            {
                using (var dialog = new LocalFileMoreOptionsDialog(null))
                {
                    dialog.Show();
                    Application.DoEvents();
                    var actionEditor = (ZenlaNia.Controls.TextEditor)dialog.Controls.Find("attachmentActionEditor", true)[0];
                    var renameCheckBox = (CheckBox)dialog.Controls.Find("renameCheckBox", true)[0];
                    Assert.Equal(AttachmentAction.Copy, actionEditor.SelectedItem);

                    actionEditor.SelectedItem = AttachmentAction.Move;
                    renameCheckBox.Checked = true;
                    // The "settings saved" message box that follows is closed as a user would.
                    var timer = new Timer { Interval = 200 };
                    // Closes any message box every 200 ms while the Save-as-default click waits on
                    // it.
                    timer.Tick += (s, e) => { foreach (var form in Application.OpenForms.Cast<Form>().Where(f => f.GetType().FullName.Contains("MessageBox")).ToList()) form.Close(); };
                    timer.Start();
                    ((Button)dialog.Controls.Find("saveAsDefaultButton", true)[0]).PerformClick();
                    // Stopped once the click returns, so it closes no other test's message boxes.
                    timer.Stop();

                    // These are the same settings object the local variable points to.
                    Assert.Equal(AttachmentAction.Move, Program.Settings.ElectronicLocations.AttachmentAction);
                    Assert.True(Program.Settings.ElectronicLocations.RenameWithGarvetroShortTitle);
                }
            }
            finally
            {
                (settings.AttachmentAction, settings.RenameWithGarvetroShortTitle) = (previousAction, previousRename);
            }
        }
    }
}
