using System.Linq;
using System.Windows.Forms;
using Xunit;
using ZenlaNia.Collections;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Shell.Controls.SmartRepeaters;

namespace Garvetro.Tests.Controls
{
	[Collection("WinForms")]
	public class EntityLinkListTests
	{
		[Fact]
		public void LinkListsShowAReferencesOutgoingAndIncomingLinksWithPagesAndNotes()
		{
			var project = new Project { Name = "Thesis" };
			var mann = new Reference(project, ReferenceType.Book) { Title = "Der Zauberberg" };
			var fontane = new Reference(project, ReferenceType.Book) { Title = "Effi Briest" };
			var kafka = new Reference(project, ReferenceType.Book) { Title = "Das Schloss" };
			project.References.Add(mann);
			project.References.Add(fontane);
			project.References.Add(kafka);
			project.EntityLinks.Add(new EntityLink(project) { Source = mann, SourceData = "12", Target = fontane, TargetData = "3-5", Notes = "Same sanatorium motif", RelationType = EntityLinkRelationType.Positive });
			// No pages and no notes: the item alone, and no notes block.
			project.EntityLinks.Add(new EntityLink(project) { Source = mann, Target = kafka });

			using (var form = new Form { Width = 500, Height = 300 })
			{
				var outgoing = new ActiveEntityLinkSmartRepeater { Dock = DockStyle.Top, Height = 150 };
				var incoming = new PassiveEntityLinkSmartRepeater { Dock = DockStyle.Bottom, Height = 100 };
				form.Controls.Add(outgoing);
				form.Controls.Add(incoming);
				form.Show();
				// FindLinksForSource(mann) yields both links, FindLinksForTarget(fontane) only the
				// first.
				outgoing.DataSource = new NotificationCollection<EntityLink>(false, false, false, false, project.EntityLinks.FindLinksForSource(mann));
				incoming.DataSource = new NotificationCollection<EntityLink>(false, false, false, false, project.EntityLinks.FindLinksForTarget(fontane));
				// Lets pending messages run, so the rows exist and are laid out before their texts
				// and positions are asserted.
				Application.DoEvents();

				var rows = outgoing.Rows.Cast<ActiveLinkSmartRepeaterRow>().ToList();
				Assert.Equal(2, rows.Count);
				// The target follows with its TargetData in parentheses: "3-5" gives "Effi Briest
				// (3-5)".
				Assert.Equal(fontane + " (3-5)", rows[0].PassiveEntityEditor.Text);
				Assert.Equal("Same sanatorium motif", rows[0].NotesEditor.Text);
				Assert.NotNull(rows[0].IconBox.Image);
				Assert.Equal(kafka.ToString(), rows[1].PassiveEntityEditor.Text);
				// With no notes, the content panel holds nothing but the passive entity panel.
				Assert.Null(rows[1].ContentPanel.Controls.Cast<Control>().FirstOrDefault(c => c != rows[1].PassiveEntityPanel));
				// Rows stack: the second starts no higher than the first ends.
				Assert.True(rows[1].ContentPanel.Top >= rows[0].ContentPanel.Bottom);

				var incomingRow = (PassiveLinkSmartRepeaterRow)Assert.Single(incoming.Rows);
				// The incoming row shows the source with its SourceData, "(12)".
				Assert.Equal(mann + " (12)", incomingRow.ActiveEntityEditor.Text);

				// A link removed from the list leaves the list.
				outgoing.DataSource.RemoveAt(1);
				Assert.Single(outgoing.Rows);
				form.Close();
			}
		}
	}
}
