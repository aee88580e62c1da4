using System;
using System.IO;
using System.Linq;
using System.Net.Http.Headers;

namespace ZenlaNia.Garvetro
{
	internal static class LinkedResourceUtility
	{
		/// <summary>
		/// The file name that a Content-Disposition value gives ("attachment; filename*=UTF-8''a%20b.pdf",
		/// "attachment; filename=\"a b.pdf\"", or a bare "a b.pdf" as the cache task writes it), without any folder
		/// and without characters that a file name may not hold; empty when it gives none.
		/// </summary>
		public static string FileNameFromContentDisposition(string contentDisposition)
		{
			if (string.IsNullOrWhiteSpace(contentDisposition))
				return string.Empty;

			string fileName = null;
			if (ContentDispositionHeaderValue.TryParse(contentDisposition, out var header))
				fileName = header.FileNameStar ?? header.FileName?.Trim('"');
			if (string.IsNullOrEmpty(fileName) && contentDisposition.IndexOf('=') < 0 && contentDisposition.IndexOf(';') < 0 && Path.HasExtension(contentDisposition))
				fileName = contentDisposition.Trim().Trim('"');
			if (string.IsNullOrEmpty(fileName))
				return string.Empty;

			fileName = fileName.Substring(fileName.LastIndexOfAny(new[] { '/', '\\' }) + 1);
			return new string(fileName.Where(c => Array.IndexOf(Path.GetInvalidFileNameChars(), c) < 0 && c != ':').ToArray()).Trim();
		}
	}
}
