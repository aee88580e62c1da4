using System;
using System.Collections.Generic;

namespace ZenlaNia.Garvetro.Settings
{
    /// <summary>
    /// Carries the names of the properties written in one save so handlers can react only to those.
    /// </summary>
    public class SettingsSavedEventArgs : EventArgs
    {
        #region Properties

        public SettingsSavedEventArgs(IEnumerable<string> savedProperties)
        {
            SavedProperties = savedProperties;
        }

        /// <summary>
        /// A collection of property names that have been saved to the database.
        /// </summary>
        public IEnumerable<string> SavedProperties { get; private set; }

        #endregion

    }
}
