/*
 * Turns an ISBN into a cover bitmap. Run asks the back-office cover controller for an image URL by
 * ISBN-13, and Download fetches that URL and decodes it. Either step gives null instead of
 * throwing when no URL comes back or the download fails.
 */
namespace ZenlaNia.Garvetro.DataExchange
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.IO;
	using System.Net;
	using ApplicationInsights;

	public class CoverLookup
	{
		#region Methods

		internal Bitmap Download(string fromUrl)
		{
			if (string.IsNullOrEmpty(fromUrl))
				return null;

			WebResponse response = null;

			try
			{
				HttpWebRequestEx httpWebRequest = HttpWebRequestEx.Create(fromUrl, false);
				httpWebRequest.UserAgent = @"Mozilla/5.0 (Windows NT 6.3; Win64; x64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/44.0.2403.30 Safari/537.36";

				using (response = httpWebRequest.GetResponse())
				{
					// The body is buffered in memory so the bitmap can still read its data after
					// the using block closes the response.
					var ms = new MemoryStream();
					response.GetResponseStream().CopyTo(ms);
					ms.Position = 0;
					return (Bitmap)Image.FromStream(ms);
				}
			}
			catch (Exception ex)
			{
				ZenlaNia.ApplicationInsights.Telemetry.TrackException(ex);
				return null;
			}
		}

		public Bitmap Run(Isbn isbn)
		{
			var data = new Isbn(isbn.Isbn13, true);

			var manager = new BackOffice.ServiceManager(BackOffice.ControllerType.Cover);
			var result = manager.Get<string>("Get", "isbn=" + data.Isbn13);

			if (!string.IsNullOrEmpty(result))
				return Download(result);

			return null;
		}
		#endregion
	}

}
