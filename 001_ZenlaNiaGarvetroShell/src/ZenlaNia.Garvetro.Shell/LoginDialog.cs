using System;
using System.Data.SqlClient;
using System.Drawing;
using System.Windows.Forms;
using ZenlaNia.Controls;

namespace ZenlaNia.Garvetro.Shell
{
	/// <summary>
	/// Asks for the SQL Server login (user name and password) when the stored connection string holds no usable
	/// password. OK is enabled once a user name is given.
	/// </summary>
	public class LoginDialog : FormBase
	{
		protected readonly System.Windows.Forms.TextBox userNameTextBox = new System.Windows.Forms.TextBox();
		protected readonly System.Windows.Forms.TextBox passwordTextBox = new System.Windows.Forms.TextBox { UseSystemPasswordChar = true };
		protected readonly System.Windows.Forms.Button okButton = new System.Windows.Forms.Button { Text = "OK", DialogResult = DialogResult.OK, Width = 85 };
		readonly System.Windows.Forms.Button cancelledButton = new System.Windows.Forms.Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Width = 85 };
		int _nextTop = 16;

		public LoginDialog(Form dialogOwner) : base(dialogOwner)
		{
			Text = "Log in to the DB server";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = false;
			MaximizeBox = false;
			ClientSize = new Size(340, 120);
			AddRow("User name:", userNameTextBox);
			AddRow("Password:", passwordTextBox);
			userNameTextBox.TextChanged += (sender, e) => UpdateGui();
			Controls.Add(okButton);
			Controls.Add(cancelledButton);
			AcceptButton = okButton;
			CancelButton = cancelledButton;
		}

		/// <summary>Adds a labelled field under the ones there are and moves the buttons below it.</summary>
		protected void AddRow(string label, Control field)
		{
			Controls.Add(new System.Windows.Forms.Label { Text = label, Left = 16, Top = _nextTop + 3, AutoSize = true });
			field.SetBounds(120, _nextTop, 204, 20);
			Controls.Add(field);
			_nextTop += 28;
			ClientSize = new Size(ClientSize.Width, _nextTop + 44);
			okButton.Location = new Point(ClientSize.Width - 16 - 2 * 85 - 6, _nextTop + 10);
			cancelledButton.Location = new Point(ClientSize.Width - 16 - 85, _nextTop + 10);
		}

		public string UserName => userNameTextBox.Text.Trim();

		public string Password => passwordTextBox.Text;

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			UpdateGui();
			(UserName.Length == 0 ? userNameTextBox : passwordTextBox).Focus();
		}

		protected override void UpdateGui()
		{
			okButton.Enabled = UserName.Length != 0;
			base.UpdateGui();
		}
	}

	/// <summary>
	/// Asks for a Windows login (domain, user name, password) for a connection string that logs in as a domain user
	/// (User ID "DOMAIN\user"); domain and user name are taken from the connection string.
	/// </summary>
	public class LoginDialogWithImpersonation : LoginDialog
	{
		readonly System.Windows.Forms.TextBox domainTextBox = new System.Windows.Forms.TextBox();

		public LoginDialogWithImpersonation(Form dialogOwner, string connectionString) : base(dialogOwner)
		{
			AddRow("Domain:", domainTextBox);
			var userId = new SqlConnectionStringBuilder(connectionString).UserID ?? string.Empty;
			var separator = userId.IndexOf('\\');
			domainTextBox.Text = separator > 0 ? userId.Substring(0, separator) : string.Empty;
			userNameTextBox.Text = separator > 0 ? userId.Substring(separator + 1) : userId;
			domainTextBox.TextChanged += (sender, e) => UpdateGui();
		}

		public string Domain => domainTextBox.Text.Trim();

		protected override void UpdateGui()
		{
			base.UpdateGui();
			okButton.Enabled &= Domain.Length != 0;
		}
	}
}
