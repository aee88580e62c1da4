using System;
using System.Collections.Generic;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Shell;
using Gibraltar.Agent;

namespace ZenlaNia.Garvetro.Shell
{
		/// <summary>
		/// Plain state holder for one open operation; nothing here is synchronized, so concurrent
		/// writers must coordinate outside this class.
		/// </summary>
		internal class OpenDesktopProjectConfiguration
		{
			
			///<summary>The <see cref="Project"/> that was opened. Can be null if it could not be opened.</summary>
			public Project Project { get; set; }
			
			///<summary>The <see cref="DesktopProjectConfiguration"/> for the opened project.</summary>
			public DesktopProjectConfiguration DesktopProjectConfiguration { get; set; }
			
			///<summary>The path of the Garvetro 5 project file (.ctv5).</summary>
			public string C5ProjectFilePath { get; set; }
			
			///<summary>The last error that occurred while the project was opened or repaired or saved. Rethrown later if user wants to report a bug.</summary>
			public Exception LastError
			{
				get { return _lastError; }
				set
				{
					// Null clears the stored error without logging, so resetting after a handled
					// failure leaves no spurious log entry.
					if (value != null)
					{
						// because of ctv5 shell restructuring, we don't leave the normal call stack anymore...
						// ... therefore we need log this excetion in order to bring it later to the web reporter "chain"
						Log.Error(value, string.Empty, "OpenDesktopProjectConfiguration.LastError is set", null, new object[0]);
					}
					
					// Assigned after logging, so the getter returns the new exception even if
					// nothing else records it; a second non-null set replaces the first but both
					// are logged.
					_lastError = value;
				}
			}
			
			///<summary>Exceptions that occurred while the project was opened or repaired or saved. Used for bug report.</summary>
			public List<Exception> Errors
			{
				// Every read before any error is added still allocates an empty list, which then
				// stays for the object's lifetime.
				get
				{
					// Created lazily on first read, so the getter never returns null and callers
					// may add to it directly; only this getter assigns the list, and there is no
					// setter to replace it.
					if (_errors == null)
					{
						_errors = new List<Exception>();
					}
					
					return _errors;
				}
			}
			
			///<summary>True if the project has been checked and some inconsistencies were found.</summary>
			public bool? InconsistenciesFound { get; set; }
			///<summary>True if the inconsistencies have been repaired.</summary>
			public bool? InconsistenciesRepaired { get; set; }
			
			///<summary>The total number of inconsistencies fixes.</summary>
			public int InconsistenciesRepairCounter { get; set; }
			
			///<summary>True if the project has been checked and some corruptions were found.</summary>
			public bool? CorruptionFound { get; set; }
			///<summary>True if the corruptions have been repaired.</summary>
			public bool? CorruptionRepaired { get; set; }
			
			///<summary>The total number of corruption fixes.</summary>
			public int CorruptionRepairCounter { get; set; }
			
			///<summary>The path of the copy (backup) of the original and unmodified Garvetro 5 project (.ctv5) file.</summary>
			public string BackupFilePath { get; set; }
			
			///<summary>Log entries that have been recorded while the project was checked for inconsistencies and corruptions.</summary>
			public string RepairLog { get; set; }
			
			///<summary>Every opened (startup or desktop) project gets a MainForm instance.</summary>
			public MainForm MainForm { get; set; }
			
			///<summary>Every opened (startup or desktop) project gets a <see cref="ProjectShell"/> instance.</summary>
			public ProjectShell ProjectShell { get; set; }
			
			///<summary>The last open <see cref="Exception"/> that might cause an async bug report in the very end.</summary>
			private Exception _lastError;
			///<summary>List with open <see cref="Exception">Errors</see> that might cause an async bug report in the very end.</summary>
			private List<Exception> _errors;
		}
}
