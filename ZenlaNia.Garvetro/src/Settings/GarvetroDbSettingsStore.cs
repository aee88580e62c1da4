/*
 * Holds a settings store's database connection and forgets it once disposed: the Connection setter
 * moves the Disposed subscription from the old connection to the new one, and the handler nulls
 * the field, so the getter then returns null.
 */
using System;
using System.Data.Common;

namespace ZenlaNia.Garvetro.Settings
{
    public abstract class GarvetroDbSettingsStore : GarvetroSettingsStore
    {
        #region Variables

        private DbConnection _connection;

        #endregion

        #region Properties

        public DbConnection Connection
        {
            get
            {
                return _connection;
            }
            set
            {
                // Setting the same connection again unsubscribes and resubscribes, so one handler
                // stays attached; null only clears the field.
                if (_connection != null) Observe(false);
                _connection = value;
                Observe(true);
            }
        }

        #endregion

        #region Methods

        private void Observe(bool start)
        {
            if (_connection == null) return;

            if (start)
                _connection.Disposed += Connection_Disposed;
            else
                _connection.Disposed -= Connection_Disposed;
        }

        private void Connection_Disposed(object sender, EventArgs e)
        {
            _connection = null;
        }

        #endregion
    }
}
