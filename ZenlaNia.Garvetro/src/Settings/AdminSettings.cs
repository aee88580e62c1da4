/*
 * Reads administrator policy values from a fixed registry key and exposes them as static
 * properties. The base key path is built on first use and cached. A 64-bit process gets a path
 * with a Wow6432Node segment. The AddOns and WebProxy paths hang off the same base. Most
 * properties call the registry helper on every read and fall back to the default they pass.
 * SharedAttachmentsFolder is read once, when the type is initialized. WebProxy is built on first
 * access and then kept for the rest of the process.
 */
using System;
using Microsoft.Win32;
using ZenlaNia.Garvetro.DataExchange;

namespace ZenlaNia.Garvetro.Settings
{
	public class AdminSettings
	{
		/// <summary>
		/// Filled by AdminSettingsRegistryKey on its first read; null means the path has not been
		/// computed yet.
		/// </summary>
		private static string _adminSettingsRegistryKey;
		private static string _adminSettingsWebProxyRegistryKey;
		private static string _sharedCitationStylesFolder;
		private static bool _webProxyInitialized;
		public static string AdminSettingsRegistryKey
		{
			get
			{
				if (_adminSettingsRegistryKey == null)
				{
					// A 64-bit process gets the path with the Wow6432Node segment and a 32-bit one
					// gets the plain path; the choice is fixed after the first read.
					if (Environment.Is64BitProcess)
					{
						_adminSettingsRegistryKey = "Software\\Wow6432Node\\ZenlaNia Software\\Garvetro 6\\AdminSettings";
					}
					else
					{
						_adminSettingsRegistryKey = "Software\\ZenlaNia Software\\Garvetro 6\\AdminSettings";
					}
				}
				return _adminSettingsRegistryKey;
			}
		}
		public static string AdminSettingsAddOnsRegistryKey
		{
			// Appends a subkey to the cached base path, so the result ends in
			// \AdminSettings\AddOns.
			get { return AdminSettingsRegistryKey + "\\AddOns"; }
		}

		/// <summary>
		/// Uses the same bitness rule and caching as AdminSettingsRegistryKey but points at the
		/// WebProxy subkey; only the WebProxy property reads it.
		/// </summary>
		private static string AdminSettingsWebProxyRegistryKey
		{
			get
			{
				if (_adminSettingsWebProxyRegistryKey == null)
				{
					if (Environment.Is64BitProcess)
					{
						_adminSettingsWebProxyRegistryKey = "Software\\Wow6432Node\\ZenlaNia Software\\Garvetro 6\\AdminSettings\\WebProxy";
					}
					else
					{
						_adminSettingsWebProxyRegistryKey = "Software\\ZenlaNia Software\\Garvetro 6\\AdminSettings\\WebProxy";
					}
				}
				return _adminSettingsWebProxyRegistryKey;
			}
		}
		public static string Authority => RegistryUtility.GetFromRegistryOrDefault<string>(AdminSettingsRegistryKey, "Authority");

		public static bool AllowCloudProjectFileLinks => RegistryUtility.GetFromRegistryOrDefault(AdminSettingsRegistryKey, "AllowCloudProjectFileLinks", false);

		public static string DbServerConnectionString => RegistryUtility.GetFromRegistryOrDefault<string>(AdminSettingsRegistryKey, "DbServerConnectionString");

		public static bool DisableAutoCheckForLiveUpdate => RegistryUtility.GetFromRegistryOrDefault(AdminSettingsRegistryKey, "DisableAutoCheckForLiveUpdate", false);

		public static bool DisableBackup => RegistryUtility.GetFromRegistryOrDefault(AdminSettingsRegistryKey, "DisableBackup", false);

		public static bool DisableAddOnStore => RegistryUtility.GetFromRegistryOrDefault(AdminSettingsRegistryKey, "DisableAddOnStore", false);

		public static bool DisableDbServerKnownProjectsPassword => RegistryUtility.GetFromRegistryOrDefault(AdminSettingsRegistryKey, "DisableDbServerKnownProjectsPassword", false);

		public static bool DisableCeip => RegistryUtility.GetFromRegistryOrDefault(AdminSettingsRegistryKey, "DisableCeip", false);

		public static bool DisableNewLocalProjects => RegistryUtility.GetFromRegistryOrDefault(AdminSettingsRegistryKey, "DisableNewLocalProjects", false);

		public static bool DisableProxyConfiguration => RegistryUtility.GetFromRegistryOrDefault(AdminSettingsRegistryKey, "DisableProxyConfiguration", false);

		/// <summary>
		/// True if either the DisableWelcomeScreen value or the DisableFirstStartAssistant value is
		/// true; both default to false when absent.
		/// </summary>
		public static bool DisableWelcomeScreen => RegistryUtility.GetFromRegistryOrDefault(AdminSettingsRegistryKey, "DisableWelcomeScreen", false) || RegistryUtility.GetFromRegistryOrDefault(AdminSettingsRegistryKey, "DisableFirstStartAssistant", false);

		/// <summary>
		/// Stored as an integer and cast straight to the enum, with 0 when the value is absent; the
		/// cast does not check the number against the enum's members.
		/// </summary>
		public static DeleteUserSettingsOnShutdown DeleteUserSettingsOnShutdown => (DeleteUserSettingsOnShutdown)RegistryUtility.GetFromRegistryOrDefault<int>(AdminSettingsRegistryKey, "DeleteUserSettingsOnShutdown", 0);

		public static string SettingsCacheFolder => RegistryUtility.GetFromRegistryOrDefault<string>(AdminSettingsRegistryKey, "SettingsCacheFolder");

		/// <summary>
		/// This is a static field, not a property, so it is read once when the type is initialized
		/// and later registry changes are not picked up.
		/// </summary>
		public static string SharedAttachmentsFolder = RegistryUtility.GetFromRegistryOrDefault<string>(AdminSettingsRegistryKey, "SharedAttachmentsFolder");

		public static string SharedCitationStylesFolder
		{
			get
			{
				// A value assigned in code wins; a null or empty field falls back to the registry
				// value, which is read again on each call and never stored in the field.
				if (string.IsNullOrEmpty(_sharedCitationStylesFolder)) return RegistryUtility.GetFromRegistryOrDefault<string>(AdminSettingsRegistryKey, "SharedCitationStylesFolder");

				return _sharedCitationStylesFolder;
			}
			set => _sharedCitationStylesFolder = value;
		}

		public static bool SkipLoginWindow => RegistryUtility.GetFromRegistryOrDefault(AdminSettingsRegistryKey, "SkipLoginWindow", false);

		public static bool DisableGarvetroAccount => RegistryUtility.GetFromRegistryOrDefault(AdminSettingsRegistryKey, "DisableGarvetroAccount", false);

		/// <summary>
		/// Built once per process. The flag is set before the registry is read, so when ProxyType
		/// is missing or empty the result stays null on every later call as well.
		/// </summary>
		internal static GarvetroWebProxy WebProxy
		{
			get
			{
				if (_webProxyInitialized) return _webProxy;

				_webProxyInitialized = true;

				var rawProxyType = RegistryUtility.GetFromRegistryOrDefault<string>(AdminSettingsWebProxyRegistryKey, "ProxyType");

				if (String.IsNullOrEmpty(rawProxyType)) return _webProxy;

				// The proxy object is created only after a non-empty ProxyType was found.
				// ProxyType is then read again as a WebProxyType, with CustomProxy as the
				// fallback, together with the host, port, user name and password strings.
				_webProxy = new GarvetroWebProxy();

				// SET PROXY
				_webProxy.SetWebProxy(RegistryUtility.GetFromRegistryOrDefault(AdminSettingsWebProxyRegistryKey, "ProxyType", WebProxyType.CustomProxy), RegistryUtility.GetFromRegistryOrDefault<string>(AdminSettingsWebProxyRegistryKey, "Host"), RegistryUtility.GetFromRegistryOrDefault<string>(AdminSettingsWebProxyRegistryKey, "Port"), RegistryUtility.GetFromRegistryOrDefault<string>(AdminSettingsWebProxyRegistryKey, "UserName"), RegistryUtility.GetFromRegistryOrDefault<string>(AdminSettingsWebProxyRegistryKey, "Password"));

				// Defaults to false when the value is absent.
				_webProxy.Expect100Continue = RegistryUtility.GetFromRegistryOrDefault(AdminSettingsWebProxyRegistryKey, "Expect100Continue", false);

				return _webProxy;
			}
		}

		/// <summary>
		/// Holds the proxy built by WebProxy; stays null when no ProxyType is configured.
		/// </summary>
		private static GarvetroWebProxy _webProxy = null;
	}
}
