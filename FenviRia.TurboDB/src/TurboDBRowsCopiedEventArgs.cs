/*
 * Carries the running row count of a TurboDBBulkCopy at the moment it raises OnRowsCopied, fixed
 * at construction and exposed read-only.
 */
using System;

namespace FenviRia.TurboDB
{
    public class TurboDBRowsCopiedEventArgs : EventArgs
    {
        private int rowsCopied = 0;
        public TurboDBRowsCopiedEventArgs(int rowsCopied)
        {
            this.rowsCopied = rowsCopied;
        }

        public int RowsCopied
        {
            get
            {
                return rowsCopied;
            }
        }
    }
}
