using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using ZenlaNia.Garvetro.Citations;
using ZenlaNia.Garvetro.Shell.StyleEditor;

namespace Garvetro.Tests.Shell
{
	[Collection("WinForms")]
	public class CitationStyleAnalysisDialogTests
	{
		static CitationStyle LoadStyle(string folder)
		{
			var file = Path.Combine(folder, "Numeric.ccs");
			// Only attributes: Footnote's sort option below is a default the file does not set,
			// and ListFormat is set after loading.
			File.WriteAllText(file, "<CitationStyle Id=\"0f8fad5b-d9cb-469f-a165-70867728950e\" Name=\"Numeric\" MasterId=\"7c9e6679-7425-40de-944b-e07fc1f90ae7\" "
				+ "InternalName=\"numeric-en\" ModifiedBy=\"jane\" ModifiedOn=\"2026-11-02T10:00:00Z\" ContentVersion=\"12\"/>");
			return CitationStyle.Load(file);
		}

		static void InFolder(Action<string> test)
		{
			// A random name per test; the folder is deleted with everything in it, even when the
			// test fails.
			var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
			try { test(folder); }
			finally { Directory.Delete(folder, true); }
		}

		[Fact]
		public void RefreshListsTheStylesGeneralValuesAndRuleSetSettingsByGroup()
		{
			InFolder(folder =>
			{
				var style = LoadStyle(folder);
				style.BibliographyRuleSet.ListFormat = CitationStyleListFormat.OrderedList;
				ShellTest.OnUiThread(() =>
				{
					using (var dialog = new CitationStyleAnalysisDialog(null, style))
					{
						// The toolbar's Refresh (F5), as the dialog's load runs it.
						dialog.Controls.OfType<Control>().SelectMany(c => c.Controls.OfType<ToolStrip>()).Concat(dialog.Controls.OfType<ToolStrip>())
							.SelectMany(strip => strip.Items.OfType<ToolStripItem>()).First(item => item.Text == "Refresh").PerformClick();
						Application.DoEvents();

						var grid = (DataGridView)dialog.Controls.Find("analysisGrid", true)[0];
						// Each row becomes "Group|Property|Value" to match the assertions.
						var rows = grid.Rows.Cast<DataGridViewRow>().Select(row => string.Join("|", row.Cells.Cast<DataGridViewCell>().Select(cell => cell.Value))).ToList();
						Assert.Equal(new[] { "Group", "Property", "Value" }, grid.Columns.Cast<DataGridViewColumn>().Select(column => column.HeaderText));
						Assert.Contains("General|Id|0f8fad5b-d9cb-469f-a165-70867728950e", rows);
						Assert.Contains("General|MasterId|7c9e6679-7425-40de-944b-e07fc1f90ae7", rows);
						Assert.Contains("General|InternalName|numeric-en", rows);
						// The file name alone, without its folder.
						Assert.Contains("General|FileName|Numeric.ccs", rows);
						Assert.Contains("General|ContentVersion|12", rows);
						Assert.Contains("Bibliography|ListFormat|OrderedList", rows);
						Assert.Contains("Footnote|SortOption|OrderOfAppearance", rows);
					}
				});
			});
		}

		[Fact]
		public void WithoutTheSasInternalSwitchTheDialogClosesOnLoad()
		{
			// The test host's command line has no /sasinternal.
			InFolder(folder =>
			{
				var style = LoadStyle(folder);
				ShellTest.OnUiThread(() =>
				{
					// Not in a using: the dialog closes and disposes itself during Load.
					var dialog = new CitationStyleAnalysisDialog(null, style);
					dialog.Show();
					Application.DoEvents();
					Assert.True(dialog.IsDisposed);
				});
			});
		}
	}
}
