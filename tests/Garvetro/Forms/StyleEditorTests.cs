using System.Windows.Forms;
using Xunit;
using ZenlaNia.Controls;
using ZenlaNia.Garvetro.Citations;
using ZenlaNia.Garvetro.Shell.StyleEditor;

namespace Garvetro.Tests.Shell
{
	[Collection("WinForms")]
	public class StyleEditorTests
	{
		[Fact]
		public void StylePropertyPanelShowsTheStylesNotesAndKeepsPendingNotesInTheStyleItLeaves()
		{
			var first = new CitationStyle { Name = "Author Year", Notes = "For the thesis" };
			var second = new CitationStyle { Name = "Numeric", Notes = "For articles" };
			using (var form = new Form())
			{
				var host = new StyleEditorControl(first) { Dock = DockStyle.Fill };
				form.Controls.Add(host);
				form.Show();
				// DoEvents lets the editor bind to the first style before its notes are read.
				Application.DoEvents();

				var panel = (IPropertyEditorControl)host.PropertyEditorControl;
				var notesEditor = host.PropertyEditorControl.Controls.Find("notesEditor", true)[0];
				Assert.Equal("For the thesis", notesEditor.Text);

				notesEditor.Text = "For the thesis, with page numbers";
				// Switching the selected object must write the pending notes into the style being
				// left before the new style's notes are shown.
				panel.SelectedObject = second;

				Assert.Equal("For the thesis, with page numbers", first.Notes);
				Assert.Equal("For articles", notesEditor.Text);
				Assert.Equal("For articles", second.Notes);
			}
		}
	}
}
