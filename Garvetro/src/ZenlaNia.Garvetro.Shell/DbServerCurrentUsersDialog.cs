using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ZenlaNia.Controls;

namespace ZenlaNia.Garvetro.Shell
{
	/// <summary>
	/// Lists the users working on the DB server's projects now (an access within the last two minutes): user,
	/// project and whether the user holds a concurrent licence. A failed connection is shown in the list's place.
	/// </summary>
	public class DbServerCurrentUsersDialog : FormBase
	{
		readonly string _connectionString;
		readonly ListView _usersListView = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };
		readonly System.Windows.Forms.Label _errorLabel = new System.Windows.Forms.Label { Dock = DockStyle.Fill, Visible = false };

		public DbServerCurrentUsersDialog(Form dialogOwner, string connectionString) : base(dialogOwner)
		{
			_connectionString = connectionString;
			Text = "Current users";
			ClientSize = new Size(460, 300);
			MinimizeBox = false;
			_usersListView.Columns.Add("User", 180);
			_usersListView.Columns.Add("Project", 180);
			_usersListView.Columns.Add("Concurrent", 80);
			var closeButton = new System.Windows.Forms.Button { Text = "Close", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
			Controls.Add(_usersListView);
			Controls.Add(_errorLabel);
			Controls.Add(closeButton);
			CancelButton = closeButton;
		}

		protected override void OnLoad(EventArgs e)
		{
			try
			{
				foreach (var user in SqlServerInfo.GetProjectUsers(_connectionString).OrderBy(user => user.UserId, StringComparer.OrdinalIgnoreCase))
					_usersListView.Items.Add(new ListViewItem(new[] { user.UserId, user.ProjectName, user.Concurrent ? "yes" : "no" }));
			}
			catch (Exception exception)
			{
				_usersListView.Visible = false;
				_errorLabel.Text = exception.Message;
				_errorLabel.Visible = true;
			}
			base.OnLoad(e);
		}
	}
}
