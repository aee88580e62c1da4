using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Shell;
using ZenlaNia.Garvetro.Shell.StyleEditor;

namespace Garvetro.Tests.Dialogs
{
	/// <summary>S13/S14: the dialogs opened by their tools in the program's windows.</summary>
	[Collection("WinForms")]
	public class DialogPlacesTests
	{
		static IEnumerable<Control> Controls(Control parent) => parent.Controls.Cast<Control>().SelectMany(child => new[] { child }.Concat(Controls(child)));

		/// <summary>Clicks the item of the menu (a toolbar's drop-down) as a user would.</summary>
		static void ClickMenuItem(Control window, string menu, string item)
		{
			var dropDown = Controls(window).OfType<ToolStrip>().SelectMany(strip => strip.Items.OfType<ToolStripDropDownItem>()).First(candidate => candidate.Text == menu);
			dropDown.ShowDropDown();
			var menuItem = dropDown.DropDownItems.Cast<ToolStripItem>().First(candidate => candidate.Text == item);
			dropDown.HideDropDown();
			menuItem.PerformClick();
		}

		/// <summary>Once the form that <paramref name="find"/> looks for is open, hands it to <paramref name="answer"/>.</summary>
		static System.Windows.Forms.Timer Answer(Func<Form> find, Action<Form> answer)
		{
			var timer = new System.Windows.Forms.Timer { Interval = 100 };
			timer.Tick += (sender, e) =>
			{
				var form = find();
				if (form == null) return;
				timer.Stop();
				answer(form);
			};
			timer.Start();
			return timer;
		}

		[Fact]
		public void TheCitationMenuOpensTheProjectsStyleInTheStyleEditor()
		{
			using var temp = EngineProject.Start();
			Program.Settings = ShellSettings.Load(Path.Combine(temp.Root, "Shell.xml"));
			var style = temp.Project.ProjectUserSettings.CitationStyle;
			style.Notes = "For the thesis";
			Garvetro.Tests.Shell.ShellTest.OnUiThread(() =>
			{
				var shell = Program.CreateShell(temp.Project);
				try
				{
					shell.PrimaryMainForm.Show();
					ClickMenuItem(shell.PrimaryMainForm, "Citation", "Edit the citation style...");
					Application.DoEvents();
					var editor = Program.CitationStyleEditor;
					Assert.Same(style, editor.CitationStyle);
					Assert.Equal("For the thesis", Controls(editor).OfType<StylePropertyEditorControl>().Single().Controls.Find("notesEditor", true)[0].Text);
					editor.Close();
					Assert.Null(Program.CitationStyleEditor);
				}
				finally
				{
					Garvetro.Tests.Shell.ShellClose.CloseAnyway(shell);
				}
			});
		}

		[Fact]
		public void TheStartFormsInfoLinkOpensTheInfoDialogWithABackButton()
		{
			Garvetro.Tests.Shell.ShellTest.OnUiThread(() =>
			{
				using (var startForm = new StartForm())
				{
					startForm.Show();
					string closeText = null;
					using (Answer(() => Application.OpenForms.OfType<StartFormInfoDialog>().FirstOrDefault(), dialog =>
					{
						closeText = dialog.Controls.Find("closeButton", true)[0].Text;
						dialog.Close();
					}))
					{
						var link = (LinkLabel)startForm.Controls.Find("infoLinkLabel", true)[0];
						typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) });
					}
					Assert.Equal("Back", closeText);
				}
			});
		}
	}
}
