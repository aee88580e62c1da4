/*
 * Reads one sheet of a spreadsheet file, whose path is Query, into a DataTable through
 * ExcelFetcher and returns it as an ExcelFetchResultSet, dropping the first row when the import
 * settings mark it as a header. Each Fetch re-reads the sheet and replaces the result set it
 * keeps. FetchAsync only wraps the synchronous call. Disposal, explicit or through the finalizer,
 * runs once and deletes the file at Query; Context is disposed only on explicit disposal.
 */
using System;
using System.Data;
using System.Runtime.CompilerServices;
using Gibraltar.Agent;
using ZenlaNia.Controls;

namespace ZenlaNia.Garvetro.DataExchange
{
    public sealed class CalcFetcher : MarshalByRefObject, IFetcher
    {
        #region Fields

        private ExcelFetchResultSet _resultSet;

        #endregion

        #region Constructor

        public CalcFetcher(Transformer transformer)
        {
            this.Transformer = transformer;
        }

        #endregion

        #region Destructor

        /// <summary>
        /// Reached only when Dispose was not called; it still deletes the file but leaves Context
        /// alone, since other managed objects may already be finalized.
        /// </summary>
        ~CalcFetcher()
        {
            Dispose(false);
        }

        #endregion

        #region IFetcher Members

        public IDisposable Context { get; set; }

        public DataExchangeProperty DataExchangeProperty { get; set; }

        /// <summary>
        /// Set on the first Dispose call so file deletion and Context disposal happen at most once.
        /// </summary>
        public bool IsDisposed { get; private set; } = false;

        public string Query { get; set; }

        public string SheetName { get; set; }

        public Transformer Transformer { get; set; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (IsDisposed) return;

            IsDisposed = true;

            try
            {
                // A failed deletion is logged and does not stop the rest of disposal.
                if (!string.IsNullOrEmpty(Query)) System.IO.File.Delete(Query);
            }
            catch (Exception ex)
            {
                Log.Warning(ex, string.Empty, ex.Message);
            }

            if (disposing)
            {
                if (Context != null) Context.Dispose();
            }
        }

        public IFetchResultSet Fetch()
        {
            _resultSet = new ExcelFetchResultSet(Load());

            return _resultSet;
        }

        /// <summary>
        /// Runs Fetch synchronously on the calling thread and returns an already completed task;
        /// the token is not checked.
        /// </summary>
        public System.Threading.Tasks.Task<IFetchResultSet> FetchAsync(System.Threading.CancellationToken token) => System.Threading.Tasks.Task.FromResult(Fetch());

        private DataTable Load()
        {
            var dataTable = new DataTable();

            try
            {
                dataTable = ExcelFetcher.Sheet2DataTable(Query, SheetName, -1);

                // Drops the header row; an empty sheet has none and stays empty.
                if (Transformer.FileImportSettings.FirstLineIsHeader && dataTable.Rows.Count > 0)
                {
                    dataTable.Rows.RemoveAt(0);
                }
            }
            catch (Exception ex)
            {
                // A sheet that cannot be read fails the fetch rather than passing for an empty one.
                Log.Warning(ex, string.Empty, ex.Message);
                throw;
            }

            return dataTable;
        }
        #endregion
    }
}
