using System.Windows.Forms;
using Xunit;
using ZenlaNia.Garvetro.Shell;
using ZenlaNia.Garvetro.Shell.StyleEditor;
using ZenlaNia.Garvetro.Citations;
using ZenlaNia.Garvetro.Styles;
using FontStyle = ZenlaNia.Drawing.FontStyle;

namespace Garvetro.Tests.Dialogs
{
    public class SmallDialogTests
    {
        [Fact]
        public void StartFormInfoDialogClosesWithOkForTheSampleProject()
        {
            using (var dialog = new StartFormInfoDialog())
            {
                // The user clicks the sample-project link.
                var sampleProjectLabel = (LinkLabel)dialog.Controls.Find("sampleProjectLabel", true)[0];
                // OnLinkClicked is protected, so the click is raised through reflection, and only
                // once the modal loop runs.
                dialog.Shown += (s, e) => typeof(LinkLabel).GetMethod("OnLinkClicked", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                    .Invoke(sampleProjectLabel, new object[] { new LinkLabelLinkClickedEventArgs(sampleProjectLabel.Links[0]) });

                // ShowDialog returns only when the dialog closes; if the link did not close it,
                // the test would hang here.
                Assert.Equal(DialogResult.OK, dialog.ShowDialog());
            }
        }

        [Fact]
        public void MorePersonNameOptionsDialogGivesBackTheOptionsItWasOpenedWith()
        {
            var transport = new MorePersonNameOptionsDialog.MorePersonNameOptionsTransport
            {
                UseDifferentFormatForLastPerson = true,
                LastPersonPersonNameOrder = PersonNameOrder.FirstNameLastName,
                LastPersonFirstNameFormat = NameFormat.Abbreviated,
                LastPersonMiddleNameFormat = NameFormat.AbbreviatedWithoutPeriod,
                LastPersonMiddleNameUsage = MiddleNameUsage.FirstOnly,
                LastPersonFirstAndMiddleNameFontStyle = FontStyle.Italic,
                LastPersonLastNameFontStyle = FontStyle.Bold | FontStyle.SmallCaps,
                UseDifferentLastPersonSeparatorIfExactlyTwoPersons = true,
                LastPersonSeparatorIfExactlyTwoPersons = " and ",
                LastPersonSeparatorIfExactlyTwoPersonsFontStyle = FontStyle.None,
            };
            using (var dialog = new MorePersonNameOptionsDialog(null, transport))
            {
                // Load fills the controls from the transport; Result is read only after DoEvents
                // has let it run.
                dialog.Show();
                Application.DoEvents();
                var result = dialog.Result;

                // Result is a new object, so the equal values below have been read back from the
                // controls.
                Assert.NotSame(transport, result);
                Assert.Equal(PersonNameOrder.FirstNameLastName, result.LastPersonPersonNameOrder);
                Assert.Equal(NameFormat.Abbreviated, result.LastPersonFirstNameFormat);
                Assert.Equal(NameFormat.AbbreviatedWithoutPeriod, result.LastPersonMiddleNameFormat);
                Assert.Equal(MiddleNameUsage.FirstOnly, result.LastPersonMiddleNameUsage);
                Assert.Equal(FontStyle.Bold | FontStyle.SmallCaps, result.LastPersonLastNameFontStyle);
                Assert.Equal(" and ", result.LastPersonSeparatorIfExactlyTwoPersons);
                Assert.True(result.UseDifferentFormatForLastPerson);
                dialog.Close();
            }
        }

        [Fact]
        public void IndexInBibliographySettingsDialogWritesTheNumberGroupingIntoTheStyle()
        {
            var style = new CitationStyle();
            using (var dialog = new IndexInBibliographySettingsDialog(null, style))
            {
                // Changed inside Shown, when the modal loop is running; the OK click closes the
                // dialog and ShowDialog returns.
                dialog.Shown += (s, e) =>
                {
                    ((CheckBox)dialog.Controls.Find("groupIndexInBibliographyCheckBox", true)[0]).Checked = true;
                    // Below what the style accepts; see the assertion after the dialog.
                    dialog.Controls.Find("groupIndexInBibliographyMinConsecutiveNumbersEditor", true)[0].Text = "1";
                    dialog.Controls.Find("groupIndexInBibliographySeparatorEditor", true)[0].Text = "-";
                    ((Button)dialog.Controls.Find("okButton", true)[0]).PerformClick();
                };

                Assert.Equal(DialogResult.OK, dialog.ShowDialog());
            }
            // Fewer than two numbers make no range: the style keeps 2.
            Assert.True(style.InTextCitationRuleSet.GroupIndexInBibliography);
            Assert.Equal(2, style.InTextCitationRuleSet.GroupIndexInBibliographyMinConsecutiveNumbers);
            Assert.Equal("-", style.InTextCitationRuleSet.GroupIndexInBibliographySeparator);
            // Only the grouping settings are written; this unrelated rule keeps its default.
            Assert.False(style.InTextCitationRuleSet.MergeNonrecurringReferencesInMultipleCitations);
        }
    }
}
