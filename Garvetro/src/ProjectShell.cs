//using ZenlaNia.AzureApi; (a namespace no part has; nothing of it is used here)
using ZenlaNia.Garvetro.Settings;
using ZenlaNia.Garvetro.Shell.Backup;
using ZenlaNia.Garvetro.Update;
//using ZenlaNia.Cloud; (a namespace no part has; nothing of it is used here)
//using ZenlaNia.Cloud.Ably; (a namespace no part has; nothing of it is used here)
//using ZenlaNia.Codes; (a namespace no part has; nothing of it is used here)
//using ZenlaNia.CommandProcessors; (a namespace no part has; nothing of it is used here)
using ZenlaNia.Controls;
using ZenlaNia.Drawing;
//using ZenlaNia.Logging; (a namespace no part has; nothing of it is used here)
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win.UltraWinSchedule;
//using ZenlaNia.Garvetro.Controls.CSV; (a namespace no part has; nothing of it is used here)
//using ZenlaNia.Garvetro.Controls.Import; (a namespace no part has; nothing of it is used here)
//using ZenlaNia.Garvetro.Shell.Controls.Keyboard; (a namespace no part has; nothing of it is used here)
//using ZenlaNia.Garvetro.Shell.Controls.Keyboard.Keyboards; (a namespace no part has; nothing of it is used here)
//using EntryCollectionCommandProcessor = ZenlaNia.Garvetro.CollectionCommandProcessors.EntryCollectionCommandProcessor; (a namespace no part has; nothing of it is used here)
//using SettingsManager = ZenlaNia.Garvetro.SettingsManager; (a namespace no part has; nothing of it is used here)
using System.Threading.Tasks;
using ZenlaNia.ApplicationInsights;
//using ZenlaNia.Garvetro.Shell.Commands; (a namespace no part has; nothing of it is used here)
//using ZenlaNia.Garvetro.Shell.FileImportAndExport; (a namespace no part has; nothing of it is used here)
//using ZenlaNia.Garvetro.Shell.Metadata.Doi; (a namespace no part has; nothing of it is used here)
//using ZenlaNia.Garvetro.Shell.Pdf; (a namespace no part has; nothing of it is used here)
//using ZenlaNia.Pdf.Wpf; (a namespace no part has; nothing of it is used here)
using ZenlaNia.Garvetro.Controls;
//using ZenlaNia.Garvetro.Controls.Wpf.CommandButtons; (a namespace no part has; nothing of it is used here)
//using ZenlaNia.Garvetro.Controls.Wpf.FormatChooser; (a namespace no part has; nothing of it is used here)
using ZenlaNia.Garvetro.Citations;
//using ZenlaNia.Garvetro.CollectionCommandProcessors; (a namespace no part has; nothing of it is used here)
//using ZenlaNia.Garvetro.Exceptions; (a namespace no part has; nothing of it is used here)
using ZenlaNia.Garvetro.Licensing;
//using ZenlaNia.Garvetro.Locations; (a namespace no part has; nothing of it is used here)
//using ZenlaNia.Garvetro.Shell.ViewModels; (a namespace no part has; nothing of it is used here)
//using ZenlaNia.Garvetro.Shell.Metadata; (a namespace no part has; nothing of it is used here)
using ZenlaNia.Garvetro.Shell.Controls;
using ZenlaNia.Garvetro.Shell.Properties;
//using ZenlaNia.Reporting; (a namespace no part has; nothing of it is used here)
using ZenlaNia.WordProcessing;
using System.Drawing;
//using ZenlaNia.Garvetro.Shell.Controls.BackgroundTask; (a namespace no part has; nothing of it is used here)
//using ZenlaNia.Controls.Interfaces; (a namespace no part has; nothing of it is used here)
//using ZenlaNia.Garvetro.Shell.Configuration; (a namespace no part has; nothing of it is used here)
using System.Media;
//using ZenlaNia.Garvetro.Shell.Forms; (a namespace no part has; nothing of it is used here)
using System.Management;
//using ZenlaNia.Garvetro.Shell.Controls.PdfPerspective; (a namespace no part has; nothing of it is used here)
//using ZenlaNia.Garvetro.Shell.Metadata.Webpages; (a namespace no part has; nothing of it is used here)
using ZenlaNia.Net;
//using ZenlaNia.Garvetro.Shell.Controls.InplaceEditor; (a namespace no part has; nothing of it is used here)
//using ZenlaNia.Garvetro.Locations.Search; (a namespace no part has; nothing of it is used here)
//using ZenlaNia.Garvetro.Shell.Forms.BibliographyEditor; (a namespace no part has; nothing of it is used here)
//using ZenlaNia.Garvetro.Shell.Forms.Preview; (a namespace no part has; nothing of it is used here)
using ZenlaNia.Resources;
//using ZenlaNia.Garvetro.Shell.Exceptions; (a namespace no part has; nothing of it is used here)
using Microsoft.Win32;
//using ZenlaNia.Garvetro.Shell.Configuration.WindowsRegistry; (a namespace no part has; nothing of it is used here)
//using static ZenlaNia.Garvetro.Constants; (a namespace no part has; nothing of it is used here)
//using ZenlaNia.Garvetro.Shell.FulltextServices; (a namespace no part has; nothing of it is used here)
using System.Collections.Concurrent;
//using ZenlaNia.Desktop.Controls.System; (a namespace no part has; nothing of it is used here)
//using ZenlaNia.Garvetro.Shell.Commands.Shortcuts; (a namespace no part has; nothing of it is used here)
//using ZenlaNia.Garvetro.Controls.Wpf.Debug; (a namespace no part has; nothing of it is used here)
//using ZenlaNia.Garvetro.Shell.Forms.Projects; (a namespace no part has; nothing of it is used here)
//using ZenlaNia.Garvetro.Shell.Forms.SendTo; (a namespace no part has; nothing of it is used here)
//using ZenlaNia.Garvetro.Shell.Metadata.Contact; (a namespace no part has; nothing of it is used here)
using Microsoft.WindowsAPICodePack;
//using ZenlaNia.Reporting.Datasources; (a namespace no part has; nothing of it is used here)
//using ZenlaNia.AI; (a namespace no part has; nothing of it is used here)
using Action = System.Action;
//using ZenlaNia.AI.Desktop; (a namespace no part has; nothing of it is used here)

namespace ZenlaNia.Garvetro.Shell
{
	public sealed partial class ProjectShell : IDisposable
	{
		private async void _autoSaveTimer_Tick(object sender, EventArgs e)
		{
			try
			{
				// The timer is stopped for the whole tick so a slow save cannot overlap the next
				// tick. The finally block restarts it on every path, including the early returns.
				_autoSaveTimer.Stop();

				if (FormBase.SystemShutdown || Closing || _project == null || _project.IsDisposed || _primaryMainForm == null || _primaryMainForm.Disposing || _primaryMainForm.IsDisposed)
					return;

				await _project.ProjectUserSettings.SaveAsync();
				// If a save is already running, this tick does nothing and the next tick tries
				// again.
				if (_project.IsSaving)
					return;

				// Another user currently holds the save right. Saving is skipped, and the project
				// info is refreshed only while the realtime connection is up, so this state can
				// clear.
				if (_project.DesktopProjectConfiguration?.CloudProjectInfo?.IsSaveDisabledByAnotherUser == true)
				{
					if (AblyConnectivity.CurrentConnectivityState == CloudConnectivityState.Connected)
						await Project.DesktopProjectConfiguration.CloudProjectInfo.UpdateProjectInfoAsync();

					return;
				}

				await SaveAsync(_primaryMainForm, SaveType.Auto);
				var saveTask = _project.SaveTask;
				if (_project.IsSaveFaulted && saveTask?.ErrorInfo?.SeverityLevel == BackgroundTaskErrorInfo.BackgroundTaskErrorSeverityLevel.Error)
				{
					// The save error dialog appears only when this window has focus, and at most
					// once every 2 minutes. Without this, every failing tick would raise it.
					if (_primaryMainForm.ContainsFocus && (DateTime.Now - _lastSaveWarningMessage).TotalMinutes >= 2)
					{
						_lastSaveWarningMessage = DateTime.Now;
						Program.ShowBackgroundTaskErrorDialog(saveTask);
					}
				}
			}
			finally
			{
				_autoSaveTimer.Start();
			}
		}

		private async void MainForm_Closing(object sender, CancelEventArgs e)
		{
			if (FormBase.SystemShutdown)
			{
				HandleSystemShutdown(sender);
				return;
			}

			if (Program.CitationStyleEditor != null)
			{
				if (Program.CitationStyleEditor.CitationStyle != null && Program.CitationStyleEditor.CitationStyle.Dirty)
				{
					var dialogResult = MessageBox.Show(Program.CitationStyleEditor, Strings.SaveChanges, Program.CitationStyleEditor.ProductName, MessageBoxButtons.YesNoCancel);
					switch (dialogResult)
					{
						case DialogResult.Yes:
							Program.CitationStyleEditor.Save();
							break;
						case DialogResult.No:
							Program.CitationStyleEditor.AskForQuit = false;
							Program.CitationStyleEditor.Close();
							break;
						case DialogResult.Cancel:
							e.Cancel = true;
							// Cancel is recorded in ClosingCancelled only while a close is in
							// progress, so the form-closing loop below can see it.
							if (Closing)
								ClosingCancelled = true;
							break;
					}
				}
				else
				{
					Program.CitationStyleEditor.Close();
				}
			}

			if (e.Cancel)
			{
				ClosingCancelled = true;
				return;
			}

			// The sender is always cast to MainForm, so this handler must only be attached to
			// MainForm instances.
			var mainForm = (MainForm)sender;
			foreach (var previewMainForm in _previewFullScreenForms)
			{
				mainForm.ObservePreviewFullScreenMainForms(previewMainForm, false);
			}

			mainForm._previewControl?._pdfViewControl?.SaveEntryPoint();

			// Everything below runs only when the primary window is the last open main window,
			// so the primary window closes the project's other main windows first. Closing a
			// secondary window just stores its preview state.
			if (sender == _primaryMainForm)
				foreach (var otherMainForm in MainForms.Where(form => form != sender).ToArray())
					otherMainForm.Close();
			if (!(sender == _primaryMainForm && MainForms.Count == 1))
				return;

			try
			{
				_autoSaveTimer.Stop();

				//Saving
				if (!Project.IsSaveFaulted)
				{
					// Validation errors can show UI here, and a failed validation keeps the window
					// open.
					var result = await GenericProgressDialog.RunTask(_primaryMainForm,
						() => SaveAsync(_primaryMainForm, SaveType.Auto, new ProjectShellSaveOptions()
						{
							ShowErrorMessages = true, AllowUserInterface = true
						}));

					// validation failed, keep main form open
					if (result.Feedback == ProjectSaveFeedback.FormValidationFailed)
					{
						e.Cancel = true;
						return;
					}
				}

				// unfinished background tasks
				var backgroundTasksOfProject = GarvetroEngine.BackgroundTasks.GetByProject(Project, out var waitingAndRunningTasksExist, out var backgroundTaskFaulted);

				// wait for last tasks to finish
				if (backgroundTasksOfProject?.Any() == true || Project.IsDirty && !backgroundTaskFaulted && !Project.IsSaveFaulted)
				{
					// NO MESSAGE BOX --> must be save because we want to close the application
					await GenericProgressDialog.RunTask(_primaryMainForm, () => GarvetroEngine.BackgroundTasks.WaitAllTasks(5000));
				}

				var savingSucceeded = false;

				SaveProjectBackgroundTask saveTask = Project.SaveTask;
				// The tasks are queried again because the wait above may have finished some of
				// them.
				backgroundTasksOfProject = GarvetroEngine.BackgroundTasks.GetByProject(Project, out waitingAndRunningTasksExist, out backgroundTaskFaulted);
				// A cloud project with a cached token that failed because the file was locked or
				// too large is not asked about. Such a failure skips this block and closes without
				// a prompt.
				if (backgroundTasksOfProject?.Any() == true
				    || (Project.IsSaveFaulted || Project.IsDirty)
				    && (Project.ProjectType != ProjectType.CloudProject
				        || !GarvetroAccount.HasCachedToken()
				        || saveTask?.ErrorInfo?.ErrorCode != BackgroundTaskErrorInfo.BackgroundTaskErrorCode.CloudProjectSaveOfflineExceptionFileLocked
				        && saveTask?.ErrorInfo?.ErrorCode != BackgroundTaskErrorInfo.BackgroundTaskErrorCode.CloudProjectSaveOfflineExceptionFileTooLargeMaxAllowedSizePro
				        && saveTask?.ErrorInfo?.ErrorCode != BackgroundTaskErrorInfo.BackgroundTaskErrorCode.CloudProjectSaveOfflineExceptionFileTooLargeMaxAllowedSizeBasic))
				{
					if (waitingAndRunningTasksExist && !backgroundTaskFaulted)
					{
						// There is no timeout here. Closing waits until every running task ends,
						// because none of them has faulted.
						await GenericProgressDialog.RunTask(_primaryMainForm, GarvetroEngine.BackgroundTasks.WaitAllTasks);
					}
					else
					{
						// confirm dialog
						var ask = true;

						if (!backgroundTaskFaulted)
						{
							var projectType = Project.ProjectType;

							if (projectType == ProjectType.CloudProject)
							{
								// potentially, the project is saved already
								saveTask = Project.SaveTask;

								// If the user is no longer a project member, the save can never
								// succeed, so asking would only block closing.
								if (saveTask?.Task?.Exception?.InnerException is CloudSaveForbiddenException)
								{
									// Unable to save, because user is no longer project member
									ask = false;
								}
								// don´t ask, if connection is lost and the project is still dirty
								else if (AblyConnectivity.CurrentConnectivityState != CloudConnectivityState.Connected && Project.IsDirty && !Project.IsSaveFaulted)
								{
									// The connection is lost and nothing has faulted. The close
									// goes ahead without a prompt and the changes stay unsaved.
									ask = false;
								}
							}
						}

						if (ask)
						{
							var dialogQuit = new GarvetroMessageBox(_primaryMainForm);
							dialogQuit.Icon = MessageBoxIcon.Exclamation;
							dialogQuit.HideCancelButton();

							if (backgroundTaskFaulted)
							{
								dialogQuit.AddRadioButton(Strings.WarningBackgroundTasksFaultedCloseProject_DontCloseAndShowList);
								// For faulted tasks, "force close" is preselected. For running
								// tasks, "don't close" is preselected (see below).
								dialogQuit.AddRadioButton(Strings.WarningBackgroundTasksFaultedCloseProject_ForceClose).CheckedState = CheckState.Checked;
								dialogQuit.Description = Strings.WarningBackgroundTasksFaultedCloseProject_Description;
							}
							else
							{
								dialogQuit.AddRadioButton(Strings.WarningBackgroundTasksRunningCloseProject_DontCloseAndShowList).CheckedState = CheckState.Checked;
								dialogQuit.AddRadioButton(Strings.WarningBackgroundTasksRunningCloseProject_ForceClose);
								dialogQuit.Description = Strings.WarningBackgroundTasksRunningCloseProject_Description;
							}

							dialogQuit.ShowDialog();

							Program.ActivateForm(dialogQuit);

							var result = dialogQuit.Result;

							// A result of 0 is the first radio button, which is always the "don't
							// close and show list" option.
							if (result == 0) // Don't close
							{
								e.Cancel = true;
								ClosingCancelled = true;

								if (backgroundTaskFaulted)
								{
									Program.ShowBackgroundTaskErrorDialog(null);
								}
								else
								{
									Program.ShowBackgroundTasksDialog();
								}

								return;
							}

							// The user chose to force close. The flag selects storing the live map
							// below instead of saving the local project cache, which is also
							// dropped here.
							savingSucceeded = true;
							LocalProjectCache.Remove(Project);
						}
					}
				}

				// Closing stays true while the project's forms close, so their handlers can cancel
				// through ClosingCancelled.
				ClosingCancelled = false;
				Closing = true;

				if (KnowledgeItemInplaceEditor != null)
				{
					KnowledgeItemInplaceEditor.Close();
					KnowledgeItemInplaceEditor = null;
				}

				// Close all forms that belong to this project
				for (var i = 0; i < _openForms.Count; i++)
				{
					var openForm = _openForms[i];
					openForm.Close();
					if (ClosingCancelled)
					{
						e.Cancel = true;
						Closing = false;
						ClosingCancelled = false;
						return;
					}
					// Decrementing keeps the index on the same slot. The loop relies on Close
					// removing the form from _openForms; a form that stays in the list is closed
					// again.
					i--;
				}

				Closing = false;
				// Backups apply only to file projects.
				CreateBackup = Project.ProjectType == ProjectType.File;

				try
				{
					if (!Project.IsDisposed && _primaryMainForm != null)
					{
						// save project cache
						if (savingSucceeded)
						{
							await GenericProgressDialog.RunAction(_primaryMainForm,
								() =>
								{
									// This blocks the progress dialog's action until the live map
									// task finishes.
									Task.WaitAll(new Task[]{ StoreLiveMapBackgroundTask.StartIfNeededAsync(Project, true) });
								}, Strings.StoringProjectCache);

						}
						else
						{
							//Not automatically saved, save project cache locally
							await GenericProgressDialog.RunTask(_primaryMainForm, () => LocalProjectCache.SaveAsync(Project), Strings.StoringProjectCache);
						}

						_primaryMainForm?.SaveSettings();

						// Project ini 
						if ( Project?.DesktopProjectConfiguration?.Permissions?.PermissionResolved == ProjectPermissionResolved.ReadAndWrite
							 || (Project?.ProjectType == ProjectType.ServerProject && Project?.DesktopProjectConfiguration?.Permissions?.PermissionResolved == ProjectPermissionResolved.ReadOnly))
						{
							await GenericProgressDialog.RunTask(_primaryMainForm, () => Project.ProjectUserSettings.SaveAsync());
						}
					}
				}
				catch (Exception ex)
				{
					// Failures while storing caches or settings are logged and swallowed, so they
					// never stop the window from closing.
					Telemetry.TrackException(ex, SeverityLevel.Warning, ExceptionFlow.Eat);
				}

				if (e.Cancel)
				{
					ClosingCancelled = true;
					return;
				}

				// A downloaded update forces the quit dialog, even when the backup conditions
				// below do not hold.
				var updateInstalled = Program.GarvetroUpdate.State == UpdateInfoState.Downloaded;
				if ((Program.AskForQuit && !FormBase.SystemShutdown && CreateBackup) || updateInstalled)
				{
					var dialogMode = 0;
					DialogResult dialogResult;

					// Holding Shift skips the quit dialog and falls through to the backup check.
					if (Control.ModifierKeys != Keys.Shift && updateInstalled)
					{
						using (var quitDialog = new QuitGarvetroDialog(sender as ProjectShellForm))
						{
							quitDialog.ShowDialog(sender as Form);
							((ProjectShellForm)sender).Refresh();
							dialogResult = quitDialog.DialogResult;
							dialogMode = quitDialog.Result;
						}

						if (dialogResult == DialogResult.OK)
						{
							// A dialog mode of 1 means the start form is shown after the last
							// project shell quits.
							Program.ShowStartFormAfterLastProjectShellQuit = dialogMode == 1;
						}
						else
						{
							e.Cancel = true;
							ClosingCancelled = true;
						}
					}
					else if (Program.Settings.Backup.CreateBackup && CreateBackup)
					{
						// Abort skips the backup but still closes. Cancel keeps the window open.
						// Any other result creates the backup.
						dialogResult = Program.ValidateBackupOptions(sender as ProjectShellForm);
						if (dialogResult == DialogResult.Abort)
							CreateBackup = false;
						else if (dialogResult == DialogResult.Cancel)
						{
							ClosingCancelled = true;
							e.Cancel = true;
						}
						else
							CreateBackup = true;
					}
				}

				if (!e.Cancel && CreateBackup && Program.Settings.Backup.CreateBackup)
				{
					var backup = new GarvetroBackup(Project);

					try
					{
						await GenericProgressDialog.RunFunc(sender as ProjectShellForm, backup.Create, Program.Settings.Backup.FolderPath, Program.Settings.Backup.NumberOfGenerations);
					}
					catch (Exception ex)
					{
						Telemetry.TrackException(ex, SeverityLevel.Error, ExceptionFlow.Eat);
						// An exception is mapped to Unknown so the user still sees a warning
						// below. Any result not listed in the switch shows no message.
						backup.Result = BackupWorkerErrorCodes.Unknown;
					}

					var form = sender as ProjectShellForm;

					switch (backup.Result)
					{
						case BackupWorkerErrorCodes.FolderNotExists:
							MessageBox.Show(form, Strings.BackupFolderPath_NoWritePermissionInSelectedFolder, form.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
							break;

						case BackupWorkerErrorCodes.InvalidPath:
							MessageBox.Show(form, Strings.BackupFolderPath_SelectedPathIsInvalid, form.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
							break;

						case BackupWorkerErrorCodes.NoWritePermission:
							MessageBox.Show(form, Strings.BackupFolderPath_NoWritePermissionInSelectedFolder, form.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
							break;

						case BackupWorkerErrorCodes.Unknown:
							MessageBox.Show(form, Strings.Backup_UnknownError, form.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
							break;
					}

					// CreateBackup is reset so a later close does not reuse this decision.
					CreateBackup = false;
				}
			}
			finally
			{
				// The timer restarts only if the close was cancelled. A project that is closing
				// keeps it stopped so no auto-save runs during teardown.
				if (e.Cancel)
				{
					_autoSaveTimer.Start();
				}
			}
		}
	}
}
