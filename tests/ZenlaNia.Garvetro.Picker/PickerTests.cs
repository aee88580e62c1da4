using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using PickerHost;
using Xunit;
using ZenlaNia.Garvetro.IEPicker;
using ZenlaNia.Garvetro.IEPicker.Html;

namespace Garvetro.Tests.Picker
{
    public class PickerTests
    {
        static Browser Open(string url, string bodyText)
        {
            var browser = new Browser(url, "Sample", "<meta name=\"citation_title\" content=\"Sample\">", bodyText);
            new ZenlaNia.Garvetro.IEPicker.Picker().SetSite(browser);
            browser.Load();
            return browser;
        }

        /// <summary>
        /// Marking can finish after Load returns. This polls up to 100 times at 50 ms, about 5
        /// seconds, until the expected count is reached. With 0 it returns at once.
        /// </summary>
        static string[] Marked(Browser browser, int expected)
        {
            string[] marked = new string[0];
            for (int i = 0; i < 100 && marked.Length < expected; i++, Thread.Sleep(50))
                marked = browser.Page.All(browser.Page.body).Where(e => e.className == "garvetroPickerId").Select(e => e.title).ToArray();
            return marked;
        }

        [Fact]
        public void LoadedPage_IsbnAndDoiAreMarked_AndThePickersAddressesAreTakenOver()
        {
            var browser = Open("http://journals.example.org/a/1",
                "ISBN 978-3-16-148410-0, ISBN 0-306-40615-2, doi:10.1000/xyz123. Call 0123 456789 or 978-3-16-148410-1.");

            Assert.Equal(new[] { "Garvetro Picker: 9783161484100", "Garvetro Picker: 0306406152", "Garvetro Picker: 10.1000/xyz123" }, Marked(browser, 3));
            Assert.NotNull(browser.Page.onmousedown);

            // The picker's own address is cancelled and taken over, while an ordinary address
            // navigates.
            browser.Navigate("http://www.garvetro.com/Picker/ShowHunterMenu");
            browser.Navigate("http://journals.example.org/a/2");
            Assert.Equal(new[] { "http://www.garvetro.com/Picker/ShowHunterMenu" }, browser.Cancelled);
            Assert.Equal(new[] { "http://journals.example.org/a/2" }, browser.Navigated);
        }

        [Fact]
        public void BlacklistedPage_GetsOnlyTheBridge()
        {
            // On a blacklisted page only one script, the bridge, runs: no mouse handler and no
            // marks.
            var browser = Open("https://www.facebook.com/page", "ISBN 978-3-16-148410-0");

            Assert.Single(browser.Page.Window.Executed);
            Assert.Null(browser.Page.onmousedown);
            Assert.Empty(Marked(browser, 0));
        }

        [Fact]
        public void Blacklist_Rules()
        {
            Assert.False(HtmlDocumentManager.SiteIsBlacklisted(""));
            // Host matching ignores case, and some subdomains of a blacklisted host stay allowed.
            Assert.True(HtmlDocumentManager.SiteIsBlacklisted("about:blank"));
            Assert.True(HtmlDocumentManager.SiteIsBlacklisted("https://www.GOOGLE.com/search?q=x"));
            Assert.False(HtmlDocumentManager.SiteIsBlacklisted("https://books.google.de/books?id=1"));
            Assert.False(HtmlDocumentManager.SiteIsBlacklisted("https://scholar.google.com/scholar?q=x"));
            Assert.True(HtmlDocumentManager.SiteIsBlacklisted("https://intranet.example.org/crm/"));
            Assert.False(HtmlDocumentManager.SiteIsBlacklisted("https://journals.example.org/a/1"));
        }

        // A blank line in a Blacklist.txt is an empty pattern, which matched every address.
        [Fact]
        public void Blacklist_BlankLineInTheListBlocksNoSite()
        {
            // The static list is swapped through reflection and restored in finally, so other
            // tests see the loaded list.
            var list = typeof(HtmlDocumentManager).GetField("_blackList", BindingFlags.NonPublic | BindingFlags.Static);
            var before = list.GetValue(null);
            list.SetValue(null, new System.Collections.Generic.List<string> { @"intranet\.example\.net", "" });
            try
            {
                Assert.False(HtmlDocumentManager.SiteIsBlacklisted("https://journals.example.org/a/1"));
                Assert.True(HtmlDocumentManager.SiteIsBlacklisted("https://intranet.example.net/a/1"));
            }
            finally
            {
                list.SetValue(null, before);
            }
        }

        [Fact]
        public void DoiLookup_ReadsTheBackofficeRecords()
        {
            var xml = "<Reference><Id>r1</Id><Title>A sample article</Title><Year>2001</Year><Persons><Person><LastName>Smith</LastName></Person></Persons></Reference>";
            using var backOffice = new Garvetro.Tests.DataExchange.LocalServer(request => (200, "[{\"Xml\":\"" + xml.Replace("\"", "\\\"") + "\"}]", null));
            // The variable points the fetcher at the local server. It is cleared in finally.
            Environment.SetEnvironmentVariable("GARVETRO_BACKOFFICE_URL", backOffice.Address);
            try
            {
                var references = new Fetcher().FetchByDoi(new TransformerData { Id = "CC35FE7F-7D00-4816-9304-71121159FEF4", DisplayName = "CrossRef" }, "10.1000/x y");

                // The DOI is form-encoded ("/" becomes %2f and space becomes "+"), and the
                // transformer id is lower-cased.
                Assert.Equal("GET /api/onlinesearch/FetchByDoi?doi=10.1000%2fx+y&transformerId=cc35fe7f-7d00-4816-9304-71121159fef4&format=Xml", backOffice.Requests.Single());
                var reference = Assert.Single(references);
                // Built from last name Smith, year 2001 and the title.
                Assert.Equal(" Smith (2001):A sample article", reference.ShortTitle);
                Assert.Equal("r1", reference.Id);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GARVETRO_BACKOFFICE_URL", null);
            }
        }

        [Fact]
        public void ImportDialog_TicksFollowTheReferences_AndImportNeedsOne()
        {
            var references = new[] { "<Reference><Title>One</Title><Year>2001</Year></Reference>", "<Reference><Title>Two</Title><Year>2002</Year></Reference>" }
                .Select(xml => new ReferenceData(System.Xml.XmlReader.Create(new System.IO.StringReader(xml)))).ToList();
            using (var dialog = new ZenlaNia.Garvetro.IEPicker.Dialogs.ImportDialog { References = references })
            {
                var list = (System.Windows.Forms.ListView)dialog.Controls.Find("recordsListView", true).Single();
                var import = dialog.Controls.Find("importButton", true).Single();
                dialog.Show();

                Assert.Equal(new[] { "(2001) :One", "(2002) :Two" }, list.Items.Cast<System.Windows.Forms.ListViewItem>().Select(item => item.Text));
                list.Items[0].Checked = false;
                // Unticking an item writes Checked back to its reference data. Import stays
                // enabled while one item is ticked.
                Assert.Equal(new[] { false, true }, references.Select(reference => reference.Checked));
                Assert.True(import.Enabled);
                list.Items[1].Checked = false;
                Assert.False(import.Enabled);
            }
        }

        [Fact]
        public void OptionsDialog_ShowsTheVersion_AndOkSavesTheSettings()
        {
            // The setting persists, so it is restored in finally.
            var before = PickerSettings.ShowImportMsgBox;
            try
            {
                using (var dialog = new ZenlaNia.Garvetro.IEPicker.Dialogs.OptionsDialog())
                {
                    dialog.Show();
                    Assert.EndsWith(" 2012.09.25", dialog.Controls.Find("versionLabel", true).Single().Text);
                    ((System.Windows.Forms.CheckBox)dialog.Controls.Find("showImportMsgboxCheckBox", true).Single()).Checked = !before;
                    ((System.Windows.Forms.Button)dialog.Controls.Find("okButton", true).Single()).PerformClick();
                }
                Assert.Equal(!before, PickerSettings.ShowImportMsgBox);
            }
            finally
            {
                PickerSettings.ShowImportMsgBox = before;
            }
        }

        /// <summary>
        /// These are the struct's bytes as they travel on the pipe. The unmanaged buffer is freed
        /// in finally.
        /// </summary>
        static byte[] Wire(object message)
        {
            var buffer = Marshal.AllocHGlobal(Marshal.SizeOf(message));
            try
            {
                Marshal.StructureToPtr(message, buffer, false);
                var bytes = new byte[Marshal.SizeOf(message)];
                Marshal.Copy(buffer, bytes, 0, bytes.Length);
                return bytes;
            }
            finally { Marshal.FreeHGlobal(buffer); }
        }

        static object Read(byte[] bytes, Type type)
        {
            var buffer = Marshal.AllocHGlobal(bytes.Length);
            try
            {
                Marshal.Copy(bytes, 0, buffer, bytes.Length);
                return Marshal.PtrToStructure(buffer, type);
            }
            finally { Marshal.FreeHGlobal(buffer); }
        }

        // The picker's import as GarvetroBridge.SendData writes it where the browser may write files (its text in
        // PickerImport.tmp, the path in Argument), read with the desktop's PickerBridge message; and the desktop's duplicate
        // answer read back as the picker reads it.
        [Fact]
        public void PipeMessage_IsReadByTheDesktopsBridge_AndItsAnswerByThePicker()
        {
            var bridge = typeof(TransformerData).Assembly.GetType("ZenlaNia.Garvetro.IEPicker.GarvetroBridge");
            var pickerType = bridge.GetNestedType("GarvetroPickerPipeData", BindingFlags.NonPublic);
            var folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "p008-" + Guid.NewGuid().ToString("N"));
            System.IO.Directory.CreateDirectory(folder);
            var path = System.IO.Path.Combine(folder, "PickerImport.tmp");
            // The non-ASCII letter checks that the text survives the file round trip unchanged.
            var text = "ImportFormat: RIS\r\nTY  - BOOK\r\nTI  - Dün\r\nER  - \r\n";
            System.IO.File.WriteAllText(path, text);
            var message = Activator.CreateInstance(pickerType);
            pickerType.GetField("ClientId").SetValue(message, PickerEngine.Identifier);
            // The enum is non-public, so its name is taken through reflection. The desktop parses
            // the same name.
            pickerType.GetField("Message").SetValue(message, Enum.Parse(bridge.GetNestedType("PickerActionType", BindingFlags.NonPublic), "Import").ToString());
            pickerType.GetField("Argument").SetValue(message, path);

            var bytes = Wire(message);
            // Both struct definitions must marshal to the same size, or the desktop would read a
            // shifted layout.
            Assert.Equal(Marshal.SizeOf(typeof(ZenlaNia.Garvetro.Shell.NativeMethods.GarvetroPickerPipeData)), bytes.Length);
            var received = (ZenlaNia.Garvetro.Shell.NativeMethods.GarvetroPickerPipeData)Read(bytes, typeof(ZenlaNia.Garvetro.Shell.NativeMethods.GarvetroPickerPipeData));
            // The picker's identifier must arrive as exactly this string.
            Assert.Equal("220120925", received.ClientId);
            Assert.Equal(ZenlaNia.Garvetro.Shell.PickerActionType.Import, System.StringUtility.ParseEnum<ZenlaNia.Garvetro.Shell.PickerActionType>(received.Message));
            Assert.Equal(text, ZenlaNia.Garvetro.Shell.NativeMethods.ReadPipeContent(received));

            // The desktop's Content is read by the picker as Argument, so the two layouts must
            // line up field by field.
            var answer = Read(Wire(new ZenlaNia.Garvetro.Shell.NativeMethods.GarvetroPickerPipeData { ClientId = string.Empty, Content = "1", Message = "DuplicateCheck" }), pickerType);
            Assert.Equal("1", pickerType.GetField("Argument").GetValue(answer));
            System.IO.Directory.Delete(folder, true);
        }
    }
}
