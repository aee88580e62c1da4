/*
 * Lets the user enter, test and save the connection string for the database server. OnLoad shows
 * the engine's stored string with its password masked and keeps the real password in
 * _lastPassword, which is put back in place of any masked password before a connection is made.
 * TestConnectionAsync checks the server version, counts projects and users and reads the license,
 * retrying once with an instance name appended when the data source has no backslash.
 * _testSucceeded is cleared by every edit and drives which controls UpdateGui enables. OK stores a
 * new SqlServerInfo on the engine, or clears it when the editor is empty.
 */
using ZenlaNia.Garvetro.Licensing;
using ZenlaNia.Garvetro.Settings;
using ZenlaNia.Drawing;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Telemetry = ZenlaNia.ApplicationInsights.Telemetry;

namespace ZenlaNia.Garvetro.Shell
{
	public class DbServerConnectionDialog : ZenlaNia.Controls.FormBase
	{
		/// <summary>
		/// Real password for an editor text that shows only a masked one; filled from the loaded
		/// configuration, a login dialog, the connection dialog or a plain password in the editor,
		/// and substituted whenever the builder reports a masked password.
		/// </summary>
		private string _lastPassword;
		/// <summary>
		/// Set only once the project list has been read; cleared by any text change and by every
		/// failed test, so OK stays disabled for non-empty text until that exact text has passed.
		/// </summary>
		private bool _testSucceeded;

		#region Controls

		private Panel contentPanel;
		private ZenlaNia.Controls.Label titleLabel;
		private ZenlaNia.Controls.Button okButton;
		private ZenlaNia.Controls.Button cancelledButton;
		private ZenlaNia.Controls.TextEditor connectionStringEditor;
		private ZenlaNia.Controls.Button testConnectionButton;
		private ProgressBar testProgressBar;
		private ZenlaNia.Controls.TextEditor connectionStringInfoEditor;
		private ZenlaNia.Controls.Label projectsLabel;
		private ZenlaNia.Controls.Label usersLabel;
		private Label testConnectionSucceededLabel;
		private ZenlaNia.Controls.Label licenseLabel;
		private ZenlaNia.Controls.TextEditor licenseEditor;
		private ZenlaNia.Controls.TextEditor usersEditor;
		private ZenlaNia.Controls.TextEditor projectsEditor;
		private ZenlaNia.Controls.Label showCurrentUsersLabel;

		#endregion Controls

		#region Methods

		/// <summary>
		/// If parsing the stored string throws, the raw string is shown and the exception goes to
		/// telemetry. A non-empty admin connection string makes the editor read-only and grey and
		/// disables the info editor.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			// Connection string.
			if (Program.Engine.HasDbServerConfiguration)
			{
				try
				{
					var builder = new SqlCSBuilder(Program.Engine.SqlServerInfo.ConnectionString);

					// A masked value is not the real password, so only an unmasked one is
					// remembered for later substitution.
					if (!builder.IsPasswordMasked)
						_lastPassword = builder.Password;

					connectionStringEditor.Text = builder.ToString(false, PasswordHandling.ShowMinimal);
				}
				catch (Exception ex)
				{
					Telemetry.TrackException(ex);
					connectionStringEditor.Text = Program.Engine.SqlServerInfo.ConnectionString;
				}
			}

			var adminDefined = !string.IsNullOrEmpty(AdminSettings.DbServerConnectionString);

			if (adminDefined)
			{
				connectionStringEditor.ReadOnly = true;
				connectionStringEditor.BackColor = KnownColors.LightGray;
			}

			connectionStringInfoEditor.Enabled = !adminDefined;

			base.OnLoad(e);
		}

		internal DbServerConnectionDialog(Form dialogOwner) : base(dialogOwner)
		{
			InitializeComponent();
		}

		public override void Localize()
		{
			ZenlaNia.Controls.LocalizationSupport.LocalizeControls(this, titleLabel, testConnectionButton, testConnectionSucceededLabel, licenseLabel, projectsLabel, usersLabel, showCurrentUsersLabel, okButton, cancelledButton);
			connectionStringInfoEditor.Text = Resources.ControlTexts.DbServerConnectionDialog_connectionStringInfoEditor;
			base.Localize();
		}

		/// <summary>
		/// Reduces the project-user rows to distinct (UserId, Concurrent) pairs and groups them by
		/// Concurrent, so a user counts once per group but can appear in both. Example: rows
		/// (A,false), (A,false), (B,true), (A,true) give per-seat 1 and concurrent 2. Errors are
		/// written into the users editor instead of propagating, so they never fail the test.
		/// </summary>
		private async Task RefreshUsersEditorAsync(SqlCSBuilder builder, CancellationToken cancellationToken)
		{
			//users
			try
			{
				//PerSeat
				var perSeatConcurrent = (await SqlServerInfo.GetProjectUsersAsync(builder.ToString(false, PasswordHandling.ShowAll), cancellationToken))
					.Select(item => new { item.UserId, item.Concurrent }).Distinct().GroupBy(item => item.Concurrent, item => item.UserId)
					.Select(g => g);
				// A group with no rows leaves its count at zero.
				var perSeatCount = 0;
				var concurrentCount = 0;
				foreach (var item in perSeatConcurrent)
				{
					if (item.Key)
						concurrentCount = item.Count();
					else
						perSeatCount = item.Count();
				}

				// Users
				usersEditor.InvokeSetText($"{StringUtility.FormatSmart(Resources.Strings.DbServerUsersPerSeat, perSeatCount)}\r\n{StringUtility.FormatSmart(Resources.Strings.DbServerUsersConcurrent, concurrentCount)}");
			}
			catch (Exception exception)
			{
				usersEditor.InvokeSetText(exception.Message);
			}
		}

		/// <summary>
		/// Controls are reached only through Invoke and the Invoke helpers. Any exception that
		/// escapes clears the three result editors, resets _testSucceeded and is rethrown for the
		/// caller to display.
		/// </summary>
		private async Task TestConnectionAsync(CancellationToken cancellationToken)
		{
			try
			{
				var hadInitialCatalog = true;
				var builder = new SqlCSBuilder(connectionStringEditor.InvokeGetText());
				if (string.IsNullOrEmpty(builder.InitialCatalog))
				{
					hadInitialCatalog = false;
					// With no catalog given, "GarvetroDB" is assumed; the failure message for a
					// named instance then mentions the missing initial catalog instead of
					// reporting the raw error.
					builder.InitialCatalog = "GarvetroDB";
				}

				// Ask for connection string.
				if (builder.IsPasswordMasked)
				{
					// The remembered password is reused first; a prompt appears only when none is
					// known. Cancelling the login only leaves the lambda, so the test still goes
					// on with the builder unchanged.
					if (!string.IsNullOrEmpty(_lastPassword))
					{
						builder.Password = _lastPassword;
					}
					else
					{
						Invoke(new MethodInvoker(() =>
						{
							using (var dialog = new LoginDialog(this))
							{
								// Show login dialog.
								if (dialog.ShowDialog(this) != DialogResult.OK)
									return;

								builder.UserID = dialog.UserName;
								builder.Password = dialog.Password;
								_lastPassword = dialog.Password;

								connectionStringEditor.Text = builder.ToString(false, PasswordHandling.ShowMinimal);
							}
						}));
					}
				}
				else if (builder.Impersonate)
				{
					// Show login dialog with impersonation domain.
					using (var loginDialog = new LoginDialogWithImpersonation(this, builder.ToString()))
					{
						// The user ID is built as domain, backslash, user name; for example domain
						// D and user U give D\U.
						Invoke(new MethodInvoker(() =>
						{
							if (loginDialog.ShowDialog(this) != DialogResult.OK)
								return;
							// Set username and password.
							builder.UserID = loginDialog.Domain + "\\" + loginDialog.UserName;
							builder.Password = loginDialog.Password;
							_lastPassword = loginDialog.Password;

							connectionStringEditor.Text = builder.ToString(false, PasswordHandling.ShowMinimal);
						}));
					}
				}
				else if (!string.IsNullOrEmpty(builder.Password))
				{
					// A plain password typed into the editor is remembered so that the masked text
					// shown later can be resolved back.
					_lastPassword = builder.Password;
				}
				var exceptionMessage = string.Empty;
				// ShowAll yields the unmasked string used to connect; ShowMinimal is used only for
				// what the editor displays.
				var connectionString = builder.ToString(false, PasswordHandling.ShowAll);

				// An out-of-date server major version throws before any data is read; the outer
				// catch then clears the results.
				if (!await SqlServerInfo.IsLatestGarvetroDBServerMajorVersionAsync(connectionString, cancellationToken))
				{
					throw new ApplicationException(Resources.Strings.GarvetroSqlServerOutOfDate);
				}

				try
				{
					//Projects
					var projects = await SqlServerInfo.GetProjectProxiesAsync(connectionString, cancellationToken);
					projectsEditor.InvokeSetText(projects.Count().ToString());
					// Success is set as soon as projects are read; the users and license steps
					// report their own errors in their editors and never undo it.
					_testSucceeded = true;

					//Users
					await RefreshUsersEditorAsync(builder, cancellationToken);

					//Licensing
					try
					{
						var license = await DbServerLicense.GetCompiledLicenseAsync(connectionString, cancellationToken);
						licenseEditor.InvokeSetText(license.ToString());
					}
					catch (Exception exception)
					{
						licenseEditor.InvokeSetText(exception.Message);
					}

					// Returning skips the instance-name fallback below, which runs only when this
					// first attempt throws.
					return;
				}
				catch (Exception exception)
				{
					exceptionMessage = exception.Message;
				}

				// The connection wasn't successful through the plain connection string.
				// Check if it is a named instance.
				if (builder.DataSource.Contains('\\'))
				{
					// A data source that already contains a backslash is treated as a named
					// instance and not retried; the missing-catalog wording is added only when the
					// catalog was defaulted above.
					var message = hadInitialCatalog ? exceptionMessage : StringUtility.FormatString(Resources.Strings.TestConnectionFailedInitialCatalogMissing, exceptionMessage);
					_testSucceeded = false;
					projectsEditor.InvokeClear();
					usersEditor.InvokeClear();
					licenseEditor.InvokeClear();
					throw new ApplicationException(message);
				}

				// Not a named instance.
				// Append instance name.
				builder.DataSource += @"\GarvetroServer";

				// Try connection again.
				try
				{
					// Second attempt against the appended instance, e.g. data source "srv" becomes
					// "srv\GarvetroServer". The editor is rewritten before _testSucceeded is set
					// because the TextChanged handler clears the flag.
					var dbServerProjectData = await SqlServerInfo.GetProjectProxiesAsync(builder.ToString(false, PasswordHandling.ShowAll), cancellationToken);
					connectionStringEditor.InvokeSetText(builder.ToString(false, PasswordHandling.ShowMinimal));
					projectsEditor.InvokeSetText(dbServerProjectData.Count.ToString());
					_testSucceeded = true;

					//users
					await RefreshUsersEditorAsync(builder, cancellationToken);

					//licensing
					try
					{
						var license = await DbServerLicense.GetCompiledLicenseAsync(builder.ToString(false, PasswordHandling.ShowAll), cancellationToken);
						licenseEditor.InvokeSetText(license.ToString());
					}
					catch (Exception exception)
					{
						licenseEditor.InvokeSetText(exception.Message);
					}
				}
				catch
				{
					_testSucceeded = false;
					projectsEditor.InvokeClear();
					usersEditor.InvokeClear();
					licenseEditor.InvokeClear();

					throw;
				}
			}
			catch
			{
				_testSucceeded = false;
				projectsEditor.InvokeClear();
				usersEditor.InvokeClear();
				licenseEditor.InvokeClear();
				throw;
			}
		}

		/// <summary>
		/// Testing needs non-empty text; OK is allowed for empty text, which removes the server
		/// configuration, or after a passing test.
		/// </summary>
		protected override void UpdateGui()
		{
			this.testConnectionButton.Enabled = this.connectionStringEditor.TextLength != 0;
			this.okButton.Enabled = this.connectionStringEditor.TextLength == 0 || _testSucceeded;
			this.testConnectionSucceededLabel.Visible = _testSucceeded;
			this.showCurrentUsersLabel.Enabled = _testSucceeded;
			base.UpdateGui();
		}

		/// <summary>
		/// The "OpenDataConnectionDialog" key opens the SQL connection dialog preloaded with the
		/// current string and its masked password replaced; a string that fails to parse is ignored
		/// and the dialog opens without it. Cancelling returns before base.PerformCommand runs.
		/// Other keys go to HandlePerformCommandException with a null exception, and any thrown
		/// exception goes there too.
		/// </summary>
		protected override void PerformCommand(string key, Infragistics.Win.UltraWinToolbars.ToolBase tool, Infragistics.Win.UltraWinToolbars.ListToolItem listToolItem, object tag)
		{
			try
			{
				switch (key)
				{
					case "OpenDataConnectionDialog":
						using (var dialog = new Microsoft.Data.ConnectionUI.DataConnectionDialog())
						{
							Microsoft.Data.ConnectionUI.DataSource.AddStandardDataSources(dialog);
							dialog.SelectedDataSource = Microsoft.Data.ConnectionUI.DataSource.SqlDataSource;
							dialog.SelectedDataProvider = Microsoft.Data.ConnectionUI.DataProvider.SqlDataProvider;

							if (connectionStringEditor.TextLength != 0)
							{
								try
								{
									var builder = new SqlCSBuilder(connectionStringEditor.Text);
									if (builder.IsPasswordMasked)
										builder.Password = _lastPassword;
									dialog.ConnectionString = builder.ToString(false, PasswordHandling.ShowAll);
								}
								catch (Exception)
								{
								}
							}

							// Show dialog. Exit if the user has canceled it.
							if (Microsoft.Data.ConnectionUI.DataConnectionDialog.Show(dialog) != DialogResult.OK)
								return;

							var chosenBuilder = new SqlCSBuilder(dialog.ConnectionString);
							// An empty password from the dialog leaves the remembered one in
							// place.
							if (!String.IsNullOrEmpty(chosenBuilder.Password))
								_lastPassword = chosenBuilder.Password;

							connectionStringEditor.Text = chosenBuilder.ToString(false, PasswordHandling.ShowMinimal);
						}
						break;

					default:
						HandlePerformCommandException(null, key, tool, listToolItem);
						break;
				}

				base.PerformCommand(key, tool, listToolItem, tag);
			}
			catch (Exception exception)
			{
				HandlePerformCommandException(exception, key, tool, listToolItem);
			}
		}

		#endregion Methods

		#region Event Handlers

		/// <summary>
		/// Every edit, including those made in code by OnLoad, the login dialogs or the instance
		/// retry, invalidates an earlier test.
		/// </summary>
		private void connectionStringEditor_TextChanged(object sender, EventArgs e)
		{
			_testSucceeded = false;
		}

		/// <summary>
		/// For non-empty text the masked password is replaced, with an empty string if none is
		/// remembered. A failure is logged and shown, yet the dialog still closes with OK and the
		/// engine keeps its previous server info.
		/// </summary>
		private void okButton_Click(object sender, EventArgs e)
		{
			// Disable Garvetro.DbServer
			if (this.connectionStringEditor.TextLength == 0)
			{
				// Remove server info.
				Program.Engine.SqlServerInfo = null;
			}
			else
			{
				// Configure Garvetro.DbServer
				try
				{
					// Update password.
					var builder = new SqlCSBuilder(this.connectionStringEditor.Text);
					if (builder.IsPasswordMasked)
						builder.Password = _lastPassword == null ? String.Empty : _lastPassword;

					// Create SQL server info.
					var sqlServerInfo = new SqlServerInfo(builder.ToString(false, PasswordHandling.ShowAll), true);

					// Assign server info.
					Program.Engine.SqlServerInfo = sqlServerInfo;
				}
				catch (Exception exception)
				{
					Telemetry.TrackException(exception);
					MessageBox.Show(this, exception.Message, ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}

			// Close dialog.
			this.DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// Builds the same unmasked string as OK; the link is enabled only after a successful test.
		/// </summary>
		private void showCurrentUsersLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			var builder = new SqlCSBuilder(this.connectionStringEditor.Text);
			if (builder.IsPasswordMasked)
				builder.Password = _lastPassword == null ? String.Empty : _lastPassword;

			var dbServerCurrentUsersDialog = new DbServerCurrentUsersDialog(this, builder.ToString(false, PasswordHandling.ShowAll));
			dbServerCurrentUsersDialog.ShowDialog(this);
		}

		#endregion Event Handlers

		#region Event Handlers

		/// <summary>
		/// Exceptions that reach this handler are shown in an error box; catching here matters
		/// because an exception leaving an async void method is not returned to any caller.
		/// </summary>
		private async void testConnectionButton_Click(object sender, EventArgs e)
		{
			try
			{
				// Test connection.
				await GenericProgressDialog.RunTask(this, TestConnectionAsync);
			}
			catch (Exception exception)
			{
				MessageBox.Show(this, exception.Message, ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		#endregion

		#region Designer

		#region Windows Form Designer generated code

		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Windows Form Designer generated code")]
		private void InitializeComponent()
		{
			this.contentPanel = new System.Windows.Forms.Panel();
			this.licenseEditor = new ZenlaNia.Controls.TextEditor();
			this.usersEditor = new ZenlaNia.Controls.TextEditor();
			this.projectsEditor = new ZenlaNia.Controls.TextEditor();
			this.testProgressBar = new System.Windows.Forms.ProgressBar();
			this.usersLabel = new ZenlaNia.Controls.Label();
			this.projectsLabel = new ZenlaNia.Controls.Label();
			this.showCurrentUsersLabel = new ZenlaNia.Controls.Label();
			this.licenseLabel = new ZenlaNia.Controls.Label();
			this.connectionStringInfoEditor = new ZenlaNia.Controls.TextEditor();
			this.connectionStringEditor = new ZenlaNia.Controls.TextEditor();
			this.testConnectionButton = new ZenlaNia.Controls.Button();
			this.okButton = new ZenlaNia.Controls.Button();
			this.cancelledButton = new ZenlaNia.Controls.Button();
			this.titleLabel = new ZenlaNia.Controls.Label();
			this.testConnectionSucceededLabel = new System.Windows.Forms.Label();
			this.contentPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// contentPanel
			// 
			this.contentPanel.Controls.Add(this.licenseEditor);
			this.contentPanel.Controls.Add(this.usersEditor);
			this.contentPanel.Controls.Add(this.projectsEditor);
			this.contentPanel.Controls.Add(this.testProgressBar);
			this.contentPanel.Controls.Add(this.usersLabel);
			this.contentPanel.Controls.Add(this.projectsLabel);
			this.contentPanel.Controls.Add(this.showCurrentUsersLabel);
			this.contentPanel.Controls.Add(this.licenseLabel);
			this.contentPanel.Controls.Add(this.connectionStringInfoEditor);
			this.contentPanel.Controls.Add(this.connectionStringEditor);
			this.contentPanel.Controls.Add(this.testConnectionButton);
			this.contentPanel.Controls.Add(this.okButton);
			this.contentPanel.Controls.Add(this.cancelledButton);
			this.contentPanel.Controls.Add(this.titleLabel);
			this.contentPanel.Controls.Add(this.testConnectionSucceededLabel);
			this.contentPanel.Cursor = System.Windows.Forms.Cursors.Default;
			this.contentPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.contentPanel.Location = new System.Drawing.Point(20, 20);
			this.contentPanel.Name = "contentPanel";
			this.contentPanel.Size = new System.Drawing.Size(533, 468);
			this.contentPanel.TabIndex = 0;
			// 
			// licenseEditor
			// 
			this.licenseEditor.AllowCut = false;
			this.licenseEditor.AllowPaste = false;
			this.licenseEditor.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.licenseEditor.Location = new System.Drawing.Point(155, 353);
			this.licenseEditor.Multiline = true;
			this.licenseEditor.Name = "licenseEditor";
			this.licenseEditor.ReadOnly = true;
			this.licenseEditor.Size = new System.Drawing.Size(378, 67);
			this.licenseEditor.TabIndex = 11;
			// 
			// usersEditor
			// 
			this.usersEditor.AllowCut = false;
			this.usersEditor.AllowPaste = false;
			this.usersEditor.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.usersEditor.Location = new System.Drawing.Point(155, 278);
			this.usersEditor.Multiline = true;
			this.usersEditor.Name = "usersEditor";
			this.usersEditor.ReadOnly = true;
			this.usersEditor.Size = new System.Drawing.Size(378, 36);
			this.usersEditor.TabIndex = 8;
			// 
			// projectsEditor
			// 
			this.projectsEditor.AllowCut = false;
			this.projectsEditor.AllowPaste = false;
			this.projectsEditor.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.projectsEditor.Location = new System.Drawing.Point(155, 248);
			this.projectsEditor.Name = "projectsEditor";
			this.projectsEditor.ReadOnly = true;
			this.projectsEditor.Size = new System.Drawing.Size(378, 21);
			this.projectsEditor.TabIndex = 6;
			// 
			// testProgressBar
			// 
			this.testProgressBar.Location = new System.Drawing.Point(155, 178);
			this.testProgressBar.Margin = new System.Windows.Forms.Padding(10, 3, 3, 3);
			this.testProgressBar.Name = "testProgressBar";
			this.testProgressBar.Size = new System.Drawing.Size(81, 15);
			this.testProgressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
			this.testProgressBar.TabIndex = 3;
			this.testProgressBar.Visible = false;
			// 
			// usersLabel
			// 
			this.usersLabel.Location = new System.Drawing.Point(1, 280);
			this.usersLabel.Margin = new System.Windows.Forms.Padding(0, 0, 0, 20);
			this.usersLabel.Name = "usersLabel";
			this.usersLabel.Size = new System.Drawing.Size(56, 15);
			this.usersLabel.TabIndex = 7;
			this.usersLabel.Text = "Benutzer:";
			// 
			// projectsLabel
			// 
			this.projectsLabel.Location = new System.Drawing.Point(0, 250);
			this.projectsLabel.Margin = new System.Windows.Forms.Padding(0, 0, 0, 20);
			this.projectsLabel.Name = "projectsLabel";
			this.projectsLabel.Size = new System.Drawing.Size(53, 15);
			this.projectsLabel.TabIndex = 5;
			this.projectsLabel.Text = "Projekte:";
			// 
			// showCurrentUsersLabel
			// 
			this.showCurrentUsersLabel.Location = new System.Drawing.Point(155, 319);
			this.showCurrentUsersLabel.Margin = new System.Windows.Forms.Padding(0, 0, 0, 20);
			this.showCurrentUsersLabel.Name = "showCurrentUsersLabel";
			this.showCurrentUsersLabel.Size = new System.Drawing.Size(127, 15);
			this.showCurrentUsersLabel.Style = ZenlaNia.Controls.LabelStyle.Link;
			this.showCurrentUsersLabel.TabIndex = 9;
			this.showCurrentUsersLabel.TabStop = true;
			this.showCurrentUsersLabel.Text = "Projektnutzer anzeigen";
			this.showCurrentUsersLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.showCurrentUsersLabel_LinkClicked);
			// 
			// licenseLabel
			// 
			this.licenseLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.licenseLabel.Location = new System.Drawing.Point(1, 355);
			this.licenseLabel.Margin = new System.Windows.Forms.Padding(0, 0, 0, 20);
			this.licenseLabel.Name = "licenseLabel";
			this.licenseLabel.Size = new System.Drawing.Size(42, 15);
			this.licenseLabel.TabIndex = 10;
			this.licenseLabel.Text = "Lizenz:";
			// 
			// connectionStringInfoEditor
			// 
			this.connectionStringInfoEditor.AllowCut = false;
			this.connectionStringInfoEditor.AllowPaste = false;
			this.connectionStringInfoEditor.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.connectionStringInfoEditor.BorderStyle = ZenlaNia.Controls.BorderStyle.Flat;
			this.connectionStringInfoEditor.Cursor = System.Windows.Forms.Cursors.Arrow;
			this.connectionStringInfoEditor.DetectHiddenLinks = true;
			this.connectionStringInfoEditor.Location = new System.Drawing.Point(0, 41);
			this.connectionStringInfoEditor.Margin = new System.Windows.Forms.Padding(0, 0, 0, 10);
			this.connectionStringInfoEditor.Multiline = true;
			this.connectionStringInfoEditor.Name = "connectionStringInfoEditor";
			this.connectionStringInfoEditor.ReadOnly = true;
			this.connectionStringInfoEditor.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.Vertical;
			this.connectionStringInfoEditor.SelectionMode = ZenlaNia.Controls.SelectionMode.Text;
			this.connectionStringInfoEditor.Size = new System.Drawing.Size(533, 36);
			this.connectionStringInfoEditor.TabIndex = 12;
			this.connectionStringInfoEditor.TabStop = false;
			this.connectionStringInfoEditor.Text = "Geben Sie die Verbindungsinformation ein, die Sie von Ihrem Server-Administrator e" +
    "rhalten haben oder rufen Sie den <a fref=\"OpenDataConnectionDialog\">Verbindungsdi" +
    "alog</a> auf.";
			// 
			// connectionStringEditor
			// 
			this.connectionStringEditor.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.connectionStringEditor.Location = new System.Drawing.Point(0, 87);
			this.connectionStringEditor.Margin = new System.Windows.Forms.Padding(0, 0, 0, 10);
			this.connectionStringEditor.Multiline = true;
			this.connectionStringEditor.Name = "connectionStringEditor";
			this.connectionStringEditor.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.Vertical;
			this.connectionStringEditor.Size = new System.Drawing.Size(533, 77);
			this.connectionStringEditor.TabIndex = 0;
			this.connectionStringEditor.TextChanged += new System.EventHandler(this.connectionStringEditor_TextChanged);
			// 
			// testConnectionButton
			// 
			this.testConnectionButton.Location = new System.Drawing.Point(0, 174);
			this.testConnectionButton.Name = "testConnectionButton";
			this.testConnectionButton.Size = new System.Drawing.Size(145, 23);
			this.testConnectionButton.TabIndex = 1;
			this.testConnectionButton.Text = "Verbindung testen";
			this.testConnectionButton.Click += new System.EventHandler(this.testConnectionButton_Click);
			// 
			// okButton
			// 
			this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.okButton.Location = new System.Drawing.Point(358, 445);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(85, 23);
			this.okButton.TabIndex = 12;
			this.okButton.Text = "OK";
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// cancelledButton
			// 
			this.cancelledButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cancelledButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelledButton.Location = new System.Drawing.Point(448, 445);
			this.cancelledButton.Name = "cancelledButton";
			this.cancelledButton.Size = new System.Drawing.Size(85, 23);
			this.cancelledButton.TabIndex = 13;
			this.cancelledButton.Text = "Abbrechen";
			// 
			// titleLabel
			// 
			this.titleLabel.Location = new System.Drawing.Point(0, 0);
			this.titleLabel.Margin = new System.Windows.Forms.Padding(0, 0, 0, 20);
			this.titleLabel.Name = "titleLabel";
			this.titleLabel.Size = new System.Drawing.Size(256, 21);
			this.titleLabel.Style = ZenlaNia.Controls.LabelStyle.Caption;
			this.titleLabel.TabIndex = 14;
			this.titleLabel.Text = "Verbindung zum Datenbank-Server";
			// 
			// testConnectionSucceededLabel
			// 
			this.testConnectionSucceededLabel.AutoSize = true;
			this.testConnectionSucceededLabel.ForeColor = System.Drawing.Color.Green;
			this.testConnectionSucceededLabel.Location = new System.Drawing.Point(155, 178);
			this.testConnectionSucceededLabel.Name = "testConnectionSucceededLabel";
			this.testConnectionSucceededLabel.Size = new System.Drawing.Size(196, 15);
			this.testConnectionSucceededLabel.TabIndex = 4;
			this.testConnectionSucceededLabel.Text = "Der Verbindungstest war erfolgreich";
			this.testConnectionSucceededLabel.Visible = false;
			// 
			// DbServerConnectionDialog
			// 
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelledButton;
			this.ClientSize = new System.Drawing.Size(573, 498);
			this.Controls.Add(this.contentPanel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DbServerConnectionDialog";
			this.Padding = new System.Windows.Forms.Padding(20, 20, 20, 10);
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Verbindung zum Datenbank-Server";
			this.contentPanel.ResumeLayout(false);
			this.contentPanel.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion Windows Form Designer generated code

		#endregion Designer
	}
}
