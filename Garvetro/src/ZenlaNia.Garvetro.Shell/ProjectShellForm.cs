using System;
using System.Drawing;
using System.Windows.Forms;
using ZenlaNia.Controls;

namespace ZenlaNia.Garvetro.Shell
{
	/// <summary>
	/// The base of the forms that belong to an open project: the project window itself (<see cref="MainForm"/>) and the forms
	/// and dialogs opened from it. The form knows its <see cref="ProjectShell"/> (given, or taken from the form that opens it),
	/// and is closed with the shell's project window.
	/// </summary>
	public class ProjectShellForm : FormBase
	{
		ProjectShell _projectShell;

		public ProjectShellForm() : this((Form)null)
		{
		}

		/// <param name="dialogOwner">The form that opens this one; a form of a project gives its project shell.</param>
		public ProjectShellForm(Form dialogOwner) : base(dialogOwner)
		{
			_projectShell = (dialogOwner as ProjectShellForm)?.ProjectShell;
		}

		/// <param name="projectShell">The shell of the project that the form works on; its project window owns the form.</param>
		public ProjectShellForm(ProjectShell projectShell) : base(projectShell?.PrimaryMainForm)
		{
			_projectShell = projectShell;
		}

		/// <summary>The shell of the project that the form belongs to.</summary>
		public ProjectShell ProjectShell
		{
			get => _projectShell;
			internal set => _projectShell = value;
		}

		/// <summary>The project that the form works on.</summary>
		public Project Project => _projectShell?.Project;

		/// <summary>Which of the forms that add-ons can extend this form is (<see cref="AddOnHostingForm.None"/>: none).</summary>
		protected virtual AddOnHostingForm AddOnHostingForm => AddOnHostingForm.None;

		/// <summary>
		/// Shows a form owned by this one, at this form's place: centered over it, and kept within the screen that shows it.
		/// </summary>
		public void AddOwnedFormAndSetBounds(Form form)
		{
			if (form == null) return;
			AddOwnedForm(form);
			var area = Screen.FromControl(this).WorkingArea;
			var size = new Size(Math.Min(form.Width, area.Width), Math.Min(form.Height, area.Height));
			var location = new Point(Left + (Width - size.Width) / 2, Top + (Height - size.Height) / 2);
			location.X = Math.Max(area.Left, Math.Min(location.X, area.Right - size.Width));
			location.Y = Math.Max(area.Top, Math.Min(location.Y, area.Bottom - size.Height));
			form.StartPosition = FormStartPosition.Manual;
			form.Bounds = new Rectangle(location, size);
		}

		protected override void OnLoad(EventArgs e)
		{
			// Forms of a project are closed with it (closing its project window closes the forms the shell knows); registered once
			// localized, so that the Window lists show their titles.
			base.OnLoad(e);
			_projectShell?.RegisterForm(this);
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			_projectShell?.UnregisterForm(this);
			base.OnFormClosed(e);
		}
	}
}
