using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Garvetro.Tests.DataExchange;
using PdfSharp.Pdf;
using Xunit;
using ZenlaNia.Controls.WordProcessor;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.DataExchange;
using ZenlaNia.Garvetro.Shell;

namespace Garvetro.Tests.Shell
{
	// The screens that the project window's menus open (those not tested through their menu in their own tests).
	[Collection("WinForms")]
	public class MainFormMenuTests
	{

		/// <summary>Clicks the item of a menu of the form's menu bar, as the user does (the menu is filled as it opens).</summary>
		internal static void ClickMenu(Form form, string menu, string item)
		{
			// Pending messages run first, so the menu bar's items and their availability are up to
			// date.
			Application.DoEvents();
			// Available skips hidden top menus.
			var top = ShellTest.AllControls(form).OfType<MenuStrip>().SelectMany(strip => strip.Items.OfType<ToolStripMenuItem>()).First(menuItem => menuItem.Available && menuItem.Text.Replace("&", "") == menu);
			// Opening the dropdown fills it, so its items are read only after it opens.
			top.ShowDropDown();
			var found = top.DropDownItems.OfType<ToolStripMenuItem>().First(menuItem => menuItem.Text.Replace("&", "") == item);
			top.HideDropDown();
			found.PerformClick();
		}

		/// <summary>Opens a publication form through the menu and cancels the file dialog that it opens once shown (the test adds its documents).</summary>
		internal static T OpenCancellingItsFileDialog<T>(Form form, string menu, string item) where T : Form
		{
			// The timer starts before the click because the file dialog opens modally once the
			// form shows.
			var cancelled = false;
			using (var timer = new Timer { Interval = 20 })
			{
				timer.Tick += (sender, e) =>
				{
					// Only visible modal forms from the Windows Forms assembly are cancelled.
					// ToList copies the list first, because closing a form changes OpenForms.
					foreach (var dialog in Application.OpenForms.Cast<Form>().Where(open => open.Visible && open.Modal && open.GetType().Assembly == typeof(Form).Assembly).ToList())
					{
						dialog.DialogResult = DialogResult.Cancel;
						cancelled = true;
					}
				};
				timer.Start();
				ClickMenu(form, menu, item);
				// Keeps messages flowing until a dialog has been cancelled.
				ShellTest.PumpUntil(() => cancelled);
			}
			// The form must be the only one of its type that the window owns.
			return form.OwnedForms.OfType<T>().Single();
		}

		static void ClickTool(Form form, string caption) => ShellTest.AllControls(form).OfType<ToolStrip>().SelectMany(strip => strip.Items.OfType<ToolStripButton>()).First(button => button.Text == caption).PerformClick();

		static void WithShell(Action<string, ProjectShell> test)
		{
			using (var temp = EngineProject.Start())
			using (ShellTest.UseEngine(temp.Engine))
			{
				Program.Settings = ShellSettings.Load(Path.Combine(temp.Root, "Shell.xml"));
				ShellTest.OnUiThread(() =>
				{
					var shell = Program.CreateShell(temp.Project);
					try { test(temp.Root, shell); }
					finally { ShellClose.CloseAnyway(shell); }
				});
			}
		}

		[Fact]
		public void TheMacroEditorRunsAMacroThatUsesLinq()
		{
			// Cleared first, so a value left from an earlier run cannot make the test pass.
			AppDomain.CurrentDomain.SetData("MainFormMenuTests.Macro", null);
			WithShell((folder, shell) =>
			{
				ClickMenu(shell.PrimaryMainForm, "References", "Macro editor");
				var form = shell.PrimaryMainForm.OwnedForms.OfType<MacroEditorForm>().Single();
				Application.DoEvents();
				// The macro cannot return a value, so it leaves its result in an AppDomain slot.
				// Sorting gives "Fontane,Mann".
				form.Controls.Find("macroEditor", true).Single().Text = "using System; using System.Linq; public static class Macro { public static void Main() { " +
					"AppDomain.CurrentDomain.SetData(\"MainFormMenuTests.Macro\", string.Join(\",\", new[] { \"Mann\", \"Fontane\" }.OrderBy(name => name))); } }";
				ClickTool(form, "Run");
				Assert.Equal("Fontane,Mann", AppDomain.CurrentDomain.GetData("MainFormMenuTests.Macro"));
				form.Close();
			});
		}

		[Fact]
		public void ANewTextKnowledgeItemIsAThoughtOfTheProjectWithTheTextTypedIntoItsForm()
		{
			WithShell((folder, shell) =>
			{
				shell.PrimaryMainForm.ActiveWorkspace = MainFormWorkspace.KnowledgeOrganizer;
				ClickMenu(shell.PrimaryMainForm, "Knowledge items", "New text knowledge item");
				var form = shell.PrimaryMainForm.OwnedForms.OfType<KnowledgeItemTextForm>().Single();
				Application.DoEvents();
				// The menu creates exactly one knowledge item, and it has no reference.
				var thought = Assert.Single(shell.Project.AllKnowledgeItems);
				Assert.Same(thought, form.KnowledgeItem);
				Assert.Null(thought.Reference);
				// Titled as the project's texts name it (not by the quotation type's member name "None").
				Assert.Equal("Knowledge item", form.Text);
				var wordProcessor = (WordProcessorControl)form.GetControl(KnowledgeItemTextFormControlId.TextEditor);
				wordProcessor.Editor.Focus();
				wordProcessor.Editor.Text = "Time is memory";
				form.Close();
				Application.DoEvents();
				Assert.Equal("Time is memory", thought.Text);
				// The knowledge organizer lists the new thought by its text.
				Assert.Equal("Time is memory", ((ListView)shell.PrimaryMainForm.Controls.Find("knowledgeOrganizerGrid", true)[0]).Items.Cast<ListViewItem>().Single().Text);
			});
		}

		[Fact]
		public void TheReferenceTablesLookupFindsTheFullTextAtTheOpenUrlResolverAndLinksItsPdf()
		{
			// A one-page PDF built in memory; the downloaded file must start with "%PDF".
			byte[] pdf;
			using (var document = new PdfDocument())
			using (var stream = new MemoryStream())
			{
				document.AddPage();
				document.Save(stream);
				pdf = stream.ToArray();
			}
			// The library's resolver answers the reference's OpenURL with the article's page, whose metadata names its PDF.
			string address = null;
			using var library = new LocalServer((System.Net.HttpListenerContext context) =>
			{
				var path = context.Request.Url.AbsolutePath;
				// Only the resolver path with this DOI's rft_id gets the article page; any other
				// path gets a 404.
				var body = path == "/resolve" && context.Request.QueryString["rft_id"] == "info:doi/10.1000/effi" ? System.Text.Encoding.UTF8.GetBytes("<html><head><meta name=\"citation_pdf_url\" content=\"" + address + "/effi.pdf\"></head></html>")
					: path == "/effi.pdf" ? pdf : null;
				context.Response.StatusCode = body == null ? 404 : 200;
				context.Response.ContentType = path == "/effi.pdf" ? "application/pdf" : "text/html";
				if (body != null) context.Response.OutputStream.Write(body, 0, body.Length);
			});
			address = library.Address;
			WithShell((folder, shell) =>
			{
				var reference = new Reference(shell.Project, ReferenceType.JournalArticle) { Title = "Effi Briest", Doi = "10.1000/effi", ShortTitle = "Fontane 1895" };
				shell.Project.References.Add(reference);
				// The engine's OpenURL resolver is pointed at the local server.
				Program.Engine.Settings.DataExchange.OpenUrl = new OpenUrl { Url = library.Address + "/resolve" };
				var form = ReferenceGridFormTests.OpenReferenceTable(shell, out var grid);
				grid.Rows[0].Selected = true;

				ClickMenu(form, "References", "Look up full text...");
				// The lookup runs in the background, so the thread pumps until the location is
				// added.
				ShellTest.PumpUntil(() => reference.Locations.Count == 1);
				var path = reference.Locations[0].Address.Resolve().LocalPath;
				// The linked PDF is named after the reference's short title.
				Assert.Equal("Fontane 1895.pdf", Path.GetFileName(path));
				Assert.StartsWith("%PDF", File.ReadAllText(path));
			});
		}
	}
}
