using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace ZenlaNia.Garvetro.Shell
{
	/// <summary>
	/// Opens the product's web pages (manual, quick start, film, tips, FAQ, support, feedback) in the browser. The site
	/// is www.refmanager.example; the setting (environment variable) GARVETRO_ONLINE_URL points it at another host.
	/// </summary>
	internal static class OnlineLinks
	{
		static string BaseUrl => (System.Environment.GetEnvironmentVariable("GARVETRO_ONLINE_URL") ?? "http://www.refmanager.example").TrimEnd('/');

		public static void ShowGarvetroOnline(Form owner) => Open(owner, string.Empty);
		public static void ShowGarvetroOnlineManual(Form owner) => Open(owner, "manual");
		public static void ShowGarvetroOnlineQuickstart(Form owner) => Open(owner, "quickstart");
		public static void ShowGarvetroOnlineFilm(Form owner) => Open(owner, "film");
		public static void ShowGarvetroOnlineTipps(Form owner) => Open(owner, "tips");
		public static void ShowGarvetroOnlineFAQ(Form owner) => Open(owner, "faq");
		public static void ShowGarvetroOnlineSupport(Form owner) => Open(owner, "support");
		public static void ShowGarvetroOnlineFeedback(Form owner) => Open(owner, "feedback");
		public static void BuyGarvetro(Form owner, bool showShop) => Open(owner, "buy");

		/// <summary>Opens the page in the default browser; a failure (no browser) is reported to the user.</summary>
		static void Open(Form owner, string page)
		{
			var url = BaseUrl + "/" + page;
			try
			{
				Process.Start(url);
			}
			catch (Exception exception)
			{
				MessageBox.Show(owner, string.Format("{0}\r\n\r\n{1}", url, exception.Message), owner?.ProductName ?? Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}
	}
}
