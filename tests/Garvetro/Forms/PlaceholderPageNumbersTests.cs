using System.Windows.Forms;
using Xunit;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Citations;
using ZenlaNia.Garvetro.Shell;

namespace Garvetro.Tests.Part001
{
	public class PlaceholderPageNumbersTests
	{
		/// <summary>
		/// "xii-xiv" parses as a number range and is joined again in Arabic as "12-14". "12f." is
		/// not a plain number, so Join is not checked for it and its expected value goes unused.
		/// </summary>
		[Theory]
		[InlineData("xii-xiv", true, NumeralSystem.Arabic, "12-14")]
		[InlineData("12f.", false, NumeralSystem.Arabic, null)]
		public void PageNumbersAreWrittenAgainInTheChosenNumeralSystemAndOtherTextIsLeft(string text, bool isNumber, NumeralSystem target, string expected)
		{
			var parser = new PageRangeParser();
			parser.Split(text);

			Assert.Equal(isNumber, parser.IsNumber);
			if (isNumber)
				Assert.Equal(expected, PageRangeParser.Join(parser.StartPage, parser.EndPage, target));
		}

		[Fact]
		public void PageNumbersDialogShowsTheEntrysPagesAndGivesThemBackInTheChosenNumeralSystemAndNumbering()
		{
			var entry = new RawFileFormatPlaceholderEntry(null, "Mann 1924");
			entry.PageRange = PageRange.Empty.Update("12-14").Update(NumberingType.Column);
			using (var dialog = new PlaceholderEntryPageNumbersDialog(null, entry))
			{
				// Shown is raised inside ShowDialog's modal loop, so the choices are made while
				// the dialog is open. The OK click ends the loop with DialogResult.OK.
				dialog.Shown += (s, e) =>
				{
					Assert.True(((RadioButton)dialog.Controls.Find("columnRadioButton", true)[0]).Checked);
					((RadioButton)dialog.Controls.Find("romanLowerCaseRadioButton", true)[0]).Checked = true;
					((RadioButton)dialog.Controls.Find("paragraphRadioButton", true)[0]).Checked = true;
					((Button)dialog.Controls.Find("okButton", true)[0]).PerformClick();
				};

				Assert.Equal(DialogResult.OK, dialog.ShowDialog());
				// The stored range 12-14 is shown again in lower-case Roman.
				Assert.Equal("xii-xiv", dialog.Controls.Find("pageRangeEditor", true)[0].Text);
				Assert.Equal(NumberingType.Paragraph, dialog.PageRange.NumberingType);
				Assert.Equal(NumeralSystem.RomanLowerCase, dialog.PageRange.NumeralSystem);
			}
		}
	}
}
