using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Gibraltar.Agent;
using ZenlaNia.Resources;
using ZenlaNia.Garvetro.Citations;
using ZenlaNia.Garvetro.DataExchange;

namespace ZenlaNia.Garvetro.Shell
{
	/// <summary>How <see cref="ProjectShell.SaveAsync"/> may deal with the user.</summary>
	public sealed class ProjectShellSaveOptions
	{
		/// <summary>A failed save is shown to the user (it is always shown for a save the user asked for).</summary>
		public bool ShowErrorMessages { get; set; }

		/// <summary>A form whose entries don't validate is brought to the front.</summary>
		public bool AllowUserInterface { get; set; }
	}

	/// <summary>The outcome of <see cref="ProjectShell.SaveAsync"/>.</summary>
	public enum ProjectSaveFeedback
	{
		Saved,
		NothingToSave,
		FormValidationFailed,
		Faulted
	}

	public sealed class ProjectShellSaveResult
	{
		internal ProjectShellSaveResult(ProjectSaveFeedback feedback, SaveProjectBackgroundTask task = null)
		{
			Feedback = feedback;
			Task = task;
		}

		public ProjectSaveFeedback Feedback { get; }

		/// <summary>The project is saved: its changes were written, or there were none.</summary>
		public bool Success => Feedback == ProjectSaveFeedback.Saved || Feedback == ProjectSaveFeedback.NothingToSave;

		/// <summary>The save task that ran, if one did.</summary>
		public SaveProjectBackgroundTask Task { get; }
	}

	partial class ProjectShell
	{
		/// <summary>
		/// Saves the project: first the project's windows take their pending entries (a window whose entries don't validate
		/// stops the save), then the changes are written by a save task. Nothing is written when nothing changed. Once saved,
		/// the project's automatic exports (a TeX publication's .bib file) are written again as the TeX publication form writes them;
		/// one that fails is logged and reported, and the save stands.
		/// </summary>
		public async Task<ProjectShellSaveResult> SaveAsync(Form owner, SaveType saveType, ProjectShellSaveOptions options = null)
		{
			options = options ?? new ProjectShellSaveOptions();
			foreach (var form in _openForms.Concat(_mainForms).Where(form => !form.IsDisposed).ToArray())
			{
				if (form.ValidateChildren()) continue;
				if (options.AllowUserInterface) Program.ActivateForm(form);
				return new ProjectShellSaveResult(ProjectSaveFeedback.FormValidationFailed);
			}

			if (!_project.IsDirty) return new ProjectShellSaveResult(ProjectSaveFeedback.NothingToSave);

			var task = new SaveProjectBackgroundTask(_project);
			task.Start();
			try
			{
				await task.AwaitBackgroundTask();
			}
			catch (Exception) when (task.IsFaulted)
			{
				if (options.ShowErrorMessages || saveType == SaveType.User) Program.ShowBackgroundTaskErrorDialog(task);
				return new ProjectShellSaveResult(ProjectSaveFeedback.Faulted, task);
			}
			foreach (var export in _project.Engine.DataExchangeProperties.OfType<FileExportDataExchangeProperty>().Where(export => export.AutoExport && export.ProjectName == _project.Name))
			{
				try
				{
					if (BibTeXDocument.Create(new LaTeXDocument(_project.Engine, export.TeXSourceFileName) { BibliographyFileName = export.FileName }, export.Transformer, _project.References)) continue;
				}
				catch (Exception exception)
				{
					Log.Warning(exception, string.Empty, exception.Message, null);
				}
				MessageBox.Show(owner, string.Format(Strings.BibTeXAutoExportNotSuccess, export.FileName), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			return new ProjectShellSaveResult(ProjectSaveFeedback.Saved, task);
		}
	}
}
