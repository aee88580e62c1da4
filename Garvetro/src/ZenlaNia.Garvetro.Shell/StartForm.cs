using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ZenlaNia.Controls;

namespace ZenlaNia.Garvetro.Shell
{
	/// <summary>
	/// The window that shows while no project is open: the projects opened before (a click opens one), opening a project
	/// file, and quitting. It hides while a project window is open and comes back when the last one closes from its
	/// "Close project" command.
	/// </summary>
	public partial class StartForm : FormBase
	{
		readonly ListBox _projectsListBox;
		readonly ZenlaNia.Controls.Button _openButton;

		public StartForm()
		{
			Text = Application.ProductName;
			Icon = Properties.Resources.GarvetroProgramIcon;
			ClientSize = new Size(560, 380);
			StartPosition = FormStartPosition.CenterScreen;
			var heading = new ZenlaNia.Controls.Label { Text = "Recent projects", Location = new Point(12, 12), AutoSize = true };
			_projectsListBox = new ListBox { Location = new Point(12, 36), Size = new Size(400, 332), Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right, IntegralHeight = false };
			_projectsListBox.MouseClick += (sender, e) => { if (_projectsListBox.IndexFromPoint(e.Location) >= 0) OpenSelectedProject(); };
			_openButton = new ZenlaNia.Controls.Button { Text = "&Open project...", Location = new Point(424, 36), Size = new Size(124, 28), Anchor = AnchorStyles.Top | AnchorStyles.Right };
			_openButton.Click += (sender, e) => OpenProjectFile();
			var quitButton = new ZenlaNia.Controls.Button { Text = "&Quit", Location = new Point(424, 340), Size = new Size(124, 28), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
			quitButton.Click += (sender, e) => Close();
			Controls.AddRange(new Control[] { heading, _projectsListBox, _openButton, quitButton });
			// The DB server's connection and the conversion of projects of earlier versions.
			var dbServerButton = new ZenlaNia.Controls.Button { Text = "&DB server...", Location = new Point(424, 72), Size = new Size(124, 28), Anchor = AnchorStyles.Top | AnchorStyles.Right };
			dbServerButton.Click += (sender, e) => OpenDbServerProject();
			var convertButton = new ZenlaNia.Controls.Button { Text = "&Convert projects...", Location = new Point(424, 108), Size = new Size(124, 28), Anchor = AnchorStyles.Top | AnchorStyles.Right };
			convertButton.Click += (sender, e) => { using (var dialog = new ConvertProjectsDialog()) dialog.ShowDialog(this); };
			Controls.AddRange(new Control[] { dbServerButton, convertButton });
			var newButton = new ZenlaNia.Controls.Button { Text = "&New project...", Location = new Point(424, 144), Size = new Size(124, 28), Anchor = AnchorStyles.Top | AnchorStyles.Right };
			newButton.Click += (sender, e) => CreateProject();
			Controls.Add(newButton);
			// The info link: the introductions and support pages (StartFormInfoDialog); the tree has no sample project to open.
			var infoLinkLabel = new LinkLabel { Name = "infoLinkLabel", Text = ZenlaNia.Resources.FormTexts.StartFormInfoDialog, Location = new Point(424, 312), AutoSize = true, Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
			infoLinkLabel.LinkClicked += (sender, e) => { using (var dialog = new StartFormInfoDialog()) dialog.ShowDialog(this); };
			Controls.Add(infoLinkLabel);
		}

		/// <summary>The new-project dialog gives a folder and a name: a local project is created there and opened into its window.</summary>
		async void CreateProject()
		{
			string folderPath, projectName;
			using (var dialog = new CreateProjectDialog())
			{
				if (dialog.ShowDialog(this) != DialogResult.OK) return;
				folderPath = dialog.FolderPath;
				projectName = dialog.ProjectName;
			}
			try
			{
				var options = new ProjectCreationOptions { ProjectType = ProjectType.DesktopSQLite, ProjectName = projectName, ConnectionString = Program.Engine.Projects.CreateProjectFolders(new DirectoryInfo(folderPath), projectName) };
				await Program.Engine.Projects.AddAsync(options);
				OpenProject(options.ConnectionString);
			}
			catch (Exception exception) when (!(exception is OutOfMemoryException))
			{
				MessageBox.Show(this, exception.Message, ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// The DB server's connection dialog; once a server is set, its project list, from which a project opens into its
		/// window (<see cref="OpenDbServerProjectHelper"/>).
		/// </summary>
		async void OpenDbServerProject()
		{
			using (var dialog = new DbServerConnectionDialog(this))
			{
				if (dialog.ShowDialog(this) != DialogResult.OK || Program.Engine?.SqlServerInfo == null) return;
			}
			try
			{
				await new OpenDbServerProjectHelper(this).Open();
			}
			catch (Exception exception) when (!(exception is OutOfMemoryException))
			{
				MessageBox.Show(this, exception.Message, ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>Opens a project (file path or server connection identifier) into its window.</summary>
		public void OpenProject(string connectionString)
		{
			Program.OpenProject(this, connectionString);
		}

		/// <summary>Lists the projects opened before, newest first.</summary>
		public void RefreshProjects(System.Collections.Generic.IEnumerable<string> connectionStrings)
		{
			_projectsListBox.BeginUpdate();
			_projectsListBox.Items.Clear();
			_projectsListBox.Items.AddRange(connectionStrings.Cast<object>().ToArray());
			_projectsListBox.EndUpdate();
		}

		void OpenSelectedProject()
		{
			if (_projectsListBox.SelectedItem is string connectionString) OpenProject(connectionString);
		}

		void OpenProjectFile()
		{
			using (var dialog = new OpenFileDialog { Filter = "Garvetro projects (*.ctv6)|*.ctv6|All files (*.*)|*.*" })
			{
				if (dialog.ShowDialog(this) == DialogResult.OK) OpenProject(dialog.FileName);
			}
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			if (Visible) ShowingProjects();
		}

		/// <summary>The engine's known projects, the one opened last first.</summary>
		void ShowingProjects()
		{
			RefreshProjects(Program.Engine?.Settings.General.KnownProjects.Select(project => project.ConnectionIdentifier) ?? Enumerable.Empty<string>());
		}
	}
}
