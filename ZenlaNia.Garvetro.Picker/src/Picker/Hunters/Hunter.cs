/*
 * Wraps one site-specific JavaScript hunter that runs inside an Internet Explorer window, and
 * talks to it only through late-bound COM calls. Load puts the shared HunterResources scripts
 * before the hunter source, runs the result in the window and reads the metadata properties from
 * the object that getHunter returns. Identify runs that script again on a page, asks it how many
 * references it sees and may add a status icon; Validate gates this by browser and version limits
 * and caches its verdict. Scan fills the record list from the page, and Send must follow it,
 * because Send reads the Checked flags on that same list to build the import text.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using mshtml;
using ZenlaNia.Garvetro.Picker.Hunters.Javascript;
using ZenlaNia.Garvetro.Picker.Properties;

namespace ZenlaNia.Garvetro.Picker.Hunters
{
	internal class Hunter
	{
		#region Fields

		private bool            _enabled = true;
		/// <summary>
		/// Holds the records from the last Scan. Scan returns this same list instance to callers,
		/// so the Checked flags they set are what Send reads.
		/// </summary>
		private List<HunterReference> _records = new List<HunterReference>();
		private string          _importFormat = string.Empty;
		/// <summary>
		/// Three-state validity cache: -1 means not yet checked, 0 invalid and 1 valid. Load resets
		/// it to -1 and sets 0 when reading the script fails; Validate fills in 1 or 0.
		/// </summary>
		private int             _isValid = -1;

		#endregion

		#region Constructors

		/// <summary>
		/// A bad script does not make the constructor throw, because Load catches every failure and
		/// only marks the hunter invalid.
		/// </summary>
		internal Hunter(string hunterScript, IHTMLWindow2 htmlWindow2)
		{
			Load(hunterScript, htmlWindow2);
		}

		private string _fileName;
		private object _hunterObj;
		private string _name;
		private string _id;
		private string _script;
		private string _minVersion;
		private string _maxVersion;
		private string _supportedBrowser;
		private string _version;
		private int    _priority;
		private int    _referencesCount;
		#endregion

		#region Properties

		internal bool Enabled => _enabled;

		internal string FileName { get; set; }

		internal string Id => _id;

		internal string Name => _name;

		internal int Priority => _priority;

		internal int ReferencesCount
		{
			get { return _referencesCount; }
			set { _referencesCount = value; }
		}

		public bool ReloadPending { get; set; }

		internal string Version => _version;

		#endregion

		#region Methods

		/// <summary>
		/// Passes the raw record text through the script's cleanUp function. If the call fails,
		/// including when it returns null, the failure is traced and the input comes back
		/// unchanged.
		/// </summary>
		internal string CleanUp(string recordText)
		{
			string result = recordText;
			try
			{
				return (_hunterObj.GetType().InvokeMember("cleanUp", BindingFlags.InvokeMethod, null, _hunterObj, new object[] { recordText })).ToString();
			}
			catch(Exception ex)
			{
				PickerEngine.Trace(ex);
			}
			return result;
		}

		/// <summary>
		/// Fetches the body at url as text. A blank or whitespace-only url, or any request failure,
		/// gives string.Empty, so one bad link in Send only leaves its own slot empty.
		/// </summary>
		private string Download(string url)
		{
			try
			{
				if(url.Trim().Length == 0)
				{
					return string.Empty;
				}
				
				HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
				using(var streamReader = new StreamReader(httpWebRequest.GetResponse().GetResponseStream()))
				{
					return streamReader.ReadToEnd();
				}
			}
			catch(Exception ex)
			{
				PickerEngine.Trace(ex);
			}
			return string.Empty;
		}

		private void Load(string hunterScript, IHTMLWindow2 htmlWindow2)
		{
			try
			{
				_isValid = -1;
				// Order matters here. The shared hunter and reference scripts come first so the
				// site script can use what they define, and the combined text is kept in _script
				// so Identify can run it again.
				_script = HunterResources.Hunter;
				_script += HunterResources.References;
				_script += hunterScript;

				htmlWindow2.execScript(_script, "javascript");

				object documentScript = htmlWindow2.document.Script;
				// Each property read is cast directly. A missing or wrongly typed property throws,
				// which lands in the catch and marks the hunter invalid, while the values read
				// before it are kept.
				_hunterObj = documentScript.GetType().InvokeMember("getHunter", BindingFlags.InvokeMethod, null, documentScript, null);
				_version = (string)_hunterObj.GetType().InvokeMember("version", BindingFlags.GetProperty, null, _hunterObj, null);
				_minVersion = (string)_hunterObj.GetType().InvokeMember("iePickerMinVersion", BindingFlags.GetProperty, null, _hunterObj, null);
				_maxVersion = (string)_hunterObj.GetType().InvokeMember("iePickerMaxVersion", BindingFlags.GetProperty, null, _hunterObj, null);
				_supportedBrowser = (string)_hunterObj.GetType().InvokeMember("supportedBrowser", BindingFlags.GetProperty, null, _hunterObj, null);
				_name = (string)_hunterObj.GetType().InvokeMember("name", BindingFlags.GetProperty, null, _hunterObj, null);
				_importFormat = (string)_hunterObj.GetType().InvokeMember("importFormat", BindingFlags.GetProperty, null, _hunterObj, null);
				_id = (string)_hunterObj.GetType().InvokeMember("id", BindingFlags.GetProperty, null, _hunterObj, null);
				_priority = (int)_hunterObj.GetType().InvokeMember("priority", BindingFlags.GetProperty, null, _hunterObj, null);
				_enabled = (bool)_hunterObj.GetType().InvokeMember("enabled", BindingFlags.GetProperty, null, _hunterObj, null);
				FileName = Path.Combine(HunterManager.HunterFolder, (string)_hunterObj.GetType().InvokeMember("fileName", BindingFlags.GetProperty, null, _hunterObj, null));
			}
			catch
			{
				_isValid = 0;
			}
		}

		/// <summary>
		/// Returns whether the current page has references for this hunter. A pending reload first
		/// re-reads FileName. With showStatusbar false the result is simply count &gt; 0. Otherwise
		/// it is true only when references exist and the HTML menu setting is on, and in that case
		/// the icon script is added with the count and two localized texts. ReferencesCount is
		/// updated either way.
		/// </summary>
		internal bool Identify(IHTMLWindow2 htmlWindow2, bool showStatusbar = true)
		{
			if (ReloadPending)
			{
				ReloadPending = false;
				Load(File.ReadAllText(FileName), htmlWindow2);
			}
			if (Validate() == false)
			{
				return false;
			}

			// The script runs again in this window so that _hunterObj refers to the hunter object
			// in this window's script context.
			htmlWindow2.execScript(_script, "javascript");
			object hunterScript = htmlWindow2.document.Script;
			_hunterObj = hunterScript.GetType().InvokeMember("getHunter", BindingFlags.InvokeMethod, null, hunterScript, null);
			_referencesCount = (int)_hunterObj.GetType().InvokeMember("identify", BindingFlags.InvokeMethod, null, _hunterObj, null);
			if (showStatusbar == false)
			{
				return (_referencesCount > 0);
			}
			if (_referencesCount > 0 && UserSettings.ShowHunterHtmlMenu)
			{
				htmlWindow2.execScript(HunterResources.HunterIcon, "javascript");
				hunterScript = htmlWindow2.document.Script;
				hunterScript.GetType().InvokeMember("initHunterIcon", BindingFlags.InvokeMethod, null, hunterScript, new object[] { _referencesCount.ToString(), Resources.HunterStatusbarText1, Resources.HunterStatusbarText2 });
				return true;
			}
			return false;
		}

		/// <summary>
		/// Clears _records and refills it from the script's scan result by index, from 0 to count -
		/// 1. On failure, the records added so far are kept and returned.
		/// </summary>
		internal List<HunterReference> Scan(object hunterScriptObject)
		{
			try
			{
				_records.Clear();

				var results = hunterScriptObject.GetType().InvokeMember("scan", BindingFlags.InvokeMethod, null, hunterScriptObject, null);
				int count = (int)results.GetType().InvokeMember("count", BindingFlags.InvokeMethod, null, results, null);

				for(int i = 0; i < count; i++)
				{
					_records.Add(HunterReference.Create(results.GetType().InvokeMember("getReference", BindingFlags.InvokeMethod, null, results, new object[] { i })));
				}

				Marshal.ReleaseComObject(results);
			}
			catch(Exception ex)
			{
				PickerEngine.Trace(ex);
			}
			return _records;
		}

		/// <summary>
		/// Builds the import text from the checked records. Ids are joined with newlines: checked
		/// ids a and c give "a\nc" once the trailing newline is removed. With no checked record the
		/// string is empty, so Remove throws and the catch yields string.Empty. The finally block
		/// releases the script object on every path.
		/// </summary>
		internal string Send(object hunterScriptObject)
		{
			try
			{
				string importStrings = string.Empty;
				foreach(HunterReference record in _records)
				{
					if(record.Checked)
					{
						importStrings += record.Id + "\n";
					}
				}

				importStrings = importStrings.Remove(importStrings.Length - 1);

				string recordText = (string)hunterScriptObject.GetType().InvokeMember("send", BindingFlags.InvokeMethod, null, hunterScriptObject, new object[] { importStrings });

				if(recordText.StartsWith("StartDownload:"))
				{
					var sb = new StringBuilder();

					// Splitting at each line that starts with the marker yields an empty first
					// piece, which Download turns into an empty string, so the text begins with a
					// line break. Every piece is followed by \r\n.
					foreach(string url in Regex.Split(recordText, "^StartDownload:", RegexOptions.Multiline))
					{
						sb.Append(Download(url));
						sb.Append("\r\n");
					}

					recordText = sb.ToString();
				}

				recordText = CleanUp(recordText);

				if(string.IsNullOrEmpty(recordText) == false)
				{
					var sb = new StringBuilder();
					// Non-empty text gets a first line naming the hunter's import format, such as
					// "ImportFormat: X", followed by the cleaned records.
					sb.AppendLine("ImportFormat: " + _importFormat);
					sb.Append(recordText);
					return sb.ToString();
				}

				PickerEngine.Trace("Hunter.send: recordText is Empty");
			}
			catch(Exception ex)
			{
				PickerEngine.Trace(ex);
			}
			finally
			{
				try
				{
					if(hunterScriptObject != null)
					{
						Marshal.ReleaseComObject(hunterScriptObject);
					}
				}
				catch(Exception ex)
				{
					PickerEngine.Trace(ex);
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// Accepts the hunter when no supported browser list is given or the list contains "IE",
		/// and the picker version, parsed as an integer, lies within the optional minimum and
		/// maximum. For example, a minimum of 510 against a picker version of 500 rejects it. The
		/// result is cached only when the hunter has a name; a parse failure returns false without
		/// caching.
		/// </summary>
		private bool Validate()
		{
			try
			{
				if(_isValid != -1)
				{
					return _isValid == 1;
				}

				bool result = true;

				if(string.IsNullOrEmpty(_supportedBrowser) == false && _supportedBrowser.IndexOf("IE") == -1)
				{
					result = false;
				}
				else if(string.IsNullOrEmpty(_minVersion) == false && Convert.ToInt32(_minVersion) > Convert.ToInt32(PickerEngine.VersionString))
				{
					result = false;
				}
				else if(string.IsNullOrEmpty(_maxVersion) == false && Convert.ToInt32(_maxVersion) < Convert.ToInt32(PickerEngine.VersionString))
				{
					result = false;
				}
				else
				{
					result = true;
				}

				if (string.IsNullOrEmpty(_name) == false)
				{
					// Convert.ToInt16 maps true to 1 and false to 0, which are the cache values
					// checked above.
					_isValid = Convert.ToInt16(result);
				}              

				return result;
			}
			catch {}

			return false;
		}

		#endregion
	}
}
