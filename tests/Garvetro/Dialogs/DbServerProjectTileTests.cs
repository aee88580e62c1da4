using System;
using System.Windows.Forms;
using Xunit;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Shell.Controls;

namespace Garvetro.Tests.Dialogs
{
    public class DbServerProjectTileTests
    {
        [Fact]
        public void ATileShowsTheProjectAndEnterOpensIt()
        {
            using (var form = new Form())
            {
                // The width passed to Initialize becomes the tile's width (300).
                var tile = new DbServerProjectProxyControl();
                form.Controls.Add(tile);
                tile.Initialize(new DbServerProjectProxy { Schema = "Dissertation", Description = "Chapters 1-3" }, 300);
                var clicked = 0;
                tile.Click += (s, e) => clicked++;
                form.Show();
                Application.DoEvents();

                // The icon shows the first four letters of the schema: "Dissertation" gives
                // "Diss".
                Assert.Equal("Diss", tile.Controls.Find("iconButton", true)[0].Text);
                Assert.Equal("Dissertation", tile.Controls.Find("titleLabel", true)[0].Text);
                Assert.Equal(300, tile.Width);

                // Enter on the focused tile raises its Click, as a mouse click does.
                var message = new Message();
                // ProcessCmdKey is protected, so it is called through reflection with an empty
                // message and the Return key.
                Assert.True((bool)typeof(DbServerProjectProxyControl).GetMethod("ProcessCmdKey", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                    .Invoke(tile, new object[] { message, Keys.Return }));
                Assert.Equal(1, clicked);
                form.Close();
            }
        }
    }
}
