/*
 * Loads one table or one saved view from a database file, whose path is Query, into a DataTable
 * that Fetch wraps in a DataTableFetchResultSet. The file import property supplies the mode, table
 * or view, and the target name as its first two arguments. Fetch builds the table only while none
 * is cached, so later calls reuse it, and Dispose releases it. The static GetViews and
 * GetTableNames list what a file offers; they log failures instead of throwing and return whatever
 * names were read.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using ZenlaNia.Controls;
using System.Runtime.CompilerServices;
using Gibraltar.Agent;

namespace ZenlaNia.Garvetro.DataExchange
{
    public sealed class AccessFetcher : Fetcher
    {
        #region Fields and Constructor

        /// <summary>
        /// Null until a load succeeds; also stays null when the named view is not found or loading
        /// throws.
        /// </summary>
        DataTable _dataTable;

        public AccessFetcher(Transformer transformer)
        {
            this.Transformer = transformer;
        }

        #endregion

        #region private Properties

        /// <summary>
        /// Args[0] is cast to the import mode; the cast throws if DataExchangeProperty is not a
        /// FileImportDataExchangeProperty.
        /// </summary>
        private AccessImportType ImportType { get { return (AccessImportType)((FileImportDataExchangeProperty)DataExchangeProperty).Args[0]; } }

        /// <summary>
        /// Args[1] is the table or view name; the "as string" cast yields null for a value of any
        /// other type.
        /// </summary>
        private string TargetName { get { return ((FileImportDataExchangeProperty)DataExchangeProperty).Args[1] as string; } }

        #endregion

        #region private Methods

        private void CreateTable()
        {
            string connectionString = "Provider=Microsoft.Jet.OLEDB.4.0; Data Source=" + Query + "; User ID=Admin; Password=";

            OleDbDataAdapter objAdapter = null;

            try
            {
                // A mode other than Table or View loads nothing, so _dataTable stays null.
                if (ImportType == AccessImportType.Table)
                {
                    using (OleDbConnection objConnection = new OleDbConnection(connectionString))
                    {
                        objConnection.Open();

                        // Removing "]" keeps the name from closing the bracketed identifier early;
                        // for example "a]b" becomes [ab].
                        using (OleDbCommand objCommand = new OleDbCommand("select * FROM [" + TargetName.Replace("]", string.Empty) + "]", objConnection))
                        {
                            objAdapter = new OleDbDataAdapter(objCommand);

                            _dataTable = new DataTable();

                            objAdapter.Fill(_dataTable);
                        }
                    }
                }
                else if (ImportType == AccessImportType.View)
                {
                    string viewQuery = string.Empty;
                    using (OleDbConnection objConnection = new OleDbConnection(connectionString))
                    {
                        objConnection.Open();
                        DataTableReader objReader = null;
                        // In the OLE DB views schema rowset, column 2 holds the view name and
                        // column 3 its SQL definition.
                        using (objReader = objConnection.GetOleDbSchemaTable(OleDbSchemaGuid.Views, null).CreateDataReader())
                        {
                            while (objReader.Read())
                            {
                                // Exact, case-sensitive comparison; the first matching view ends
                                // the search.
                                if (TargetName == objReader[2].ToString())
                                {
                                    viewQuery = objReader[3].ToString();
                                    break;
                                }
                            }
                        }

                        // No matching view leaves viewQuery empty, so nothing is loaded and
                        // _dataTable stays null.
                        if (viewQuery.Length > 0)
                        {
                            // The view's stored definition is run as an ordinary query on the same
                            // open connection.
                            using (OleDbCommand objCommand = new OleDbCommand(viewQuery, objConnection))
                            {
                                objAdapter = new OleDbDataAdapter(objCommand);

                                _dataTable = new DataTable();

                                objAdapter.Fill(_dataTable);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and rethrown, and leave _dataTable null.
                Log.Warning(ex, string.Empty, ex.Message);
                _dataTable = null;
                throw;
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// The cached table is released only on explicit disposal, before the base class does its
        /// own cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_dataTable != null) _dataTable.Dispose();
            }

            base.Dispose(disposing);
        }

        public override IFetchResultSet Fetch()
        {
            // Loads only while nothing is cached; after a failed load or a missing view the next
            // call tries again.
            if (_dataTable == null) CreateTable();

            return new DataTableFetchResultSet(_dataTable);
        }

        /// <summary>
        /// Returns the view names in schema order; on any error it logs a warning and returns the
        /// names read so far, possibly none.
        /// </summary>
        public static List<string> GetViews(string fileName)
        {
            string connectionString = "Provider=Microsoft.Jet.OLEDB.4.0; Data Source=" + fileName + "; User ID=Admin; Password=";
            var views = new List<string>();

            try
            {
                using (OleDbConnection objConnection = new OleDbConnection(connectionString))
                {
                    objConnection.Open();
                    using (DataTableReader objReader = objConnection.GetOleDbSchemaTable(OleDbSchemaGuid.Views, null).CreateDataReader())
                    {
                        while (objReader.Read())
                        {
                            views.Add(objReader[2].ToString());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Warning(ex, string.Empty, ex.Message);
            }

            return views;
        }

        /// <summary>
        /// Returns user table names; on any error it logs a warning and returns the names collected
        /// so far.
        /// </summary>
        public static List<string> GetTableNames(string fileName)
        {
            string connectionString = "Provider=Microsoft.Jet.OLEDB.4.0; Data Source=" + fileName + "; User ID=Admin; Password=";
            DataTableReader objReader = null;
            var tableNames = new List<string>();

            try
            {
                using (OleDbConnection objConnection = new OleDbConnection(connectionString))
                {
                    objConnection.Open();
                    // The Tables schema restrictions are catalog, schema, table name and table
                    // type; setting only the type to "TABLE" keeps views and system tables out.
                    object[] restrictions = new object[4];
                    restrictions[3] = "TABLE";

                    using (objReader = objConnection.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, restrictions).CreateDataReader())
                    {
                        while (objReader.Read())
                        {
                            tableNames.Add(objReader["TABLE_NAME"].ToString());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Warning(ex, string.Empty, ex.Message);
            }
            finally
            {
                if (objReader != null && !objReader.IsClosed)
                    objReader.Close();
            }
            return tableNames;
        }

        #endregion
    }
}
