using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Persistence;
using ZenlaNia.Garvetro.Shell;

namespace Garvetro.Tests.Shell
{
	/// <summary>The start form and the dialogs it opens, as a user works them (S1, S2, S5).</summary>
	[Collection("WinForms")]
	public class StartFormTests
	{
		static T Find<T>(Control form, string name) where T : Control => (T)form.Controls.Find(name, true)[0];

		static IButtonControl StartFormButton(string text) => (IButtonControl)Program.StartForm.Controls.Cast<Control>().Single(control => control.Text == text);

		// The program started with its start form; each modal dialog that comes up is handed to answer (as the user), which closes it.
		static void WithStartForm(Action<string, Func<Form, bool>, Action<Func<Form, bool>>> test)
		{
			var root = Path.Combine(Path.GetTempPath(), "s001start-" + Guid.NewGuid().ToString("N"));
			ShellTest.OnUiThread(() =>
			{
				using (ShellTest.StartProgram(root))
				using (var timer = new System.Windows.Forms.Timer { Interval = 50 })
				{
					Func<Form, bool> answer = form => false;
					timer.Tick += (sender, e) =>
					{
						foreach (var form in Application.OpenForms.Cast<Form>().Where(form => form.Modal && form.Visible).ToArray())
							if (answer(form)) timer.Stop();
					};
					Program.ShowStartFormAfterLastProjectShellQuit = true;
					typeof(Program).GetMethod("ShowStartForm", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
					test(root, answer, handler => { answer = handler; timer.Start(); });
				}
			});
		}

		[Fact]
		public void NewProjectIsCreatedFromTheStartFormOnceItsNameIsTyped()
		{
			WithStartForm((root, _, answerWith) =>
			{
				bool? okBefore = null;
				answerWith(form =>
				{
					if (!(form is CreateProjectDialog dialog)) return false;
					var ok = Find<Button>(dialog, "okButton");
					okBefore ??= ok.Enabled;
					Find<Control>(dialog, "projectNameEditor").Text = "Thesis";
					if (!ok.Enabled) return false;
					ok.PerformClick();
					return true;
				});
				StartFormButton("&New project...").PerformClick();
				ShellTest.PumpUntil(() => Program.ProjectShells.Count == 1);
				Assert.False(okBefore);
				Assert.Equal("Thesis", Program.ProjectShells[0].Project.Name);
				Assert.True(File.Exists(Program.ProjectShells[0].Project.DesktopProjectConfiguration.ConnectionIdentifier));
			});
		}
	}
}
