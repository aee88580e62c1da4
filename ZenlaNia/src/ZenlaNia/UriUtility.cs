using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Web;

namespace ZenlaNia
{
	/// <summary>How <see cref="UriUtility.ToString(Uri, UriFormatStyle)"/> writes an address.</summary>
	public enum UriFormatStyle
	{
		/// <summary>For reading: a file as its local path, any other address unescaped.</summary>
		Default,
		/// <summary>Escaped, as it goes over the wire.</summary>
		Escaped,
		/// <summary>Only the host.</summary>
		Host,
		/// <summary>A relative address as it was written; an absolute one as <see cref="Default"/>.</summary>
		OriginalStringIfRelative,
		/// <summary>The last part (file or page) first, then where it lies: "paper.pdf (www.example.com/docs)".</summary>
		ReverseHierarchical,
		/// <summary>The address as the text it was made from, escaped for a query string (for a web search).</summary>
		Backification
	}

	/// <summary>Address helpers of the product.</summary>
	public static class UriUtility
	{
		const string ReferrerParameter = "referrer";
		const string ReferrerValue = "garvetro";

		static readonly Regex DriveOrUncPathRegex = new Regex(@"^([A-Za-z]:[\\/]|\\\\[^\\])", RegexOptions.CultureInvariant);
		static readonly Regex HostWithoutSchemeRegex = new Regex(@"^(www\.[^\s/]+\.[^\s/]+|[\w-]+(\.[\w-]+)+/)\S*$", RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);

		/// <summary>Finds a DOI (group "DOI") in a text such as an online address.</summary>
		public static Regex DoiRegex => _doiRegex ??= new ZenlaNia.RegularExpressions.DoiRegex();
		static Regex _doiRegex;

		#region Create

		/// <summary>The absolute address that the text stands for, or null if it is none (e.g. words to search for).</summary>
		public static Uri CreateUri(string address) => CreateUri(address, true);

		/// <summary>
		/// The address that the text stands for: a drive or UNC path gives a file address, "www.example.com" or
		/// "example.com/page" an http address. If <paramref name="absoluteOnly"/> is false, a relative address is
		/// returned where the text is no absolute one. Null if the text stands for no address.
		/// </summary>
		public static Uri CreateUri(string address, bool absoluteOnly)
		{
			if (string.IsNullOrWhiteSpace(address)) return null;
			address = address.Trim();

			try
			{
				if (DriveOrUncPathRegex.IsMatch(address))
					return new Uri(Path.GetFullPath(address));
				if (address.StartsWith("/") && !address.StartsWith("//") && Path.IsPathRooted(address) && (File.Exists(address) || Directory.Exists(address)))
					return new Uri(address);
			}
			catch (Exception e) when (e is ArgumentException || e is NotSupportedException || e is PathTooLongException || e is UriFormatException)
			{
				return null;
			}

			if (Uri.TryCreate(address, UriKind.Absolute, out var uri) && (address.Contains("://") || uri.Scheme == Uri.UriSchemeMailto || uri.Scheme == "urn" || uri.Scheme == "doi"))
				return uri;

			if (HostWithoutSchemeRegex.IsMatch(address) && Uri.TryCreate("http://" + address, UriKind.Absolute, out uri))
				return uri;

			if (!absoluteOnly && Uri.TryCreate(address, UriKind.Relative, out uri))
				return uri;

			return null;
		}

		#endregion

		#region Text

		public static string ToString(Uri uri) => ToString(uri, UriFormatStyle.Default);

		public static string ToString(this Uri uri, UriFormatStyle style)
		{
			if (uri == null) return null;
			if (!uri.IsAbsoluteUri)
				return style == UriFormatStyle.Backification ? Uri.EscapeDataString(uri.OriginalString) : uri.OriginalString;

			switch (style)
			{
				case UriFormatStyle.Escaped:
					return uri.AbsoluteUri;
				case UriFormatStyle.Host:
					return uri.IsFile && string.IsNullOrEmpty(uri.Host) ? GetLocalPathSafe(uri) : uri.Host;
				case UriFormatStyle.Backification:
					return Uri.EscapeDataString(uri.IsFile ? GetLocalPathSafe(uri) : uri.ToString());
				case UriFormatStyle.ReverseHierarchical:
					{
						var text = uri.IsFile ? GetLocalPathSafe(uri) : uri.Host + Uri.UnescapeDataString(uri.AbsolutePath);
						var separator = uri.IsFile ? Path.DirectorySeparatorChar : '/';
						text = text.TrimEnd('/', '\\');
						int index = Math.Max(text.LastIndexOf('/'), text.LastIndexOf('\\'));
						if (index < 0 || index == text.Length - 1) return text;
						return $"{text.Substring(index + 1)} ({text.Substring(0, index)})";
					}
				default:
					return uri.IsFile ? GetLocalPathSafe(uri) : uri.ToString();
			}
		}

		/// <summary>Unescapes %XX sequences; null stays null.</summary>
		public static string UnescapeDataString(string text) => text == null ? null : Uri.UnescapeDataString(text);

		#endregion

		#region Properties

		/// <summary>
		/// The local path of a file address, with a '#' part of the file name kept (Uri.LocalPath drops it); a relative
		/// address as written; null for null and for addresses that are no files.
		/// </summary>
		public static string GetLocalPathSafe(this Uri uri)
		{
			if (uri == null) return null;
			if (!uri.IsAbsoluteUri) return uri.OriginalString;
			if (!uri.IsFile) return null;
			var path = uri.LocalPath;
			if (!string.IsNullOrEmpty(uri.Fragment)) path += Uri.UnescapeDataString(uri.Fragment);
			return path;
		}

		public static bool HasHttpScheme(this Uri uri)
		{
			return uri != null && uri.IsAbsoluteUri && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
		}

		#endregion

		#region Referrers

		/// <summary>Marks a web address as opened from the program (the referrer query parameter).</summary>
		public static Uri AddReferrers(Uri uri)
		{
			if (!uri.HasHttpScheme() || HasReferrer(uri)) return uri;
			var builder = new UriBuilder(uri);
			var query = builder.Query.TrimStart('?');
			builder.Query = (query.Length == 0 ? string.Empty : query + "&") + ReferrerParameter + "=" + ReferrerValue;
			return builder.Uri;
		}

		/// <summary>Removes the mark of <see cref="AddReferrers"/>, so that the address is shown and compared as the user knows it.</summary>
		public static Uri RemoveReferrers(Uri uri)
		{
			if (!uri.HasHttpScheme() || !HasReferrer(uri)) return uri;
			var builder = new UriBuilder(uri);
			var parts = builder.Query.TrimStart('?').Split('&').Where(part => !part.Equals(ReferrerParameter + "=" + ReferrerValue, StringComparison.OrdinalIgnoreCase));
			builder.Query = string.Join("&", parts);
			return builder.Uri;
		}

		static bool HasReferrer(Uri uri) => uri.Query.TrimStart('?').Split('&').Any(part => part.Equals(ReferrerParameter + "=" + ReferrerValue, StringComparison.OrdinalIgnoreCase));

		#endregion

		#region Icons

		/// <summary>The small icon of an address: that of the program that opens its kind of file (web pages: that of .html files).</summary>
		public static Bitmap GetIcon(this Uri uri)
		{
			string path = uri != null && uri.IsAbsoluteUri && uri.IsFile ? GetLocalPathSafe(uri) : "page.html";
			var extension = Path.GetExtension(path);
			if (string.IsNullOrEmpty(extension) && uri != null && uri.IsAbsoluteUri && uri.IsFile && Directory.Exists(path))
				extension = null;

			try
			{
				var info = new SHFILEINFO();
				uint attributes = extension == null ? FILE_ATTRIBUTE_DIRECTORY : FILE_ATTRIBUTE_NORMAL;
				var result = SHGetFileInfo(extension == null ? "folder" : "file" + extension, attributes, ref info, (uint)Marshal.SizeOf(info), SHGFI_ICON | SHGFI_SMALLICON | SHGFI_USEFILEATTRIBUTES);
				if (result != IntPtr.Zero && info.hIcon != IntPtr.Zero)
				{
					using (var icon = Icon.FromHandle(info.hIcon))
					{
						var bitmap = icon.ToBitmap();
						DestroyIcon(info.hIcon);
						return bitmap;
					}
				}
			}
			catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
			{
				// Not Windows: below.
			}

			try
			{
				if (File.Exists(path))
					using (var icon = Icon.ExtractAssociatedIcon(path))
						if (icon != null) return new Bitmap(icon.ToBitmap(), 16, 16);
			}
			catch (Exception) { }

			using (var icon = new Icon(SystemIcons.Application, 16, 16))
				return new Bitmap(icon.ToBitmap(), 16, 16);
		}

		const uint SHGFI_ICON = 0x100, SHGFI_SMALLICON = 0x1, SHGFI_USEFILEATTRIBUTES = 0x10;
		const uint FILE_ATTRIBUTE_NORMAL = 0x80, FILE_ATTRIBUTE_DIRECTORY = 0x10;

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		struct SHFILEINFO
		{
			public IntPtr hIcon;
			public int iIcon;
			public uint dwAttributes;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)] public string szDisplayName;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)] public string szTypeName;
		}

		[DllImport("shell32.dll", CharSet = CharSet.Unicode)]
		static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, uint uFlags);

		[DllImport("user32.dll")]
		static extern bool DestroyIcon(IntPtr hIcon);

		#endregion
	}
}
