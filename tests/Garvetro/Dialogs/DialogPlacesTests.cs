using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Citations;
using ZenlaNia.Garvetro.Shell;
using ZenlaNia.Garvetro.Shell.StyleEditor;

namespace Garvetro.Tests.Dialogs
{
	/// <summary>The dialogs opened by their tools in the program's windows.</summary>
	[Collection("WinForms")]
	public class DialogPlacesTests
	{

		/// <summary>Clicks the item of the menu (a toolbar's drop-down) as a user would.</summary>
		static void ClickMenuItem(Control window, string menu, string item)
		{
			// Takes the first drop-down with this text from any tool strip in the window.
			var dropDown = Garvetro.Tests.Shell.ShellTest.AllControls(window).OfType<ToolStrip>().SelectMany(strip => strip.Items.OfType<ToolStripDropDownItem>()).First(candidate => candidate.Text == menu);
			// Opening the menu raises its opening events, as a user's click would, before its
			// items are searched.
			dropDown.ShowDropDown();
			var menuItem = dropDown.DropDownItems.Cast<ToolStripItem>().First(candidate => candidate.Text == item);
			dropDown.HideDropDown();
			menuItem.PerformClick();
		}

		/// <summary>Once the form that <paramref name="find"/> looks for is open, hands it to <paramref name="answer"/>.</summary>
		static System.Windows.Forms.Timer Answer(Func<Form> find, Action<Form> answer)
		{
			// Checks every 100 ms on the UI thread, so it can answer forms shown modally while the
			// test waits on them.
			var timer = new System.Windows.Forms.Timer { Interval = 100 };
			timer.Tick += (sender, e) =>
			{
				var form = find();
				// Nothing to answer yet; the timer keeps checking.
				if (form == null) return;
				// Stopped before answering, so the answer runs only once.
				timer.Stop();
				answer(form);
			};
			timer.Start();
			return timer;
		}

		[Fact]
		public void TheCitationMenuOpensTheProjectsStyleInTheStyleEditorWhoseChangedNotesAreSavedWhenTheProjectCloses()
		{
			// Disposed at the end of the test.
			using var temp = EngineProject.Start();
			Program.Settings = ShellSettings.Load(Path.Combine(temp.Root, "Shell.xml"));
			var file = temp.WriteFile("Thesis.ccs", "<CitationStyle Id=\"0f8fad5b-d9cb-469f-a165-70867728950e\" Name=\"Thesis\" Notes=\"For the thesis\"/>");
			temp.Project.ProjectUserSettings.ChangeCitationStyle(temp.Engine.CitationStyleManager.Add(file));
			var style = temp.Project.ProjectUserSettings.CitationStyle;
			var asked = 0;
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
					var notesEditor = (TextBoxBase)Garvetro.Tests.Shell.ShellTest.AllControls(editor).OfType<StylePropertyEditorControl>().Single().Controls.Find("notesEditor", true)[0];
					Assert.Equal("For the thesis", notesEditor.Text);
					// The user's notes (typed over the old ones) change the style: closing the project asks to save it (answered Yes below).
					notesEditor.Focus();
					notesEditor.SelectAll();
					notesEditor.SelectedText = "For the thesis\nwith page numbers";
				}
				finally
				{
					// CloseAnyway waits on the save question; the timer answers Yes and counts how
					// often it was asked.
					using (Answer(() => Application.OpenForms.Cast<Form>().FirstOrDefault(form => form.Visible && form.GetType().Name == "MessageBoxForm"), box =>
					{
						asked++;
						box.DialogResult = DialogResult.Yes;
					}))
						Garvetro.Tests.Shell.ShellClose.CloseAnyway(shell);
				}
				// Closing the project closes its style editor.
				Assert.Null(Program.CitationStyleEditor);
			});
			// Exactly one question: saving the changed style.
			Assert.Equal(1, asked);
			// Reading the file again shows the notes were written when the project closed.
			Assert.Equal("For the thesis\nwith page numbers", CitationStyle.Load(file).Notes);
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
						// OnLinkClicked is protected; calling it through reflection raises the
						// click without a mouse. The timer closes the info dialog once it opens.
						typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) });
					}
					Assert.Equal("Back", closeText);
				}
			});
		}
	}
}
