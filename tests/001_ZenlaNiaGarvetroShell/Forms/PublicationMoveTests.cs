using System.IO;
using System.Linq;
using System.Reflection;
using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win.UltraWinTree;
using Xunit;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Citations;
using ZenlaNia.Garvetro.Shell;

namespace Garvetro.Tests.Shell
{
	[Collection("WinForms")]
	public class PublicationMoveTests
	{
		const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

		[Fact]
		public void ASecondDocumentMovedUpToTheTopCanMoveDownButNotUp()
		{
			using (var temp = EngineProject.Start())
			using (ShellTest.UseEngine(temp.Engine))
			{
				Program.Settings = ShellSettings.Load(Path.Combine(temp.Root, "Shell.xml"));
				var files = new[] { "essay.rtf", "paper.rtf" }.Select(name => Path.Combine(temp.Root, name)).ToArray();
				foreach (var file in files)
					File.WriteAllText(file, @"{\rtf1\ansi\deff0{\fonttbl{\f0 Arial;}}\pard\f0 Text.\par}");
				ShellTest.OnUiThread(() =>
				{
					var shell = Program.CreateShell(temp.Project);
					try
					{
						using (var form = MainFormMenuTests.OpenCancellingItsFileDialog<FormatPublicationForm>(shell.PrimaryMainForm, "Citation", "Publication assistant"))
						{
							typeof(FormatPublicationForm).GetMethod("AddFiles", Private, null, new[] { typeof(string[]) }, null).Invoke(form, new object[] { files });
							((UltraTree)form.Controls.Find("mainTree", true)[0]).Nodes[1].Selected = true;
							MainFormMenuTests.ClickMenu(form, "Edit", "Move up");

							// At the top the document cannot move up again, only down.
							var tools = ((UltraToolbarsManager)typeof(FormatPublicationForm).GetField("toolbarsManager", Private).GetValue(form)).Tools;
							Assert.False(tools["EditMoveUp"].SharedProps.Enabled);
							Assert.True(tools["EditMoveDown"].SharedProps.Enabled);

							var publication = (RawFileFormatPublication)typeof(FormatPublicationForm).GetField("_publication", Private).GetValue(form);
							Assert.Equal(files.Reverse(), publication.RawFileFormatCitationDocuments.Select(document => document.FileName));
							form.Close();
						}
					}
					finally
					{
						ShellClose.CloseAnyway(shell);
					}
				});
			}
		}
	}
}
