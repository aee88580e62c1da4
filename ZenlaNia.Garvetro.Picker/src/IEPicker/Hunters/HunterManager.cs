using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using mshtml;
using ZenlaNia.Garvetro.IEPicker.Dialogs;

namespace ZenlaNia.Garvetro.IEPicker.Hunters
{
    /// <summary>
    /// Loads the site hunters (through the broker) and finds the one that knows a page; imports the
    /// references the active hunter offers.
    /// </summary>
    [ComVisible(false)]
    internal class HunterManager
    {
        #region Fields

        private Hunter _activeHunter;
        /// <summary>
        /// Shared by every HunterManager, so the hunters are loaded once per process.
        /// </summary>
        private static List<Hunter> _hunterList = new List<Hunter>();
        private static readonly object _lock = new object();

        #endregion

        #region Constructors

        internal HunterManager(Picker picker)
        {
            Picker = picker;
        }

        #endregion

        #region Properties

        private Picker Picker { get; set; }

        #endregion

        #region Methods

        internal void CheckSite(IHTMLWindow2 window)
        {
            if (!PickerSettings.EnableHunter)
                return;

            try
            {
                lock (_lock)
                {
                    // Loaded on the first checked page; without any script the list stays empty
                    // and loading is retried on later pages.
                    if (_hunterList.Count == 0)
                        InitHunters(window);

                    // Sorted by descending priority: the first enabled hunter that identifies the
                    // page wins.
                    foreach (Hunter hunter in _hunterList)
                    {
                        if (hunter.Enabled && hunter.Identify(window, true))
                        {
                            _activeHunter = hunter;
                            PickerEngine.Trace("Active Hunter: " + hunter.Name, nameof(CheckSite));
                            return;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                PickerEngine.Trace(ex, nameof(CheckSite));
            }
        }

        private static void InitHunters(IHTMLWindow2 window)
        {
            foreach (string script in PickerBroker.GetHunters())
            {
                try
                {
                    _hunterList.Add(new Hunter(script, window));
                }
                catch (Exception ex)
                {
                    PickerEngine.Trace(ex, nameof(InitHunters));
                }
            }
            _hunterList.Sort((hunterA, hunterB) => hunterB.Priority.CompareTo(hunterA.Priority));
        }

        internal void ShowPreview(HTMLDocument doc)
        {
            try
            {
                // The hunter object is the one the page's script holds, so the page must have run
                // a hunter's script (CheckSite).
                var window = ((DispHTMLDocument)doc).parentWindow;
                object hunterScript = window.document.Script;
                object hunterScriptObject = hunterScript.GetType().InvokeMember("getHunter", BindingFlags.InvokeMethod, null, hunterScript, null);
                string hunterScriptId = (string)hunterScriptObject.GetType().InvokeMember("id", BindingFlags.GetProperty, null, hunterScriptObject, null);

                lock (_lock)
                {
                    foreach (Hunter hunter in _hunterList)
                    {
                        if (hunterScriptId == hunter.Id)
                        {
                            _activeHunter = hunter;
                            break;
                        }
                    }
                }
                if (_activeHunter == null)
                    return;

                List<HunterReference> records = _activeHunter.Scan(hunterScriptObject);
                if (records.Count == 0)
                    return;

                // A single record is imported without the selection dialog.
                if (records.Count == 1)
                {
                    records[0].Checked = true;
                }
                else
                {
                    using (var importDialog = new ImportDialog())
                    {
                        importDialog.HunterReference = records;
                        if (importDialog.ShowDialog(Picker.Window) != DialogResult.OK)
                            return;
                    }
                }

                string exportString = _activeHunter.Send(hunterScriptObject);
                if (!string.IsNullOrEmpty(exportString) && GarvetroBridge.SendHunterImport(exportString))
                    PickerEngine.ShowImportSuccessMsgBox(Picker.Window);
            }
            catch (Exception ex)
            {
                PickerEngine.Trace(ex, nameof(ShowPreview));
            }
        }

        #endregion
    }
}
