using System.Threading.Tasks;
using System.Windows.Forms;

namespace ZenlaNia.Garvetro.Shell
{
	partial class ProjectShell
	{
		/// <summary>
		/// Saves the project as <see cref="SaveAsync"/> does and returns when the save has ended (the window's messages are
		/// handled meanwhile), for a caller that goes on from the saved project.
		/// </summary>
		/// <param name="saveProjectUserSettings">The project's user settings are saved with it.</param>
		public ProjectShellSaveResult Save(Form owner, SaveType saveType, bool showErrorMessages, bool allowUserInterface, bool saveProjectUserSettings)
		{
			var result = Wait(SaveAsync(owner, saveType, new ProjectShellSaveOptions { ShowErrorMessages = showErrorMessages, AllowUserInterface = allowUserInterface }));
			if (saveProjectUserSettings && result.Success) Wait(_project.ProjectUserSettings.SaveAsync());
			return result;
		}

		static T Wait<T>(Task<T> task)
		{
			Wait((Task)task);
			return task.GetAwaiter().GetResult();
		}

		static void Wait(Task task)
		{
			while (!task.IsCompleted)
			{
				Application.DoEvents();
				task.Wait(10);
			}
		}
	}
}
