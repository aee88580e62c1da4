// Stand-in for Microsoft.Data.ConnectionUI (DataConnectionDialog, DataSource, DataProvider): a dialog that edits a
// SQL Server connection string (server, database, Windows or SQL Server authentication) with
// SqlConnectionStringBuilder. Only the SQL Server source and provider exist.
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Drawing;
using System.Windows.Forms;

namespace Microsoft.Data.ConnectionUI
{
	public class DataProvider
	{
		DataProvider(string name) { Name = name; }
		public string Name { get; }
		public static readonly DataProvider SqlDataProvider = new DataProvider("System.Data.SqlClient");
	}

	public class DataSource
	{
		DataSource(string name) { Name = name; }
		public string Name { get; }
		public static readonly DataSource SqlDataSource = new DataSource("MicrosoftSqlServer");

		/// <summary>
		/// Adds only the SQL Server source, unlike the library, which also adds its other standard
		/// sources such as Microsoft Access and ODBC.
		/// </summary>
		public static void AddStandardDataSources(DataConnectionDialog dialog)
		{
			if (!dialog.DataSources.Contains(SqlDataSource))
				dialog.DataSources.Add(SqlDataSource);
		}
	}

	public class DataConnectionDialog : Form
	{
		readonly TextBox _serverTextBox = new TextBox();
		readonly TextBox _databaseTextBox = new TextBox();
		readonly RadioButton _windowsRadioButton = new RadioButton { Text = "Use Windows Authentication", Checked = true, AutoSize = true };
		readonly RadioButton _sqlRadioButton = new RadioButton { Text = "Use SQL Server Authentication", AutoSize = true };
		readonly TextBox _userTextBox = new TextBox();
		readonly TextBox _passwordTextBox = new TextBox { UseSystemPasswordChar = true };
		SqlConnectionStringBuilder _builder = new SqlConnectionStringBuilder();

		public DataConnectionDialog()
		{
			Text = "Connection Properties";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = MaximizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(380, 250);

			var y = 12;
			void Row(string label, Control control)
			{
				Controls.Add(new Label { Text = label, Left = 12, Top = y + 3, AutoSize = true });
				control.SetBounds(140, y, 228, 20);
				Controls.Add(control);
				y += 28;
			}
			Row("Server name:", _serverTextBox);
			_windowsRadioButton.Location = new Point(12, y); Controls.Add(_windowsRadioButton); y += 24;
			_sqlRadioButton.Location = new Point(12, y); Controls.Add(_sqlRadioButton); y += 26;
			Row("User name:", _userTextBox);
			Row("Password:", _passwordTextBox);
			Row("Database name:", _databaseTextBox);
			_sqlRadioButton.CheckedChanged += (s, e) => _userTextBox.Enabled = _passwordTextBox.Enabled = _sqlRadioButton.Checked;
			_userTextBox.Enabled = _passwordTextBox.Enabled = false;

			var okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Left = 212, Top = 216, Width = 75 };
			var cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Left = 293, Top = 216, Width = 75 };
			okButton.Click += (s, e) => ApplyControls();
			Controls.Add(okButton);
			Controls.Add(cancelButton);
			AcceptButton = okButton;
			CancelButton = cancelButton;
		}

		public List<DataSource> DataSources { get; } = new List<DataSource>();
		public DataSource SelectedDataSource { get; set; }
		public DataProvider SelectedDataProvider { get; set; }

		/// <summary>The connection string; setting it fills the dialog's fields, OK writes them back.</summary>
		public string ConnectionString
		{
			get => _builder.ConnectionString;
			set
			{
				_builder = new SqlConnectionStringBuilder(value ?? string.Empty);
				_serverTextBox.Text = _builder.DataSource;
				_databaseTextBox.Text = _builder.InitialCatalog;
				_windowsRadioButton.Checked = _builder.IntegratedSecurity;
				_sqlRadioButton.Checked = !_builder.IntegratedSecurity;
				_userTextBox.Text = _builder.UserID;
				_passwordTextBox.Text = _builder.Password;
			}
		}

		void ApplyControls()
		{
			_builder.DataSource = _serverTextBox.Text.Trim();
			_builder.InitialCatalog = _databaseTextBox.Text.Trim();
			_builder.IntegratedSecurity = _windowsRadioButton.Checked;
			if (_windowsRadioButton.Checked)
			{
				_builder.Remove("User ID");
				_builder.Remove("Password");
			}
			else
			{
				_builder.UserID = _userTextBox.Text;
				_builder.Password = _passwordTextBox.Text;
			}
		}

		public static DialogResult Show(DataConnectionDialog dialog) => dialog.ShowDialog();
	}
}
