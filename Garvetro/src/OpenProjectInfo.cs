/*
 * Carries the state of one project-open operation: the project and its file path, the errors met,
 * the inconsistency and corruption checks with their repair counts, a backup path, a repair log,
 * and the UI objects involved. It is a plain holder whose only logic is in LastError, which logs
 * each non-null value, and Errors, which creates its list on first use.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using ZenlaNia.Garvetro;
using Gibraltar.Agent;

namespace ZenlaNia.Garvetro.Shell
{
	internal class OpenProjectInfo
	{
        private Exception _lastError;
        private List<Exception> _errors;

		#region Properties (16)

        public Project Project { get; set; }
        public ProjectInfo ProjectInfo { get; set; }
		public string C3ProjectFilePath { get; set; }

		public Exception LastError
		{
            get { return _lastError; }
            set 
            { 
                // Only non-null values are logged, so clearing the error with null stores it
                // without a log entry.
                if (value != null)
                    Log.Error(string.Empty, "OpenProjectInfo.LastError is set", "The error is: {0}", value);
                _lastError = value; 
            }
		} 

		public List<Exception> Errors
        {
		    get
            {
                // The list is created on first read, so Errors never returns null and callers can
                // add to it at once.
                if (_errors == null)
                    _errors = new List<Exception>();
		        return _errors; 
            }
		}

		public bool? InconsistenciesFound { get; set; }
		public bool? InconsistenciesRepaired { get; set; }
		public int InconsistenciesRepairCounter { get; set; }
		public bool? CorruptionFound { get; set; }
		public bool? CorruptionRepaired { get; set; }
		public int CorruptionRepairCounter { get; set; }
		public string BackupFilePath { get; set; }
		public string RepairLog { get; set; }
		public MainForm MainForm { get; set; }
		public ProjectShell ProjectShell { get; set; }
		public CultureInfo UICulture { get; set; }

        #endregion Properties
	}
}
