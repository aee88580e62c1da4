/*
 * Copies the ADOHelper add-in folder onto a removable drive the user picks, into a folder named
 * after the hyphenated program version. It then shows a localized message for the result and
 * uploads the logging session. When no removable drive exists the user is warned and nothing is
 * copied.
 */
using Gibraltar.Monitor;
using Microsoft.Win32;
using ZenlaNia.Garvetro.Metadata;
using ZenlaNia.Garvetro.Shared;
using ZenlaNia.Controls;
using ZenlaNia.IO;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace ZenlaNia.Garvetro.Shell
{
  public class Installation
  {
    private DirectoryInfo _source;
    /// <summary>
    /// Set on each run to the chosen drive root plus "Garvetro " and the hyphenated version, so it
    /// is only valid after a drive is picked.
    /// </summary>
    private DirectoryInfo _target;

    public async void RunUSBInstallation(FormBase dialogOwner)
    {
      // The query is deferred, so Any and AddDrives each enumerate the drives again.
      IEnumerable<DriveInfo> drives =
        DriveInfo.GetDrives().Where(d => d.DriveType == DriveType.Removable);

      if (!drives.Any())
      {
        MessageBox.Show(dialogOwner, MessageLocalization.GetMessage("NoRemovableDrivesFound"), dialogOwner.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        return;
      }

      var driveSelectionDialog = new DriveSelectionDialog()
      {
        Text = MessageLocalization.GetMessage("InstallGarvetroOnUsbDrive"),
        Message = MessageLocalization.GetMessage("ChooseDriveToInstallGarvetroOn"),
        BrowseButtonEnabled = false
      };

      driveSelectionDialog.AddDrives(drives);

      // Any result other than OK, including closing the dialog, ends the run before anything is
      // written.
      if (driveSelectionDialog.ShowDialog(dialogOwner) != System.Windows.Forms.DialogResult.OK) { return; }

      _target = new DirectoryInfo(Path.Combine(driveSelectionDialog.SelectedDrive.RootDirectory.FullName, "Garvetro " + Program.VersionHyphenated));
      _source = new DirectoryInfo(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));

      // define ADOHelperDir
      DirectoryInfo adoHelperDir;

      // In desktop mode the add-in comes from beside the executing assembly, otherwise from the
      // common application folder.
      if (Engine.DesktopMode)
      {
        adoHelperDir = new DirectoryInfo(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Addins", "ADOHelper 3.4"));
      }
      else
      {
        adoHelperDir = new DirectoryInfo(Programs.ApplicationFolderPathCommon + "\\Addins\\ADOHelper 3.4\\");
      }

      string destPath = Path.Combine(this._target.FullName, "Addins", "ADOHelper 3.4");
      // CreateDirectory also creates every missing parent, so the versioned install folder and
      // Addins are made here too.
      if (!Directory.Exists(destPath))
      {
        Directory.CreateDirectory(destPath);
      }
      adoHelperDir.CopyTo(destPath);

      var result = ZenlaNia.Shell.InstallationResult.Success;


      // Each result maps to a localized message. Only Failed also reports a scenario failure,
      // every listed result uploads the session, and an unlisted value throws.
      switch (result)
      {
        case ZenlaNia.Shell.InstallationResult.Success:
          MessageBox.Show(dialogOwner, MessageLocalization.GetMessage("InstallationCompletedSuccessfully"), dialogOwner.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
          Logger.UploadSessionAsync();
          break;

        case ZenlaNia.Shell.InstallationResult.Failed:
          MessageBox.Show(dialogOwner, MessageLocalization.GetMessage("InstallationFailed"), dialogOwner.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
          Logger.ReportScenarioFailure("USB Installation");
          Logger.UploadSessionAsync();
          break;

        // Both warning results show the same "not all files were copied" message.
        case ZenlaNia.Shell.InstallationResult.SuccessWithWarningAsciiUmlaut:
          MessageBox.Show(dialogOwner, MessageLocalization.GetMessage("InstallationCompleteButNotAllFilesWereCopied"), dialogOwner.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
          Logger.UploadSessionAsync();
          break;

        case ZenlaNia.Shell.InstallationResult.SuccessWithWarningPathTooLong:
          MessageBox.Show(dialogOwner, MessageLocalization.GetMessage("InstallationCompleteButNotAllFilesWereCopied"), dialogOwner.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
          Logger.UploadSessionAsync();
          break;

        default:
          throw new ArgumentOutOfRangeException();
      }
    }
  }
}
