using System;
using System.Data.SQLite;
using System.IO;
using System.Threading;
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
		[Fact]
		public void TextTypedIntoTheWordProcessorLandsInTheKnowledgeItemWhenTheFormCloses()
		{
			var folder = Path.Combine(Path.GetTempPath(), "s001kitext-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			Program.Settings = ShellSettings.Load(Path.Combine(folder, "Shell.xml"));
			var engineProperty = typeof(Program).GetProperty(nameof(Program.Engine));
			var savedEngine = Program.Engine;
			var engine = GarvetroEngine.CreateVolatileEngine();
			engineProperty.SetValue(null, engine);
			var path = Path.Combine(folder, "Notes.ctv6");
			ZenlaNia.Garvetro.Persistence.SQLiteProjectCreator.CreateAsync(new ProjectCreationOptions { ConnectionString = path, ProjectName = "Notes" }, CancellationToken.None).GetAwaiter().GetResult();
			var project = new Project(engine, new DesktopProjectConfiguration(engine, path));
			var reference = new Reference(project, ReferenceType.Book) { Title = "Apples and Pears" };
			project.References.Add(reference);
			var idea = new KnowledgeItem(reference, QuotationType.Idea) { CoreStatement = "Pears", TextRtf = @"{\rtf1\ansi\deff0{\fonttbl{\f0 Arial;}}\pard\f0 Old text\par}" };
			reference.Quotations.Add(idea);

			Exception failure = null;
			var thread = new Thread(() =>
			{
				try
				{
					var shell = Program.CreateShell(project);
					var form = new KnowledgeItemTextForm(shell, idea);
					form.Show();
					Application.DoEvents();
					var wordProcessor = (WordProcessorControl)form.GetControl(KnowledgeItemTextFormControlId.TextEditor);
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
					Assert.Equal("Pears", idea.CoreStatement);
					shell.Close();
				}
				catch (Exception e) { failure = e; }
			});
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			try
			{
				Assert.True(thread.Join(120000));
				if (failure != null) throw new Exception(failure.ToString(), failure);
			}
			finally
			{
				engineProperty.SetValue(null, savedEngine);
				project.Dispose();
				engine.Dispose();
				SQLiteConnection.ClearAllPools();
				Directory.Delete(folder, true);
			}
		}
	}
}
