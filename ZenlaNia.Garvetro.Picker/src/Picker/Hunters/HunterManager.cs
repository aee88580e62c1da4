/*
 * Keeps one static list of hunters, ordered by priority and shared by every manager, and picks for
 * each browser window the hunter that recognises the current page. CheckSite loads the hunters
 * from the hunter folder the first time they are needed and makes the first enabled hunter that
 * identifies the page active. When the folder holds no scripts, a background thread requests all
 * hunters instead, and the list stays empty until a later call finds files. ShowPreview later
 * finds the page's hunter by id, scans its references and sends the chosen ones to the import,
 * directly for one reference or through a dialog for several.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using mshtml;
using ZenlaNia.Garvetro.Picker.Dialogs;
using ZenlaNia.Garvetro.Picker.Hunters.Javascript;
using ZenlaNia.Garvetro.Picker.Properties;
using SHDocVw;
using System.Text;


namespace ZenlaNia.Garvetro.Picker.Hunters
{
	internal class HunterManager
	{
		#region Fields

		/// <summary>
		/// Belongs to each manager instance, unlike the static list, so each picker keeps its own
		/// active hunter.
		/// </summary>
		private Hunter _activeHunter;
		private static List<Hunter> _hunterList = new List<Hunter>();
		private static string _hunterFolder;
		private static bool _hasAllHuntersDownloaded = false;
		/// <summary>
		/// Guards only against re-entering InitHunters. It is reset in the finally block, so it
		/// does not stop later calls from loading again.
		/// </summary>
		private static bool  _isInit = false;
		/// <summary>
		/// Set when the download thread starts and never reset in this class, so at most one
		/// download thread is started.
		/// </summary>
		private static bool _downloadingAllHunters = false;

		#endregion

		#region Constructors

		internal HunterManager(IEPicker picker)
		{
			Picker = picker;
		}

		#endregion

		#region Properties

		internal Hunter ActiveHunter => _activeHunter;

		private IEPicker Picker { get;  set; }

		/// <summary>
		///     Gets or sets the resources folder.
		/// </summary>
		internal static string HunterFolder
		{
			get
			{
				if( _hunterFolder == null )
				{
					_hunterFolder = Path.Combine(PickerEngine.ApplicationDataPath, @"ZenlaNia Software\Garvetro Picker\Hunters");
					PickerEngine.Trace("HunterFolder:" + _hunterFolder);
				}
				return _hunterFolder;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Stops early when hunters are limited to a running Garvetro and it is not running, and
		/// then clears the active hunter's count. It also stops when neither kind of menu is shown.
		/// If no hunter matches, _activeHunter keeps its previous value.
		/// </summary>
		internal void CheckSite(IHTMLWindow2 window)
		{
			if (UserSettings.ShowHunterMenuOnlyGarvetroIsRunning && !GarvetroEngine.GarvetroIsRunning)
			{
				if (_activeHunter!=null)
				{
					_activeHunter.ReferencesCount = 0;
				}
				return;
			}

			if(UserSettings.ShowHunterContextMenu == false && UserSettings.ShowHunterHtmlMenu == false)
			{
				return;
			}			

			if(_hunterList.Count == 0)
			{
				InitHunters(window);
			}

			try
			{
				foreach(Hunter hunter in _hunterList)
				{
					if(hunter.Enabled && hunter.Identify(window, true))
					{
						_activeHunter = hunter;
						PickerEngine.Trace("Active Hunter: " + hunter.Name);
						return;
					}
				}
			}
			catch(Exception ex)
			{
				PickerEngine.Trace(ex);
			}
		}

		/// <summary>
		/// The flag is set before the web service call, so this method does not retry even a failed
		/// download.
		/// </summary>
		private static void DownloadAllHunters()
		{
			if(_hasAllHuntersDownloaded == false)
			{
				_hasAllHuntersDownloaded = true;
				PickerEngine.GarvetroWebService.DownloadAllHunters();
			}
		}

		private void InitHunters(IHTMLWindow2 window)
		{
			if (_isInit)
			{
				return;
			}
			_isInit = true;
			try
			{
				PickerEngine.Trace("InitHunters");
				if(!Directory.Exists(HunterFolder))
				{
					Directory.CreateDirectory(HunterFolder);
				}

				// Hunter files are the .js files directly in the folder; subfolders are not
				// searched.
				string[] hunters = Directory.GetFiles(HunterFolder, "*.js");

				if (hunters.Length == 0)
				{
					if (_downloadingAllHunters)
					{
						return;
					}
					_downloadingAllHunters = true;
					var downloadHuntersThread = new Thread(DownloadAllHunters)
					{
						Name = "DownloadAllHuntersThread",
						IsBackground = true
					};
					downloadHuntersThread.Start();
					return;
				}

				var hunterIdList = new StringBuilder();

				foreach( string hunterFile in hunters )
				{
					try
					{
						// A script that fails inside Hunter's Load still yields an entry here,
						// which Validate later rejects. This catch covers file read errors.
						var hunter = new Hunter(File.ReadAllText(hunterFile), window);
						_hunterList.Add(hunter);
						// Builds the update query as id|version pairs, each ending in a semicolon:
						// two hunters give "a|2;b|5;".
						hunterIdList.Append(hunter.Id + "|" + hunter.Version + ";");
					}
					catch( Exception ex )
					{
						PickerEngine.Trace(ex);
					}
				}

				// Sorting by descending priority makes CheckSite try the higher-priority hunters
				// first.
				_hunterList.Sort(new HunterComparer());

				PickerEngine.Trace("StartHunterUpdateCheckThread");
				var hunterUpdateCheckThread = new Thread(() =>
				{
					if( !string.IsNullOrEmpty(UserSettings.LastCheckForNewHunterDate) )
					{
						// Builds today's key as the year followed by a two-digit month and day, so
						// month 3 and day 7 end in 0307. If it matches the stored key, the web
						// checks are skipped; an empty stored key always checks.
						string lastCheckForNewHunterDate = string.Format("{0}{1}{2}", DateTime.Now.Year, DateTime.Now.Month < 10 ? "0" + DateTime.Now.Month : DateTime.Now.Month.ToString(), DateTime.Now.Day < 10 ? "0" + DateTime.Now.Day : DateTime.Now.Day.ToString());
						if( UserSettings.LastCheckForNewHunterDate == lastCheckForNewHunterDate )
						{
							PickerEngine.Trace("No hunter update check");
							return;
						}
					}

					PickerEngine.GarvetroWebService.CheckForNewHunters(hunters.Length);
					PickerEngine.GarvetroWebService.CheckForHunterUpdates(hunterIdList.ToString());
				})
				{
					Name = "StartHunterUpdateCheckThread",
					IsBackground = true
				};
				hunterUpdateCheckThread.Start();
			}
			catch(Exception ex)
			{
				PickerEngine.Trace(ex);
			}
			finally
			{
				_isInit = false;
			}
		}

		/// <summary>
		/// No exception is caught here; the finally block only releases doc before any exception
		/// reaches the caller. If no hunter id matches, the previously active hunter does the scan
		/// instead.
		/// </summary>
		internal void ShowPreview(HTMLDocument doc)
		{
			try
			{
				var window = ((DispHTMLDocument)doc).parentWindow;
				object hunterScript = window.document.Script;
				object hunterScriptObject = hunterScript.GetType().InvokeMember("getHunter", BindingFlags.InvokeMethod, null, hunterScript, null);
				string hunterScriptId = (string)hunterScriptObject.GetType().InvokeMember("id", BindingFlags.GetProperty, null, hunterScriptObject, null);
				
				foreach(Hunter hunter in _hunterList)
				{
					if(hunterScriptId == hunter.Id)
					{
						_activeHunter = hunter;
						PickerEngine.Trace("Active hunter:" + hunter.Name);
						break;
					}
				}

				List<HunterReference> records = _activeHunter.Scan(hunterScriptObject);

				if (records.Count == 0)
				{
					return;
				}

				if(records.Count == 1)
				{
					// A single reference is checked and sent without asking the user.
					records[0].Checked = true;
					if(GarvetroEngine.SendHunterImport(_activeHunter.Send(hunterScriptObject)))
					{
						PickerEngine.ShowImportSuccessMsgBox(Picker.Window);
					}
				}
				else
				{
					using(var importDialog = new ImportDialog())
					{
						importDialog.HunterReference = records;

						if(importDialog.ShowDialog(Picker.Window) == DialogResult.OK)
						{
							string exportString = _activeHunter.Send(hunterScriptObject);
							if (!string.IsNullOrEmpty(exportString) &&
							    GarvetroEngine.SendHunterImport(exportString))
							{
								PickerEngine.ShowImportSuccessMsgBox(Picker.Window);
							}
						}
					}
				}
				Marshal.ReleaseComObject(hunterScript);
				Marshal.ReleaseComObject(hunterScriptObject);
			}
			finally
			{
				try
				{
					Marshal.ReleaseComObject(doc);
				}
				catch
				{
					//ignored
				}
			}
		}

		#endregion
	}

	internal class HunterComparer : IComparer<Hunter>
	{
		#region Methods

		/// <summary>
		/// Higher priority sorts first: priorities 5 and 2 compare as -1, which places 5 ahead.
		/// Equal priorities return 0, and List.Sort does not keep their original order.
		/// </summary>
		public int Compare(Hunter hunterA, Hunter hunterB)
		{
			if( hunterA.Priority > hunterB.Priority )
			{
				return -1;
			}
			if( hunterA.Priority == hunterB.Priority )
			{
				return 0;
			}

			return 1;
		}

		#endregion
	}
}
