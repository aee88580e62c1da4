using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using ZenlaNia.Controls.WordProcessor;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Shell;

namespace Garvetro.Tests.Shell
{
	[Collection("WinForms")]
	public class KnowledgeItemTextFormTests
	{
		// A project of the engine with the book "Apples and Pears", given its knowledge items, in its window; the test runs on the window's thread.
		internal static void InProjectWindow(System.Action<Reference> arrange, System.Action<ProjectShell, Reference> test)
		{
			using (var temp = EngineProject.Start())
			using (ShellTest.UseEngine(temp.Engine))
			{
				Program.Settings = ShellSettings.Load(Path.Combine(temp.Root, "Shell.xml"));
				var reference = new Reference(temp.Project, ReferenceType.Book) { Title = "Apples and Pears" };
				temp.Project.References.Add(reference);
				// The arrangement runs before the shell is created, so the window shows the
				// knowledge items from the start.
				arrange(reference);
				ShellTest.OnUiThread(() =>
				{
					var shell = Program.CreateShell(temp.Project);
					try
					{
						test(shell, reference);
					}
					finally
					{
						// The window is closed even if the test fails, so it is not left open for
						// the next test in the collection.
						ShellClose.CloseAnyway(shell);
					}
				});
			}
		}

		[Fact]
		public void TextTypedIntoTheWordProcessorLandsInTheKnowledgeItemWhenTheFormCloses()
		{
			KnowledgeItem idea = null;
			InProjectWindow(reference =>
			{
				// Only RTF is given; both the editor and Text read its plain text "Old text".
				idea = new KnowledgeItem(reference, QuotationType.Idea) { CoreStatement = "Pears", TextRtf = @"{\rtf1\ansi\deff0{\fonttbl{\f0 Arial;}}\pard\f0 Old text\par}" };
				reference.Quotations.Add(idea);
			}, (shell, reference) =>
			{
				// The knowledge organizer's Edit opens the selected knowledge item's form.
				shell.PrimaryMainForm.ActiveWorkspace = MainFormWorkspace.KnowledgeOrganizer;
				((ListView)shell.PrimaryMainForm.Controls.Find("knowledgeOrganizerGrid", true)[0]).Items[0].Selected = true;
				MainFormMenuTests.ClickMenu(shell.PrimaryMainForm, "Knowledge items", "Edit...");
				// The form just opened is the last form the window owns.
				var form = (KnowledgeItemTextForm)shell.PrimaryMainForm.OwnedForms[shell.PrimaryMainForm.OwnedForms.Length - 1];
				Application.DoEvents();
				var wordProcessor = (WordProcessorControl)form.GetControl(KnowledgeItemTextFormControlId.TextEditor);
				// The editor's text ends with the paragraph's end, which TrimEnd removes.
				Assert.Equal("Old text", wordProcessor.Editor.Text.TrimEnd());
				Assert.False(wordProcessor.Editor.ReadOnly);

				wordProcessor.Editor.Focus();
				wordProcessor.Editor.Text = "Pears grow on trees";
				// Nothing reaches the knowledge item before the form takes its entries.
				Assert.Equal("Old text", idea.Text);
				form.Close();
				Application.DoEvents();

				Assert.Equal("Pears grow on trees", idea.Text);
				Assert.Contains("Pears grow on trees", idea.TextRtf);
				// Closing takes the text and leaves the core statement as it was.
				Assert.Equal("Pears", idea.CoreStatement);
			});
		}

		[Fact]
		public void AQuotationWithPlainTextOnlyOpensWithItsTextAndKeepsItWhenSaved()
		{
			KnowledgeItem quotation = null;
			InProjectWindow(reference =>
			{
				// As the picker sends a quotation (QuotationText): the text, no RTF.
				quotation = new KnowledgeItem(reference, QuotationType.DirectQuotation) { Text = "Pears grow on trees." };
				reference.Quotations.Add(quotation);
			}, (shell, reference) =>
			{
				// The knowledge organizer's Edit menu opens the selected knowledge item's form.
				shell.PrimaryMainForm.ActiveWorkspace = MainFormWorkspace.KnowledgeOrganizer;
				((ListView)shell.PrimaryMainForm.Controls.Find("knowledgeOrganizerGrid", true)[0]).Items[0].Selected = true;
				MainFormMenuTests.ClickMenu(shell.PrimaryMainForm, "Edit", "Edit...");
				var form = shell.PrimaryMainForm.OwnedForms.OfType<KnowledgeItemTextForm>().Single();
				Application.DoEvents();
				var editor = ((WordProcessorControl)form.GetControl(KnowledgeItemTextFormControlId.TextEditor)).Editor;
				Assert.Equal("Pears grow on trees.", editor.Text.TrimEnd());

				editor.Focus();
				// Puts the caret at the end, so the assignment that follows appends.
				editor.Select(editor.TextLength, 0);
				editor.SelectedText = " Apples too.";
				// The caption is compared as it stands, "&" included.
				ShellTest.AllControls(form).OfType<ToolStrip>().SelectMany(strip => strip.Items.Cast<ToolStripItem>()).First(item => item.Text == "&Save").PerformClick();
				Assert.Equal("Pears grow on trees. Apples too.", quotation.Text.TrimEnd());
				form.Close();
			});
		}

		[Fact]
		public void TheFormShowsTheQuotationsReferenceAndKeepsTheEnteredPageRangeGroupsAndKeywords()
		{
			KnowledgeItem quotation = null;
			InProjectWindow(reference =>
			{
				// This summary comes first, so the quotation sits at index 1, which the test
				// checks at the end.
				reference.Quotations.Add(new KnowledgeItem(reference, QuotationType.Summary) { CoreStatement = "Apples" });
				quotation = new KnowledgeItem(reference, QuotationType.DirectQuotation) { CoreStatement = "Pears", PageRange = PageRange.Empty.Update("12-14") };
				reference.Quotations.Add(quotation);
				// The categories editor shows this category as "1 Methods".
				quotation.Categories.Add(reference.Project.Categories.Add("Methods"));
			}, (shell, reference) =>
			{
				var form = new KnowledgeItemTextForm(shell, quotation);
				form.Show();
				Application.DoEvents();
				Control Editor(string name) => form.Controls.Find(name, true).Single();
				Assert.Equal(reference.ToString(), Editor("referenceLabel").Text);
				Assert.Equal("12-14", Editor("pageRangeEditor").Text);
				Assert.Equal("1 Methods", Editor("categoriesEditor").Text);
				Assert.Equal(ZenlaNia.Resources.ResourceHelper.GetEnumName(QuotationType.DirectQuotation), Editor("quotationTypeEditor").Text);

				// The preview's list of knowledge items, as the pane fills it for the selected quotation.
				var preview = new ZenlaNia.Garvetro.Shell.Controls.SmartRepeaters.KnowledgeItemPreviewSmartRepeater { DataSource = new ZenlaNia.Collections.NotificationCollection<KnowledgeItem>(false, false, true, false, new[] { quotation }) };
				Editor("pageRangeEditor").Text = "20-22";
				// With the trailing separator the entry still gives only one group, "Chapter 1".
				Editor("groupsEditor").Text = "Chapter 1; ";
				Editor("keywordsEditor").Text = "Fruit; Trees";
				form.Close();
				Application.DoEvents();

				Assert.Equal("20-22", quotation.PageRange.ToString());
				Assert.Contains(preview.Rows[0].ContentPanel.Controls.Cast<Control>(), label => label.Text == "20-22");
				Assert.Equal(new[] { "Chapter 1" }, quotation.Groups.Select(group => group.Name));
				Assert.Equal(new[] { "Fruit", "Trees" }, quotation.Keywords.Select(keyword => keyword.Name));
				// The quotation keeps its reference and its place among the reference's quotations.
				Assert.Equal(1, reference.Quotations.IndexOf(quotation));
			});
		}

		[Fact]
		public void TheToolbarsToolsFormatTheTextAndInsertSpecialCharacters()
		{
			KnowledgeItem idea = null;
			InProjectWindow(reference =>
			{
				idea = new KnowledgeItem(reference, QuotationType.Idea) { CoreStatement = "Pears" };
				reference.Quotations.Add(idea);
			}, (shell, reference) =>
			{
				var form = new KnowledgeItemTextForm(shell, idea);
				form.Show();
				Application.DoEvents();
				ToolStripItem Tool(string text) => ShellTest.AllControls(form).OfType<ToolStrip>().SelectMany(strip => strip.Items.Cast<ToolStripItem>()).First(item => item.Text == text);
				var editor = ((WordProcessorControl)form.GetControl(KnowledgeItemTextFormControlId.TextEditor)).Editor;
				editor.Text = "Pears grow on trees";

				// Bold (the standard toolbar) on the selected word, a section sign (the special characters' toolbar) after it.
				editor.Select(0, 5);
				Tool("&Bold").PerformClick();
				// Puts the caret after "Pears", before the space.
				editor.Select(5, 0);
				// The caption of the special-character tool is the character itself.
				Tool("\u00A7").PerformClick();
				form.Close();
				Application.DoEvents();

				// Text holds plain text only; the bold formatting is checked by opening the item
				// again.
				Assert.Equal("Pears\u00A7 grow on trees", idea.Text);
				// Opened again, the form shows the word in bold.
				var again = new KnowledgeItemTextForm(shell, idea);
				again.Show();
				Application.DoEvents();
				var reopened = ((WordProcessorControl)again.GetControl(KnowledgeItemTextFormControlId.TextEditor)).Editor;
				reopened.Select(0, 5);
				Assert.True(reopened.SelectionFont.Bold);
				again.Close();
			});
		}
	}
}
