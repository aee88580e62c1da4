/*
 * Orders backup files oldest first by a timestamp read from the end of each file name, and hands
 * out one shared instance through Default.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace ZenlaNia.Garvetro.BackupWorker
{
    class BackupFileComparer : IComparer<FileInfo>
    {
        #region Static Properties

        static BackupFileComparer _default;

        public static BackupFileComparer Default
        {
            get
            {
                // Created on first access and reused after that.
                if (_default == null)
                    _default = new BackupFileComparer();
                return _default;
            }
        }
        #endregion
        BackupFileComparer()
        {
        }

        public int Compare(FileInfo x, FileInfo y)
        {
            // Takes the 19 characters that end four before the end of the name, the length of the
            // parse pattern; a name under 23 characters makes Substring throw.
            string backup1 = x.Name.Substring(x.Name.Length - 23, 19);
            string backup2 = y.Name.Substring(y.Name.Length - 23, 19);

            DateTime backup1Time, backup2Time;
            bool succeedBackup1 = DateTime.TryParseExact(backup1, "yyyy-MM-dd HH-mm-ss", DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None, out backup1Time);
            bool succeedBackup2 = DateTime.TryParseExact(backup2, "yyyy-MM-dd HH-mm-ss", DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None, out backup2Time);

            // A file whose stamp parses sorts before one whose stamp does not.
            if (succeedBackup1)
            {
                if (succeedBackup2)
                    return backup1Time.CompareTo(backup2Time);
                else
                    return -1;
            }
            else
                return 1;
        }
    }
}
