using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Persistence;
using ZenlaNia.Garvetro.Shell;

namespace Garvetro.Tests.Shell
{
	[Collection("WinForms")]
	public class CreateProjectDialogTests
	{
		[Fact]
		public void SavingALocalProjectAsANewLocalProjectCreatesTheCopyAndOpensItInTheEngine()
		{
			// A new root for each run, so the engine's data and the copies do not meet another
			// run's.
			var root = Path.Combine(Path.GetTempPath(), "s001create-" + Guid.NewGuid().ToString("N"));
			ShellTest.OnUiThread(() =>
			{
				using (ShellTest.StartProgram(root))
				using (var answer = new System.Windows.Forms.Timer { Interval = 50 })
				{
					// The dialog's message boxes (copy done) are answered as they come up.
					var answered = string.Empty;
					// Runs on the UI thread every 50 ms while the dialog waits in its message
					// boxes. It closes them and records their texts for the failure message at the
					// copy check.
					answer.Tick += (sender, e) =>
					{
						// The boxes are listed first because closing a form changes
						// Application.OpenForms.
						foreach (var form in Application.OpenForms.Cast<Form>().Where(form => form.Modal && form.GetType().FullName.Contains("MessageBox")).ToArray())
						{
							answered += string.Join(" ", form.Controls.Cast<Control>().Select(control => control.Text)) + "|";
							form.Close();
						}
					};
					var engine = Program.Engine;
					var path = Path.Combine(root, "Thesis.ctv6");
					ShellTest.Pump(SQLiteProjectCreator.CreateAsync(new ProjectCreationOptions { ConnectionString = path, ProjectName = "Thesis" }, CancellationToken.None));
					// Shells that other tests left (never shown) are not this test's.
					var before = Program.ProjectShells.ToArray();
					Program.OpenProject(null, path);
					// Only a shell that was not there before counts as the opened project.
					ShellTest.PumpUntil(() => Program.ProjectShells.Except(before).Any());
					var originalShell = Assert.Single(Program.ProjectShells.Except(before));
					var original = originalShell.Project;
					original.References.Add(new Reference(original, ReferenceType.Book) { Title = "Apples and Pears" });
					// Saved, so the reference is in the project file the copy is made from.
					Assert.True(originalShell.Save(null, SaveType.User, true, false, false).Success);
					// An attachment in the project's folder, to check that the copy brings its
					// attachments along.
					File.WriteAllText(Path.Combine(Directory.CreateDirectory(original.Addresses.AttachmentsFolderPath).FullName, "paper.pdf"), "%PDF");

					// Boxes are answered only from here on, while the copy runs.
					answer.Start();
					var folder = Path.Combine(root, "Copies");
					Directory.CreateDirectory(folder);
					using (var dialog = new CreateProjectDialog { ProjectToCopy = original, FolderPath = folder })
					{
						dialog.Show();
						Application.DoEvents();
						var nameEditor = (TextBoxBase)dialog.Controls.Find("projectNameEditor", true)[0];
						Assert.StartsWith("Thesis", nameEditor.Text);
						nameEditor.Text = "Thesis copy";
						((CheckBox)dialog.Controls.Find("openAfterSavingCheckBox", true)[0]).Checked = true;
						((Button)dialog.Controls.Find("okButton", true)[0]).PerformClick();
						// Waits for the dialog's OK and for a shell other than the original one.
						ShellTest.PumpUntil(() => dialog.DialogResult == DialogResult.OK && Program.ProjectShells.Except(before).Any(shell => shell != originalShell));
					}

					// The original's window is closed; the copy, with new ids, is open in the engine with the original's references and attachments.
					var copyShell = Program.ProjectShells.Except(before).FirstOrDefault(shell => shell != originalShell);
					Assert.True(copyShell != null, answered);
					var copy = copyShell.Project;
					Assert.NotSame(original, copy);
					Assert.Contains(copy, engine.Projects);
					// The prefix is removed so the path can be compared with the folder.
					Assert.StartsWith(folder, copy.DesktopProjectConfiguration.ConnectionString.Replace("Data Source=", string.Empty));
					Assert.Equal("Apples and Pears", Assert.Single(copy.References).Title);
					Assert.NotEqual(original.References[0].Id, copy.References[0].Id);
					Assert.True(File.Exists(Path.Combine(folder, "Thesis copy", "Garvetro Attachments", "paper.pdf")));
				}
			});
		}
	}
}
