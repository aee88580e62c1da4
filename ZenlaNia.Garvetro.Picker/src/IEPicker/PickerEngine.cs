/*
 * Shared static services for the picker: a lazily created web service fetcher, the UI font, OS and
 * browser checks, version strings and identifier, clipboard copy, a confirmation box and trace
 * logging. Most values are computed on first access and cached in static fields for the life of
 * the process. The version chain runs Version, then VersionString, then Identifier, and reading
 * Version the first time also sets the identifier. Tracing writes only when
 * PickerSettings.EnableTrace is on. It appends to a file in local application data and swallows
 * any error, so logging never throws into the caller.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ZenlaNia.Garvetro.IEPicker.Properties;

namespace ZenlaNia.Garvetro.IEPicker
{
    [ComVisible(false)]
    internal class PickerEngine
    {
        #region Constants

        const string TRACEFILENAME = "Garvetro Picker Internet Explorer Protocol.txt";

        #endregion

        #region Static Fields

        static Fetcher _garvetroWebService;
        static Font _defaultFont;
        static string _identifier = null;
        /// <summary>
        /// In these nullable caches, null means the answer has not been worked out yet.
        /// </summary>
        static bool? _isArialUnicodeInstalled;
        static bool? _isIEInProtectedModeProcess;
        static bool? _isWin8;
        static bool _informationalVersionChecked;
        static Version _version;
        static string _versionString = null;
        static string _versionDisplayString;
        static string _traceFileName;

        #endregion

        #region Static Properties

        internal static Fetcher GarvetroWebService
        {
            get
            {
                if (_garvetroWebService == null)
                    _garvetroWebService = new Fetcher();

                return _garvetroWebService;
            }
        }

        public static Font DefaultFont
        {
            get
            {
                if (_defaultFont == null)
                {
                    // If the message box font is Tahoma, it is replaced by Arial Unicode Ms or by
                    // Arial. A new 9pt font is created when the family changed or the system size
                    // is below 9pt; otherwise the system font is reused. Example: Segoe UI 9pt
                    // keeps the system font, while Tahoma 8pt gives Arial 9pt or Arial Unicode Ms
                    // 9pt.
                    string fontFamilyName = SystemFonts.MessageBoxFont.FontFamily.Name;
                    if (fontFamilyName == "Tahoma")
                    {
                        // An undetermined answer (null) counts as not installed.
                        if (IsArialUnicodeInstalled ?? false)
                        {
                            fontFamilyName = "Arial Unicode Ms";
                        }
                        else
                        {
                            fontFamilyName = "Arial";
                        }
                    }
                    if (fontFamilyName != SystemFonts.MessageBoxFont.FontFamily.Name || SystemFonts.MessageBoxFont.SizeInPoints < 9f)
                    {
                        _defaultFont = new Font(fontFamilyName, 9f);
                    }
                    else
                    {
                        _defaultFont = SystemFonts.MessageBoxFont;
                    }
                }
                return _defaultFont;
            }
        }

        internal static string Identifier
        {
            get
            {
                if (string.IsNullOrEmpty(_identifier))
                {
                    // Prefixes "2" to the version string; for version 2012.9.25 this gives "2" +
                    // "20120925" as "220120925". The desktop's pipe server (PickerBridge) takes a
                    // client id that starts with "2" as this picker's and reads the version from
                    // the eight digits after it.
                    _identifier = "2" + VersionString;
                }
                return _identifier;
            }
        }

        public static bool? IsArialUnicodeInstalled
        {
            get
            {
                try
                {
                    if (!_isArialUnicodeInstalled.HasValue)
                    {
                        _isArialUnicodeInstalled = new bool?(IsFontFamilyInstalled("Arial Unicode MS"));
                        _isArialUnicodeInstalled = new bool?(true);
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while checking caches false, so the check is not repeated.
                    Trace(ex);
                    _isArialUnicodeInstalled = new bool?(false);
                }
                return _isArialUnicodeInstalled;
            }
        }

        internal static bool IEIsProtectedModeProcess
        {
            get
            {
                if (!_isIEInProtectedModeProcess.HasValue)
                {
                    Boolean result = false;
                    // Asks the native call once and caches the answer for the life of the process.
                    // A host without the browser's ieframe.dll is no protected-mode browser process.
                    try { NativeMethods.IEIsProtectedModeProcess(ref result); } catch (DllNotFoundException) { } catch (EntryPointNotFoundException) { }
                    // The answer stays false if the native call was unavailable.
                    _isIEInProtectedModeProcess = new bool?(result);
                }
                return _isIEInProtectedModeProcess.Value;
            }
        }

        internal static bool IsWindows8OrHigher
        {
            get
            {
                if (!_isWin8.HasValue)
                {
                    // Windows 8 reports version 6.2, so any version from 6.2 upward counts.
                    _isWin8 = new bool?(Environment.OSVersion.Version >= new Version(6, 2));
                }
                return _isWin8.Value;
            }
        }

        internal static Version Version
        {
            get
            {
                if (!_informationalVersionChecked)
                {
                    _informationalVersionChecked = true;
                    // Reads the first AssemblyInformationalVersionAttribute and parses it as a
                    // Version. The flag is set first, so a parse failure is not retried on later
                    // reads.
                    _version = new Version(((AssemblyInformationalVersionAttribute)Assembly.GetAssembly(typeof(PickerEngine)).GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), false)[0]).InformationalVersion);
                    // The flag is already set here, so the Version reads inside VersionString
                    // return the cached value instead of recursing.
                    _identifier = "2" + VersionString;
                }
                return _version;
            }
        }

        internal static string VersionString
        {
            get
            {
                if (string.IsNullOrEmpty(_versionString))
                {
                    // Minor and build are padded to two digits. Example: 2012.9.25 gives "2012" +
                    // "09" + "25" = "20120925".
                    _versionString += Version.Major;
                    _versionString += (Version.Minor > 9) ? Version.Minor.ToString() : "0" + Version.Minor.ToString();
                    _versionString += (Version.Build > 9) ? Version.Build.ToString() : "0" + Version.Build.ToString();
                }
                return _versionString;
            }
        }

        internal static string VersionDisplayString
        {
            get
            {
                if (string.IsNullOrEmpty(_versionDisplayString))
                {
                    // Same padding with dots. Example: 2012.9.25 gives "2012.09.25.".
                    _versionDisplayString += Version.Major + ".";
                    _versionDisplayString += (Version.Minor > 9) ? Version.Minor.ToString() + "." : "0" + Version.Minor.ToString() + ".";
                    _versionDisplayString += (Version.Build > 9) ? Version.Build.ToString() + "." : "0" + Version.Build.ToString() + ".";
                }
                return _versionDisplayString;
            }
        }
        #endregion

        #region Static Methods

        internal static void CopyToClipboard(string text)
        {
            try
            {
                // A failure is only traced; the caller gets no sign that the copy did not happen.
                Clipboard.SetText(text, TextDataFormat.UnicodeText);
            }
            catch (Exception ex)
            {
                Trace(ex);
            }
        }

        private static bool IsFontFamilyInstalled(string familyName)
        {
            try
            {
                // An empty name throws inside the try, so it is traced and the method returns
                // false.
                if (string.IsNullOrEmpty(familyName))
                    throw new ArgumentNullException("familyName");

                // Compares each installed family name ordinally, ignoring case.
                foreach (FontFamily fontFamily in new InstalledFontCollection().Families)
                    if (string.Compare(fontFamily.Name, familyName, StringComparison.OrdinalIgnoreCase) == 0)
                        return true;

            }
            catch (Exception ex)
            {
                Trace(ex);
            }
            return false;
        }

        internal static void ShowImportSuccessMsgBox(IWin32Window owner)
        {
            try
            {
                // The setting lets the confirmation be turned off. Any exception while showing the
                // box is swallowed.
                if (PickerSettings.ShowImportMsgBox)
                {
                    MessageBox.Show(owner, Resources.ReferenceSentToGarvetro, "Garvetro Picker", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch { }
        }

        /// <summary>
        /// CallerMemberName fills in the calling member. Each entry is a timestamp line, then
        /// "member: text", then a line break, written as three separate appends.
        /// </summary>
        internal static void Trace(string text, [CallerMemberName] string memberName = "")
        {
            try
            {
            if (!PickerSettings.EnableTrace)
                return;

            // The file path is worked out once, on the first trace made while tracing is enabled.
            if (string.IsNullOrWhiteSpace(_traceFileName))
            {
                string logFilesPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                _traceFileName = Path.Combine(logFilesPath, TRACEFILENAME);
            }
            File.AppendAllText(_traceFileName, DateTime.Now.ToString() + ":\r\n");
            File.AppendAllText(_traceFileName, memberName + ": " + text);
            File.AppendAllText(_traceFileName, "\r\n");
            }
            catch { }
        }

        /// <summary>
        /// Writes the same entry format as the string overload, with ex.ToString() as the text, so
        /// the exception type, message and stack trace are recorded.
        /// </summary>
        internal static void Trace(Exception ex, [CallerMemberName] string memberName = "")
        {
            try
            {
            if (!PickerSettings.EnableTrace)
                return;

            if (string.IsNullOrWhiteSpace(_traceFileName))
            {
                string logFilesPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                _traceFileName = Path.Combine(logFilesPath, TRACEFILENAME);
            }
            File.AppendAllText(_traceFileName, DateTime.Now.ToString() + ":\r\n");
            File.AppendAllText(_traceFileName, memberName + ": " + ex.ToString());
            File.AppendAllText(_traceFileName, "\r\n");
            }
            catch { }
        }
        #endregion
    }
}
