/*
 * Runs the helper IEPickerBroker.exe from the Garvetro Picker folder under the 32-bit Program
 * Files Internet Explorer directory. The helper registers the browser context-menu entry, supplies
 * hunter scripts and starts Garvetro. Each call starts the helper hidden, passes it one command
 * argument and blocks until it exits. Static fields cache results: the context-menu check runs at
 * most once per process, and the hunter list is reused while it is non-empty. CheckContextMenu and
 * GetHunters trace their errors instead of throwing them; RunGarvetro lets them propagate.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;

namespace ZenlaNia.Garvetro.IEPicker
{
    internal static class PickerBroker
    {
        #region Constants

        const string BrokerFileName =  "IEPickerBroker.exe";

        #endregion        
        #region Static Fields

        /// <summary>
        /// Set at the start of the check, so one attempt per process is made whether or not it
        /// succeeds.
        /// </summary>
        static bool _contextMenuChecked;
        /// <summary>
        /// Holds the full text of each hunter script, in the order the files were listed.
        /// </summary>
        static List<string> _hunters;

        #endregion

        #region Static Methods

        internal static void CheckContextMenu()
        {
            if(_contextMenuChecked)
                return;
            // Because this is set before the try, a helper failure or exception does not cause a
            // retry on later calls.
            _contextMenuChecked = true;
            try
            {
                // The combined path ends with a separator, which is why the file name is appended
                // below by plain concatenation.
                string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), @"Internet Explorer\Garvetro Picker\");
                string brokerPath = Path.Combine(path, BrokerFileName);
                // In a protected-mode process the helper is run without reading the registry.
                // Otherwise it runs only when the key is missing or its value differs from the
                // expected one.
                if (PickerEngine.IEIsProtectedModeProcess)
                {
                    PickerEngine.Trace("Run GarvetroIEPickerBroker Check ContextMenu");
                    using (var process = new Process())
                    {
                        process.StartInfo = new ProcessStartInfo { RedirectStandardOutput = true, UseShellExecute = false, FileName = path + BrokerFileName, Arguments = "AddContextMenu", CreateNoWindow = true, WindowStyle = ProcessWindowStyle.Hidden };
                        process.Start();
                        process.WaitForExit();
                    }
                }
                else
                {
                    // A null key means no context-menu entry is registered for the current user.
                    using (RegistryKey menuKey = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Internet Explorer\\MenuExt\\&Garvetro Picker..."))
                    {
                        if (menuKey == null)
                        {
                            PickerEngine.Trace("Context Menu nicht vorhanden");
                            PickerEngine.Trace("Start Helper:" + brokerPath);
                            using (var process = new Process())
                            {
                                process.StartInfo = new ProcessStartInfo { RedirectStandardOutput = true, UseShellExecute = false, FileName = path + BrokerFileName, Arguments = "AddContextMenu", CreateNoWindow = true, WindowStyle = ProcessWindowStyle.Hidden };
                                process.Start();
                                process.WaitForExit();
                            }
                        }
                        else
                        {
                            RegistryKey regKey = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Internet Explorer\\MenuExt\\&Garvetro Picker...");
                            string value = regKey.GetValue("") as string;
                            if (value != ("file://" + path + "ShowContextMenu.html"))
                            {
                                using (var process = new Process())
                                {
                                    process.StartInfo = new ProcessStartInfo { RedirectStandardOutput = true, UseShellExecute = false, FileName = path + BrokerFileName, Arguments = "AddContextMenu", CreateNoWindow = true, WindowStyle = ProcessWindowStyle.Hidden };
                                    process.Start();
                                    process.WaitForExit();
                                }
                            }
                            else
                            {
                                PickerEngine.Trace("Context Menu vorhanden");
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                PickerEngine.Trace(ex);
            }
        }

        internal static List<string> GetHunters()
        {
            // An empty list counts as not cached, so an empty or failed read is tried again on the
            // next call.
            if(_hunters!=null && _hunters.Count>0)
                return _hunters;
            // The list is replaced before the try. After an exception, callers receive whatever
            // scripts were read before the failure, which may be none.
            _hunters = new List<string>();
            try
            {
                string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), @"Internet Explorer\Garvetro Picker\");
                // The temp folder goes to the helper in quotes so that a path with spaces stays
                // one argument.
                string hunterPath = Path.Combine(Path.GetTempPath(), @"Garvetro Picker\Hunters");
			    var process = new Process {
                            StartInfo = new ProcessStartInfo {
                                                RedirectStandardOutput = true,
                                                UseShellExecute = false,
                                                FileName = path + BrokerFileName,
                                                Arguments = "GetHunters \"" + hunterPath + "\"",
                                                CreateNoWindow = true,
                                                WindowStyle = ProcessWindowStyle.Hidden
                                            }
                        };
                process.Start();
                process.WaitForExit();
                // If the temp folder is missing after the helper exits, the hunters folder under
                // common application data is used instead. If that folder is also missing,
                // GetFiles throws and the catch below handles it.
                if(!Directory.Exists(hunterPath))
                {
                    try
                    {
                        hunterPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"ZenlaNia Software\Garvetro Picker\Hunters\");
                    }catch{}
                }
                foreach (string filePath in Directory.GetFiles(hunterPath, "*.js"))
                {
                    // Each .js file becomes one list entry holding its whole text; the file name
                    // is not kept.
                    _hunters.Add(File.ReadAllText(filePath));
                }
            }
            catch(Exception ex)
            {
                PickerEngine.Trace(ex);
            }
            return _hunters;
        }

        /// <summary>
        /// Has no try/catch, so a missing helper or a failed start throws into the caller. The call
        /// blocks until the helper exits.
        /// </summary>
        internal static void RunGarvetro()
        {
                string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), @"Internet Explorer\Garvetro Picker\");
                PickerEngine.Trace("Run GarvetroIEPickerBroker RunGarvetro");
                using (var process = new Process())
                {
                    process.StartInfo = new ProcessStartInfo { RedirectStandardOutput = true, UseShellExecute = false, FileName = path + BrokerFileName, Arguments = "RunGarvetro", CreateNoWindow = true, WindowStyle = ProcessWindowStyle.Hidden };
                    process.Start();
                    process.WaitForExit();
                }            
        }
        #endregion
    }
}
