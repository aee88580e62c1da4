/*
 * Exposes a COM-visible object whose public methods let a caller request a fetch by identifier or
 * ask for the context or hunter-import menu. Each of these methods only raises a matching internal
 * event, which host code subscribes to. Attach runs the bundled picker script in a given window
 * and traces any exception instead of letting it escape.
 */
using System;
using System.Diagnostics;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.CSharp.RuntimeBinder;
using ZenlaNia.Garvetro.IEPicker.Hunters.Javascript;

namespace ZenlaNia.Garvetro.IEPicker
{
    /// <summary>
    /// No class interface is generated, so COM clients reach the public members only through
    /// late-bound dispatch.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Garvetro Picker for Internet Explorer (JSBridge)")]
    [Guid("609D670F-B735-4da7-AC6D-F3BD358E325A")]
    public class JSBridge
    {
        internal event EventHandler ShowContextMenuCalled;
        private void OnShowContextMenuCalled()
        {
            // Events are raised with a null sender, and the menu events also pass null arguments,
            // so handlers must not rely on either.
            ShowContextMenuCalled?.Invoke(null, null);
        }

        internal event EventHandler ShowHunterImportMenuCalled;
        private void OnShowHunterImportMenuCalled()
        {
            ShowHunterImportMenuCalled?.Invoke(null, null);
        }

        internal event EventHandler<string> FetchRequestCalled;
        private void OnFetchRequestCalled(string identifier)
        {
            FetchRequestCalled?.Invoke(null, identifier);
        }

        #region Properties
        public string Version => PickerEngine.VersionDisplayString;
        #endregion

        #region Methods
        public void Fetch(string identifier)
        {
            OnFetchRequestCalled(identifier);
        }

        public void ShowContextMenu()
        {
            OnShowContextMenuCalled();
        }

        public void ShowHunterImportMenu()
        {
            OnShowHunterImportMenuCalled();
        }

        /// <summary>
        /// Internal method to inject the picker script into the HTML window
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        internal static void Attach(JSBridge bridge, dynamic window)
        {
            try
            {
                // A null bridge or window returns without running the script.
                if (bridge == null || window == null)
                    return;

                window.execScript(HunterResources.garvetroPicker, "javascript");
            }
            catch (Exception ex)
            {
                // HandleProcessCorruptedStateExceptions lets this catch also receive
                // corrupted-state exceptions from the COM call, which are traced rather than
                // rethrown.
                PickerEngine.Trace(ex, nameof(Attach));
            }
        }
        #endregion
    }
}
