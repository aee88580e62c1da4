using System;
using System.Data.Common;
using System.Drawing;
using System.Windows.Forms;
using ZenlaNia.Controls;

namespace ZenlaNia.Garvetro.Shell
{
	/// <summary>Asks for the user name and password of a DB server login (SQL Server authentication).</summary>
	public class LoginDialog : FormBase
	{
		protected readonly TextBox UserNameTextBox;
		readonly TextBox _passwordTextBox;
		readonly ZenlaNia.Controls.Button _okButton;
		protected readonly TableLayoutPanel Fields;

		public LoginDialog(Form dialogOwner) : base(dialogOwner)
		{
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = MaximizeBox = false;
			Text = "Log in";
			AutoSize = true;
			AutoSizeMode = AutoSizeMode.GrowAndShrink;
			Padding = new Padding(12);

			Fields = new TableLayoutPanel { ColumnCount = 2, AutoSize = true, Dock = DockStyle.Top };
			Fields.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			Fields.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 240));
			UserNameTextBox = AddField("User name:", new TextBox());
			_passwordTextBox = AddField("Password:", new TextBox { UseSystemPasswordChar = true });

			var buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, AutoSize = true, Dock = DockStyle.Bottom, Padding = new Padding(0, 8, 0, 0) };
			var cancelButton = new ZenlaNia.Controls.Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Size = new Size(88, 26) };
			_okButton = new ZenlaNia.Controls.Button { Text = "OK", DialogResult = DialogResult.OK, Size = new Size(88, 26), Enabled = false };
			// RightToLeft flow puts the first added button at the far right, so Cancel ends up
			// right of OK.
			buttons.Controls.AddRange(new Control[] { cancelButton, _okButton });
			Controls.Add(Fields);
			Controls.Add(buttons);
			AcceptButton = _okButton;
			CancelButton = cancelButton;
			// OK stays disabled while the user name is empty or only whitespace, e.g. "  " keeps
			// it off. The password may be empty.
			UserNameTextBox.TextChanged += (sender, e) => _okButton.Enabled = UserNameTextBox.Text.Trim().Length > 0;
		}

		protected T AddField<T>(string label, T editor) where T : Control
		{
			editor.Dock = DockStyle.Fill;
			Fields.Controls.Add(new System.Windows.Forms.Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left });
			Fields.Controls.Add(editor);
			return editor;
		}

		public string UserName => UserNameTextBox.Text.Trim();

		/// <summary>
		/// Unlike UserName, the password is not trimmed, so leading and trailing spaces are kept.
		/// </summary>
		public string Password => _passwordTextBox.Text;
	}

	/// <summary>Asks for a Windows (domain) login to a DB server that is reached with integrated security; shows the server.</summary>
	public class LoginDialogWithImpersonation : LoginDialog
	{
		readonly TextBox _domainTextBox;

		public LoginDialogWithImpersonation(Form dialogOwner, string connectionString) : base(dialogOwner)
		{
			var server = GetServer(connectionString);
			// Prefilled with the domain of the user running the program.
			_domainTextBox = new TextBox { Text = System.Environment.UserDomainName };
			// AddField filled rows 0 and 1 (user name, password), so the domain goes explicitly
			// into row 2.
			Fields.Controls.Add(new System.Windows.Forms.Label { Text = "Domain:", AutoSize = true, Anchor = AnchorStyles.Left }, 0, 2);
			Fields.Controls.Add(_domainTextBox, 1, 2);
			_domainTextBox.Dock = DockStyle.Fill;
			if (!string.IsNullOrEmpty(server)) Text = "Log in to " + server;
		}

		public string Domain => _domainTextBox.Text.Trim();

		static string GetServer(string connectionString)
		{
			try
			{
				// A malformed string makes the builder throw ArgumentException. That is caught, so
				// the title then stays "Log in". A null string is parsed as empty.
				var builder = new DbConnectionStringBuilder { ConnectionString = connectionString ?? string.Empty };
				// The first key present wins, e.g. "Server=db1;Database=x" gives "db1".
				foreach (var key in new[] { "Data Source", "Server", "Address" })
					if (builder.TryGetValue(key, out var value)) return value?.ToString();
			}
			catch (ArgumentException)
			{
			}
			return null;
		}
	}
}
