/*
 * Builds one notification e-mail per account as a mailto URI and hands it to the shell, so the
 * user's mail client opens a draft for each account in the list. Drafts for new and changed
 * accounts carry the address, password, role, the user name from the general settings and the
 * project path. Drafts for removed accounts carry only the project name, user name and path. If
 * the mail client cannot be started, the error is logged, a warning is shown once over the owning
 * dialog, and the loop stops, so the remaining accounts get no draft.
 */
using System;
using System.IO;
using System.Windows.Forms;
using ZenlaNia.Resources;

namespace ZenlaNia.Garvetro.Shell
{
	internal static class AccountDisplayItemUtility
	{
		/// <summary>
		/// Opens one draft per item in list order; an empty list opens nothing.
		/// </summary>
		public static void MailToNewAccounts(this System.Collections.Generic.IList<AccountDisplayItem> collection, Form dialogOwner, ProjectInfo projectInfo)
		{
			// The project name is the file name without its folder or extension, e.g.
			// "C:\Work\Thesis.proj" gives "Thesis"; the full path is passed separately as the last
			// format argument.
			var local_projectFilePath = Path.GetFileNameWithoutExtension(projectInfo.FilePath);


			foreach (var item in collection)
			{
				var body = System.StringUtility.FormatString(Strings.AccountNotification_New_Body,
											  local_projectFilePath,
											  item.EMail,
											  item.GetPassword(),
											  item.Role,
											  Program.Engine.Settings.General.UserName,
											  projectInfo.FilePath);

				// Subject and body go through EscapeDataString, so characters such as &, ? and
				// line breaks cannot split the query; the address uses EscapeUriString, which
				// leaves characters such as @ as they are.
				var mailto = System.StringUtility.FormatString("mailto:{0}?subject={1}&body={2}",
													   Uri.EscapeUriString(item.EMail),
													   Uri.EscapeDataString(System.StringUtility.FormatString(Strings.AccountNotification_New_Subject, local_projectFilePath)),
													   Uri.EscapeDataString(body));

				try
				{
					// Starting a URI string goes through the shell, which opens whatever program
					// is registered for mailto.
					System.Diagnostics.Process.Start(mailto);
				}
				catch (Exception e)
				{
					Gibraltar.Agent.Log.Error(e, string.Empty, e.Message);

					var message = System.StringUtility.FormatString(Strings.EMailClientProcessStartFailed, e.Message);

					// The dialog is the owner of the message box, and its ProductName is the
					// caption.
					MessageBox.Show(dialogOwner, message, dialogOwner.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);

					// Stop other e-mails beeing send
					break;
				}
			}
		}
		
		public static void MailToChangedAccounts(this System.Collections.Generic.IList<AccountDisplayItem> collection, Form dialogOwner, ProjectInfo projectInfo)
		{
			var local_projectFilePath = Path.GetFileNameWithoutExtension(projectInfo.FilePath);

			foreach (var item in collection)
			{
				// An empty or null password from GetPassword means it was not changed, so the body
				// shows the PasswordUnchanged text instead of an empty slot.
				var body = System.StringUtility.FormatString(Strings.AccountNotification_Changed_Body,
											  local_projectFilePath,
											  item.EMail,
											  string.IsNullOrEmpty(item.GetPassword()) ? Strings.PasswordUnchanged : item.GetPassword(),
											  item.Role,
											  Program.Engine.Settings.General.UserName,
											  projectInfo.FilePath);

				var mailto = System.StringUtility.FormatString("mailto:{0}?subject={1}&body={2}",
													   Uri.EscapeUriString(item.EMail),
													   Uri.EscapeDataString(System.StringUtility.FormatString(Strings.AccountNotification_Changed_Subject, local_projectFilePath)),
													   Uri.EscapeDataString(body));

				try
				{
					System.Diagnostics.Process.Start(mailto);
				}
				catch (Exception e)
				{
					Gibraltar.Agent.Log.Error(e, string.Empty, e.Message);


					var message = System.StringUtility.FormatString(Strings.EMailClientProcessStartFailed, e.Message);

					MessageBox.Show(dialogOwner, message, dialogOwner.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);

					// Stop other e-mails beeing send
					break;
				}
			}
		}

		public static void MailToRemovedAccounts(this System.Collections.Generic.IList<Account> collection, Form dialogOwner, ProjectInfo projectInfo)
		{
			var local_projectFilePath = Path.GetFileNameWithoutExtension(projectInfo.FilePath);


			foreach (var item in collection)
			{
				// Removed accounts have no password or role in the body; only project name, user
				// name and path are formatted in.
				var body = System.StringUtility.FormatString(Strings.AccountNotification_Removed_Body,
											  local_projectFilePath,
											  Program.Engine.Settings.General.UserName,
											  projectInfo.FilePath);

				var mailto = System.StringUtility.FormatString("mailto:{0}?subject={1}&body={2}",
													   Uri.EscapeUriString(item.EMail),
													   Uri.EscapeDataString(System.StringUtility.FormatString(Strings.AccountNotification_Removed_Subject, local_projectFilePath)),
													   Uri.EscapeDataString(body));

				try
				{
					System.Diagnostics.Process.Start(mailto);
				}
				catch (Exception e)
				{					
                    Gibraltar.Agent.Log.Error(e, string.Empty, e.Message);

					var message = System.StringUtility.FormatString(Strings.EMailClientProcessStartFailed, e.Message);
					MessageBox.Show(dialogOwner, message, dialogOwner.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);

					// Stop other e-mails beeing send
					break;
				}
			}
		}
	}
}
