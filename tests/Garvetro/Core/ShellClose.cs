using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ZenlaNia.Garvetro.Shell;

namespace Garvetro.Tests.Shell
{
	/// <summary>The user's side of closing a project window.</summary>
	static class ShellClose
	{
		/// <summary>
		/// Closes the project window and pumps this thread until its project is closed. A message box that the closing asks
		/// meanwhile (e.g. about changes that could not be saved, as a volatile project's) is answered with its last choice,
		/// "close anyway"; the result holds the choice each one had preselected.
		/// </summary>
		public static List<int> CloseAnyway(ProjectShell shell)
		{
			var asked = new List<int>();
			var project = shell.Project;
			using (var timer = new Timer { Interval = 50 })
			{
				timer.Tick += (sender, e) =>
				{
					foreach (var box in Application.OpenForms.OfType<GarvetroMessageBox>().Where(form => form.Visible && form.Modal).ToList())
					{
						asked.Add(box.Result);
						var choices = box.Controls.OfType<FlowLayoutPanel>().SelectMany(panel => panel.Controls.OfType<MessageBoxRadioButton>()).ToList();
						if (choices.Count != 0) choices.Last().Checked = true;
						box.DialogResult = DialogResult.OK;
					}
				};
				timer.Start();
				shell.Close();
				ShellTest.PumpUntil(() => project.IsDisposed);
			}
			return asked;
		}
	}
}
