using System;
using System.ComponentModel;
using System.Windows.Forms;
using ZenlaNia.Controls;
using ZenlaNia.Drawing;

namespace ZenlaNia.Garvetro.Shell.Controls
{
	/// <summary>
	/// The base of the Shell's own controls (preview pane, address editor, project tiles): the control works on the project
	/// of the form it sits on (or, while it sits on none, the active project), takes that form's colour scheme, and hears
	/// when its project is being disposed (<see cref="OnProjectDisposing"/>).
	/// </summary>
	public class GarvetroUserControl : UserControl
	{
		Project _observedProject;

		/// <summary>The shell of the project the control works on.</summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ProjectShell ProjectShell => (FindForm() as ProjectShellForm)?.ProjectShell ?? Program.ActiveProjectShell;

		/// <summary>The project the control works on.</summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Project Project => ProjectShell?.Project;

		/// <summary>The colour scheme of the form the control sits on.</summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ColorScheme ColorScheme => (FindForm() as FormBase)?.ColorScheme ?? ColorSchemes.GetColorScheme(ColorSchemeIdentifier.Blue);

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			Observe(Project);
		}

		protected override void OnParentChanged(EventArgs e)
		{
			base.OnParentChanged(e);
			if (IsHandleCreated) Observe(Project);
		}

		/// <summary>Called when the project is disposed, while its data can still be read; derived controls let go of it.</summary>
		protected virtual void OnProjectDisposing(EventArgs e)
		{
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing) Observe(null);
			base.Dispose(disposing);
		}

		void Observe(Project project)
		{
			if (project == _observedProject) return;
			if (_observedProject != null) _observedProject.Disposed -= Project_Disposed;
			_observedProject = project;
			if (_observedProject != null) _observedProject.Disposed += Project_Disposed;
		}

		void Project_Disposed(object sender, EventArgs e)
		{
			OnProjectDisposing(e);
			Observe(null);
		}
	}
}
