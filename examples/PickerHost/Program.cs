// Example: the browser host's part for the picker. Sites the picker on a small page, lets it scan the
// loaded page for ISBNs and DOIs, then clicks the DOI's button the way a user would.
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ZenlaNia.Garvetro.IEPicker;

namespace PickerHost
{
    static class Program
    {
        [STAThread]
        static int Main()
        {
            var browser = new Browser("http://journals.example.org/article/42", "A sample article",
                "<meta name=\"citation_title\" content=\"A sample article\">",
                "Cited: ISBN 978-3-16-148410-0 and the article doi:10.1000/xyz123. Phone 0123 456789.");
            var picker = new Picker();
            picker.SetSite(browser);
            browser.Load();

            // The picker scans the page on its own thread.
            var buttons = browser.Page.All(browser.Page.body).Where(element => element.className == "garvetroPickerId");
            for (int i = 0; i < 100 && !buttons.Any(); i++)
                Thread.Sleep(50);
            Console.WriteLine("Scripts the picker ran in the page: " + browser.Page.Window.Executed.Count);
            foreach (var button in buttons)
                Console.WriteLine("Marked: " + button.title);

            // A user clicks the DOI's button; a message box that opens is answered with Cancel.
            var user = new System.Windows.Forms.Timer { Interval = 500 };
            user.Tick += (sender, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                {
                    Console.WriteLine("Dialog: " + form.Text);
                    form.Close();
                }
            };
            user.Start();
            buttons.LastOrDefault()?.click();
            user.Stop();
            Console.WriteLine("Navigations the picker took over: " + string.Join(", ", browser.Cancelled));

            picker.SetSite(null);
            return buttons.Count() == 2 && browser.Cancelled.Count == 1 ? 0 : 1;
        }
    }
}
