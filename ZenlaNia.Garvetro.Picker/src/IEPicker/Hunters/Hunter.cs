/*
 * Loads a page-matching script into an Internet Explorer window and talks to the JavaScript hunter
 * object it exposes through late-bound COM calls. The constructor runs the script once to read the
 * hunter's metadata. Identify then checks that metadata, runs the script again and counts matching
 * references. Scan turns the script's references into HunterReference items kept in _records, and
 * the caller sets their Checked flags. Send passes the checked ids back to the script and returns
 * the record text, prefixed by an import-format line.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using mshtml;

using ZenlaNia.Garvetro.IEPicker.Hunters.Javascript;

namespace ZenlaNia.Garvetro.IEPicker.Hunters
{
    /// <summary>
    /// One instance wraps one hunter script. Only Identify refreshes _hunterObj, and CleanUp uses
    /// whichever object was fetched last.
    /// </summary>
    [ComVisible(false)]
    class Hunter
    {
        #region Private Fields

        private string _fileName;
        private object _hunterObj;
        private string _name;
        private string _id;
        private string _script;
        private string _minVersion;
        private string _version;
        private bool _enabled = true;
        private List<HunterReference> _records = new List<HunterReference>();
        private string _importFormat = string.Empty;
        /// <summary>
        /// Holds three states: -1 means not yet checked, 0 means invalid (set when Load fails), and
        /// 1 means valid. Validate caches the result only when the script supplied a name.
        /// </summary>
        private int _isValid = -1;
        private int _priority = 0;
        /// <summary>
        /// Identify overwrites this with the script's identify() result; the setter lets callers
        /// replace it.
        /// </summary>
        private int _referencesCount = 0;
        #endregion //Private Fields

        #region Constructors

        /// <summary>
        /// Load catches its own failures, so a broken script gives an instance marked invalid
        /// instead of a constructor exception.
        /// </summary>
        internal Hunter(string hunterScript, IHTMLWindow2 htmlWindow2)
        {
            Load(hunterScript, htmlWindow2);
        } 
        #endregion //Constructors

        #region Internal Methods (9) 

        internal bool Enabled
        {
            get { return _enabled; }
        }

        internal string Id
        {
            get { return _id; }
        }

        internal string Name
        {
            get { return _name; }
        }

        internal int Priority
        {
            get
            {
                return _priority;
            }
        }

        internal int ReferencesCount
        {
            get { return _referencesCount; }
            set
            {
                _referencesCount = value;
            }
        }

        internal string Version
        {
            get
            {
                return _version;
            }
        }

        /// <summary>
        /// Any exception, including a missing cleanUp function, a null _hunterObj or a null result,
        /// falls back to the unchanged input text.
        /// </summary>
        internal string CleanUp(string recordText)
        {
            var orginalRecord = recordText;
            try
            {
                recordText = _hunterObj.GetType().InvokeMember("cleanUp", BindingFlags.InvokeMethod, null, _hunterObj, new object[] { recordText }).ToString();
            }
            catch { recordText = orginalRecord; }

            return recordText;
        }

        /// <summary>
        /// Returns false at once if Validate fails. Otherwise it runs the whole stored script again
        /// in this window, so _hunterObj belongs to the window being identified. Exceptions from
        /// execScript or from the int cast are not caught here. For example, a count of 3 with
        /// PickerSettings.EnableHunter off returns false and injects no icon.
        /// </summary>
        internal bool Identify(IHTMLWindow2 htmlWindow2, bool showStatusbar = true)
        {
            if (!Validate())
            {
                return false;
            }

            //Identify
            htmlWindow2.execScript(_script, "javascript");
            object script = htmlWindow2.document.Script;
            _hunterObj = script.GetType().InvokeMember("getHunter", BindingFlags.InvokeMethod, null, script, null);

            _referencesCount = (int)_hunterObj.GetType().InvokeMember("identify", BindingFlags.InvokeMethod,null, _hunterObj, null);

            // disable Statusbar injection for IframeHunters, because the Statusbar is added by the IframeHunter.
            if (!showStatusbar)
                return _referencesCount > 0;

            // The icon script receives the count as a string plus two resource texts.
            // initHunterIcon has to be called after execScript has defined it.
            if (_referencesCount > 0 && PickerSettings.EnableHunter)
            {
                htmlWindow2.execScript(HunterResources.HunterIcon, "javascript");
                script = htmlWindow2.document.Script;
                script.GetType().InvokeMember("initHunterIcon", BindingFlags.InvokeMethod, null, script, new object[] { _referencesCount.ToString(), ZenlaNia.Garvetro.IEPicker.Properties.Resources.HunterStatusbarText1, ZenlaNia.Garvetro.IEPicker.Properties.Resources.HunterStatusbarText2 });

                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// _records is cleared first, so an exception partway through leaves only the references
        /// added before it. HunterReference.Create returns null for a reference it cannot read, so
        /// the list may hold nulls.
        /// </summary>
        internal List<HunterReference> Scan(object hunterScriptObject)
        {
            try
            {
                _records.Clear();
                object refArray = hunterScriptObject.GetType().InvokeMember("scan", BindingFlags.InvokeMethod, null, hunterScriptObject, null);
                int refCount = (int)refArray.GetType().InvokeMember("count", BindingFlags.InvokeMethod, null, refArray, null);
                for (int i = 0; i < refCount; i++)
                {
                    _records.Add(HunterReference.Create(refArray.GetType().InvokeMember("getReference", BindingFlags.InvokeMethod, null, refArray, new object[] { i })));
                }
                Marshal.ReleaseComObject(refArray);
            }
            catch (Exception ex)
            {
                PickerEngine.Trace(ex, "Scan");                
            }
            return _records;
        }

        /// <summary>
        /// The caller must call Scan and set Checked beforehand, because only _records is read
        /// here.
        /// </summary>
        internal string Send(object hunterScriptObject)
        {
            try
            {
                string selectedReferences = string.Empty;
                foreach (HunterReference record in _records)
                {
                    if (record != null && record.Checked)
                    {
                        // With ids a and b checked, this builds "a\nb\n", and the Remove below
                        // trims it to "a\nb".
                        selectedReferences += record.Id + "\n";
                    }
                }

                // If nothing is checked, the string is empty and Remove(-1) throws. The catch then
                // traces it and Send returns an empty string.
                selectedReferences = selectedReferences.Remove(selectedReferences.Length - 1);
                string recordText = (string)hunterScriptObject.GetType().InvokeMember("send", BindingFlags.InvokeMethod, null, hunterScriptObject, new object[] { selectedReferences });

                // The result is treated as a list of URLs, not as record text. Splitting at each
                // line that starts with the prefix gives an empty first piece for the text before
                // the first match. Download returns nothing for that piece, so the output still
                // begins with "\r\n".
                if (recordText.StartsWith("StartDownload:"))
                {
                    var stringBuilder = new StringBuilder();

                    foreach (string id in Regex.Split(recordText, @"^StartDownload:", RegexOptions.Multiline))
                    {
                        stringBuilder.Append(Download(id));
                        stringBuilder.Append("\r\n");
                    }

                    recordText = stringBuilder.ToString();
                }

                // Runs on both downloaded and direct text, so the script's cleanUp sees the final
                // combined text.
                recordText = CleanUp(recordText);

                if (!string.IsNullOrEmpty(recordText))
                {
                    var stringBuilder = new StringBuilder();
                    // The first output line is "ImportFormat: " followed by the value read in
                    // Load, which is empty if the script did not set one.
                    stringBuilder.AppendLine("ImportFormat: " + _importFormat);
                    stringBuilder.Append(recordText);
                    return stringBuilder.ToString();
                }

                else
                    PickerEngine.Trace("Hunter.send: recordText is Empty", "Send");
            }
            catch (Exception ex)
            {
                PickerEngine.Trace(ex, "Send");
            }
            finally
            {
                // The passed script object is released on every path, including success. After
                // Send the caller may no longer be able to use it.
                try
                {
                    if (hunterScriptObject != null)
                    {
                        Marshal.ReleaseComObject(hunterScriptObject);
                    }
                }
                catch (Exception ex)
                {
                    PickerEngine.Trace(ex, "Send");
                }
            }
            
            return string.Empty; 
        }
        #endregion //Internal Methods

        #region Private Methods (3) 

        /// <summary>
        /// Accepts only absolute http or https URLs after trimming. Blank, malformed or
        /// other-scheme input returns an empty string. Network and read errors are traced and also
        /// return an empty string, so one failed URL does not stop the others.
        /// </summary>
        private string Download(string url)
        {
            try
            {
                if (url.Trim().Length == 0)
                {
                    return string.Empty;
                }


                Uri uri;
                if (!Uri.TryCreate(url.Trim(), UriKind.Absolute, out uri) ||
                    (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
                {
                    PickerEngine.Trace("Hunter.download: unsupported url", "Download");
                    return string.Empty;
                }

                var request = (HttpWebRequest)WebRequest.Create(uri);
                using (StreamReader reader = new StreamReader(request.GetResponse().GetResponseStream()))
                {
                    // StreamReader reads the whole body, detecting the encoding from a byte-order
                    // mark and otherwise using UTF-8.
                    return reader.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                PickerEngine.Trace(ex, "Download");
            }

            return string.Empty;
        }


        /// <summary>
        /// The script is the two shared resource scripts followed by the hunter's own code. The
        /// hunter code relies on them for getHunter and its helpers.
        /// </summary>
        private void Load(string hunterScript, IHTMLWindow2 htmlWindow2)
        {
            try
            {
                _script = HunterResources.Hunter;
                _script += HunterResources.References;
                // _script is kept because Identify runs it again in other windows.
                _script += hunterScript;

                htmlWindow2.execScript(_script, "javascript");
                object script = htmlWindow2.document.Script;

                // Each property read needs the exact type (string, int, bool). The first failure
                // sets _isValid to 0 and leaves the later fields at their defaults, so _enabled
                // stays true.
                _hunterObj = script.GetType().InvokeMember("getHunter", BindingFlags.InvokeMethod, null, script, null);
                _version = (string)_hunterObj.GetType().InvokeMember("version", BindingFlags.GetProperty, null, _hunterObj, null);
                _minVersion = (string)_hunterObj.GetType().InvokeMember("iePickerMinVersion", BindingFlags.GetProperty, null, _hunterObj, null);
                _name = (string)_hunterObj.GetType().InvokeMember("name", BindingFlags.GetProperty, null, _hunterObj, null);
                _importFormat = (string)_hunterObj.GetType().InvokeMember("importFormat", BindingFlags.GetProperty, null, _hunterObj, null);
                _id = (string)_hunterObj.GetType().InvokeMember("id", BindingFlags.GetProperty, null, _hunterObj, null);
                _priority = (int)_hunterObj.GetType().InvokeMember("priority", BindingFlags.GetProperty, null, _hunterObj, null);
                _enabled = (bool)_hunterObj.GetType().InvokeMember("enabled", BindingFlags.GetProperty, null, _hunterObj, null);
            }
            catch
            {
                _isValid = 0;
            } 
        }

        /// <summary>
        /// Both versions are parsed as integers. For example, minVersion "5" against an engine
        /// version "4" is invalid, while an empty minVersion passes. Non-numeric text throws,
        /// returns false and caches nothing.
        /// </summary>
        private bool Validate()
        {
            try
            {
                if (_isValid != -1)
                    return _isValid == 1 ? true : false;

                bool valid = true;

                //Minimal ieversion
                if (!string.IsNullOrEmpty(_minVersion) && Convert.ToInt32(_minVersion) > Convert.ToInt32(PickerEngine.VersionString))
                {
                    valid = false;
                }
                else
                    valid = true;

                //Name
                if (!string.IsNullOrEmpty(_name))
                {
                    // Convert.ToInt16 maps true to 1 and false to 0. Without a name the check is
                    // repeated on every call.
                    _isValid = Convert.ToInt16(valid);
                }

                return valid;
            }
            catch { }

            return false;
        }

        #endregion //Private Methods
    }

    /// <summary>
    /// Holds one scanned reference. Checked records the user's selection for Send, and Tag holds
    /// any caller data.
    /// </summary>
    [ComVisible(false)]
    public class HunterReference
    {
        #region Private Fields

        private string _id;
        private string _title;
        #endregion //Private Fields

        #region Constructors

        private HunterReference(string title, string id) 
        {
            _title = title;
            _id = id;
        } 
        #endregion //Constructors

        #region Internal Methods (4) 

        private bool _checked;
        internal bool Checked
        {
            get { return _checked; }
            set { _checked = value; }
        }

        private object _tag;
        internal string Id
        {
            get { return _id; }
        }


        internal string Title
        {
            get { return _title; }
        }

        internal object Tag
        {
            get { return _tag; }
            set { _tag = value; }
        }

        internal static HunterReference Create(string shortTitle, string id)
        {
            return  new HunterReference(shortTitle, id) ;
        }

        /// <summary>
        /// Reads the shortTitle and id properties through late binding. A missing property or a
        /// null value returns null instead of throwing.
        /// </summary>
        internal static HunterReference Create(object proxyObj)
        {
            try
            {
                var title = proxyObj.GetType().InvokeMember("shortTitle", BindingFlags.GetProperty, null, proxyObj, null).ToString();
                var id = proxyObj.GetType().InvokeMember("id", BindingFlags.GetProperty, null, proxyObj, null).ToString();
                return new HunterReference(title, id);
            }
            catch (Exception)
            {
            }

            return null;
        } 

        #endregion //Internal Methods
    }
}
