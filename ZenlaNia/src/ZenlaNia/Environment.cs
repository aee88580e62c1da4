using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;

namespace ZenlaNia
{
	/// <summary>
	/// The product's environment. Code in the ZenlaNia namespaces finds this class before
	/// System.Environment, so it also hands on the members of System.Environment that such code uses.
	/// </summary>
	public static class Environment
	{
		#region System.Environment

		public static string NewLine => System.Environment.NewLine;
		public static bool Is64BitProcess => System.Environment.Is64BitProcess;
		public static string CurrentDirectory { get => System.Environment.CurrentDirectory; set => System.Environment.CurrentDirectory = value; }
		public static OperatingSystem OSVersion => System.Environment.OSVersion;
		public static string UserDomainName => System.Environment.UserDomainName;
		public static string SystemDirectory => System.Environment.SystemDirectory;
		public static string ExpandEnvironmentVariables(string name) => System.Environment.ExpandEnvironmentVariables(name);
		public static string GetFolderPath(SpecialFolder folder) => System.Environment.GetFolderPath((System.Environment.SpecialFolder)folder);

		/// <summary>The special folders that the callers ask for; the values are those of System.Environment.SpecialFolder.</summary>
		public enum SpecialFolder
		{
			ApplicationData = System.Environment.SpecialFolder.ApplicationData,
			CommonApplicationData = System.Environment.SpecialFolder.CommonApplicationData,
			LocalApplicationData = System.Environment.SpecialFolder.LocalApplicationData,
			MyDocuments = System.Environment.SpecialFolder.MyDocuments,
			Personal = System.Environment.SpecialFolder.Personal,
			ProgramFilesX86 = System.Environment.SpecialFolder.ProgramFilesX86,
		}

		#endregion

		#region Product

		/// <summary>Verbose log entries are written only when this is set: by the /log switch of the command line, or by the program.</summary>
		public static bool VerboseLogging { get; set; } = CommandLineArgs.Log;

		/// <summary>The date that stands for "no date".</summary>
		public static readonly DateTime NullDate = DateTime.MinValue;

		/// <summary>True while a control runs inside a forms designer instead of the program.</summary>
		public static bool DesignTime => LicenseManager.UsageMode == LicenseUsageMode.Designtime;

		public static BuildType Build
		{
			get
			{
#if DEBUG
				return BuildType.Debug;
#else
				return BuildType.Release;
#endif
			}
		}

		/// <summary>The version of the program: the informational version of the entry assembly, else of this library.</summary>
		public static Version InformationalVersion
		{
			get
			{
				if (_informationalVersion == null)
				{
					var assembly = Assembly.GetEntryAssembly() ?? typeof(Environment).Assembly;
					var text = assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion;
					var match = text == null ? null : Regex.Match(text, @"^\d+(\.\d+){1,3}");
					_informationalVersion = match != null && match.Success ? Normalize(new Version(match.Value)) : Normalize(assembly.GetName().Version);
				}
				return _informationalVersion;
			}
		}
		static Version _informationalVersion;

		// ToString(4) needs all four parts.
		static Version Normalize(Version v) => new Version(v.Major, v.Minor, Math.Max(v.Build, 0), Math.Max(v.Revision, 0));

		/// <summary>Services of the program (e.g. IUserPrincipalService); the program adds them at its start.</summary>
		public static ServiceContainer ServiceProvider { get; } = new ServiceContainer();

		#endregion

		#region Fonts

		public static Font DefaultFont => _defaultFont ??= CreateFont("Segoe UI", 9f);
		static Font _defaultFont;

		public static Font DefaultTitleFont => _defaultTitleFont ??= CreateFont("Segoe UI Light", 13f);
		static Font _defaultTitleFont;

		/// <summary>The font name that RTF output uses where the text sets none (from the engine settings).</summary>
		public static string DefaultFontForRtf { get; set; }

		/// <summary>Creates the font; where the family is not installed, the system's default family is used at that size.</summary>
		public static Font CreateFont(string familyName, float emSize, FontStyle style = FontStyle.Regular)
		{
			var font = new Font(familyName, emSize, style, GraphicsUnit.Point);
			if (!string.Equals(font.Name, familyName, StringComparison.OrdinalIgnoreCase))
			{
				// Font substitutes silently; keep the family of the system's dialog font.
				font.Dispose();
				font = new Font(SystemFonts.MessageBoxFont.FontFamily, emSize, style, GraphicsUnit.Point);
			}
			return font;
		}

		#endregion

		#region Environment variables

		/// <summary>Expands the %VARIABLES% of a path; success is false if a %NAME% is left that no variable has.</summary>
		public static (bool success, string expandedPath) ExpandEnvironmentVariablesWithCheck(string path)
		{
			if (string.IsNullOrEmpty(path)) return (true, path);
			var expanded = System.Environment.ExpandEnvironmentVariables(path);
			return (!Regex.IsMatch(expanded, "%[^%\\\\/]+%"), expanded);
		}

		/// <summary>Replaces the start of a path by the variable for it (the longest value that fits), the reverse of ExpandEnvironmentVariables.</summary>
		[Obsolete("Paths are stored with their variables; only old settings need collapsing.")]
		public static string CollapseEnvironmentVariables(string path)
		{
			if (string.IsNullOrEmpty(path)) return path;
			string bestName = null, bestValue = null;
			foreach (DictionaryEntry entry in System.Environment.GetEnvironmentVariables())
			{
				var value = (entry.Value as string)?.TrimEnd('\\', '/');
				if (string.IsNullOrEmpty(value) || value.Length < 3 || !Path.IsPathRooted(value)) continue;
				if (!path.StartsWith(value, StringComparison.OrdinalIgnoreCase)) continue;
				if (path.Length > value.Length && path[value.Length] != '\\' && path[value.Length] != '/') continue;
				if (bestValue == null || value.Length > bestValue.Length)
				{
					bestName = (string)entry.Key;
					bestValue = value;
				}
			}
			return bestValue == null ? path : "%" + bestName + "%" + path.Substring(bestValue.Length);
		}

		#endregion

		#region Events

		/// <summary>
		/// Raises an event for its handlers: on the UI thread where a form of the program is open and the
		/// caller is on another thread, else directly on the calling thread.
		/// </summary>
		public static void SendEvent(SendOrPostCallback callback)
		{
			Form form = null;
			try { form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.IsHandleCreated && !f.IsDisposed); }
			catch (InvalidOperationException) { }
			if (form != null && form.InvokeRequired)
			{
				try
				{
					form.Invoke(callback, new object[] { null });
					return;
				}
				catch (ObjectDisposedException) { }
			}
			callback(null);
		}

		#endregion
	}

	public enum BuildType
	{
		Debug,
		Release
	}
}
