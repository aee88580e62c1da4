/*
 * Copies rows from a DataRow array, a DataTable or an IDataReader into one TurboDB table,
 * appending each row through a TurboDBRecordSet opened on DestinationTableName with
 * CommandType.TableDirect. Before copying, each write checks the column mappings against the
 * source's columns and the destination's schema table. The check fills in any missing column name
 * or ordinal on each mapping and throws TurboDBException when a mapping cannot be matched. Each
 * source row then becomes one new record, with one value copied per mapping from source ordinal to
 * destination ordinal. A running total of copied rows is kept across calls and reported through
 * OnRowsCopied every BulkSize rows.
 */
using System;
using System.ComponentModel;
using System.Data;
using FenviRia.TurboDB;

namespace FenviRia.TurboDB
{
    public class TurboDBBulkCopy : System.ComponentModel.Component
    {
        /// <summary>
        /// Passed to every TurboDBCommand built by a write; the connection constructor sets it and
        /// the other constructors leave it null from DefaultInit.
        /// </summary>
        private TurboDBConnection connection;				/* connection			*/
        /// <summary>
        /// Mapping objects added by AddColumnMapping; the check methods write the filled-in names
        /// and ordinals back into these same objects, so a later write validates against values
        /// completed by an earlier one.
        /// </summary>
        private TurboDBBulkCopyColumnMappingCollection columnMappings;	/* ColumnMappings	*/
        private string destinationTableName;			/* TableName            */
        /// <summary>
        /// Running total over all writes on this instance, reset by DefaultInit; e.g. with BulkSize
        /// 3, a first write of 2 rows and a second write of 1 row fire one notification, carrying
        /// 3.
        /// </summary>
        private int rowsCopied;					            /* RowsCopied events	*/
        /// <summary>
        /// Notification interval; DefaultInit sets 1, so by default every copied row raises
        /// OnRowsCopied.
        /// </summary>
        private int bulkSize;					        /* NotifyAfter amount	*/
        /// <summary>
        /// Backing delegate for the OnRowsCopied event; the custom accessors below combine handlers
        /// into it.
        /// </summary>
        private TurboDBRowsCopiedEventHandler OnRowsCopiedEvent;	/* RowsCopied event	*/

        /// <summary>
        /// Created by InitializeComponent; it stays null when the connection constructor is used,
        /// which Dispose allows for.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
		/// Constructor
		/// </summary>
		public TurboDBBulkCopy(System.ComponentModel.IContainer container)
        {
            // Registers with the designer container first, so disposing the container also
            // disposes this component.
            container.Add(this);
            InitializeComponent();
            DefaultInit();
        }

        public TurboDBBulkCopy()
        {
            InitializeComponent();
            DefaultInit();
        }

        /// <summary>
        /// Additional Constructor
        /// </summary>
        public TurboDBBulkCopy(TurboDBConnection connection)
        {
            // This constructor skips InitializeComponent, so components remains null for instances
            // built here.
            DefaultInit();
            this.connection = connection;
        }

        /// <summary>
        /// Properties : DestinationTableName, RowsCopied, BulkSize
        /// </summary>

        public string DestinationTableName 
        {
            get 
            {
                return destinationTableName;
            }
            set 
            {
                destinationTableName = value;
            }
        }

        public int RowsCopied { get { return rowsCopied; } }

        public int BulkSize 
        {
            get 
            { 
                return bulkSize; 
            }
            set 
            { 
                // A positive size also keeps the modulo in each write loop from dividing by zero;
                // zero or a negative value throws and leaves the previous size in place.
                if (value > 0) 
                {
                    bulkSize = value; 
                } 
                else 
                {
                    throw new Exception("Invalid value for bulk size - value must satisfy condition: v > 0"); 
                }
            }
        }

        /// <summary>
        /// Add column mapping
        /// </summary>
        public void AddColumnMapping(TurboDBBulkCopyColumnMapping colMap)
        {
            // IsUndefined is true when either side has neither a name nor an ordinal, so a mapping
            // giving just one of them per side is accepted and completed at write time; a null
            // mapping fails here with NullReferenceException.
            if (colMap.IsUndefined()) {throw new TurboDBException("Column mapping does not define valid mapping");}
            columnMappings.Add(colMap);
        }

        /// <summary>
        /// WriteToServer functions
        /// </summary>
        public void WriteToServer (DataRow[] dataRows) 
        {
            // A null or empty array returns at once without opening the table.
            if (dataRows != null && dataRows.Length > 0) 
            {
                TurboDBCommand cmd = new TurboDBCommand(this.DestinationTableName, this.connection);
                cmd.CommandType = CommandType.TableDirect;

                TurboDBRecordSet rs = new TurboDBRecordSet();
                rs.Command = cmd;
                try
                {
                    rs.Open();
                    // Source columns come from the first row's table and are used for every row,
                    // so all rows are read through the ordinals resolved against that table.
                    DataTable srcTable = dataRows[0].Table;
                    // Source side is checked against the DataTable's zero-based
                    // DataColumn.Ordinal; the destination side is checked next against the schema
                    // of the record set, which must already be open.
                    CheckColumnMappingsWithTable(srcTable, null);
                    DataTable dstSchemaTable = rs.GetSchemaTable();
                    CheckColumnMappingsWithSchemaTable(null, dstSchemaTable);

                    foreach (DataRow dataRow in dataRows) 
                    {
                        // Each row is added, filled once per mapping and committed with EndEdit
                        // before the count moves on; with no mappings each row is still added,
                        // with no values set.
                        rs.AddNew();
                        foreach (TurboDBBulkCopyColumnMapping columnMapping in columnMappings) 
                        {
                            object value = dataRow[columnMapping.SourceOrdinal];
                            rs.SetValue(columnMapping.DestinationOrdinal, value);
                        }

                        rs.EndEdit();
                        // The count moves only after EndEdit returns, so a row whose EndEdit
                        // throws is not counted.
                        rowsCopied += 1;

                        // E.g. BulkSize 100 notifies at 100 and 200; a total of 250 gives no
                        // notification for the last 50 rows.
                        if (this.rowsCopied % bulkSize == 0 )
                        {
                            NotifyRowsCopied(rowsCopied);
                        }
                    }
                }
                finally
                {
                    // Runs whether the open, a mapping check, a row or an event handler throws.
                    rs.Close();
                }
            }
        }

        public void WriteToServer(DataTable dataTable) 
        {
            // Null returns without touching the table; an empty table still opens the record set
            // and validates the mappings before closing.
            if (dataTable != null) 
            {
                TurboDBRecordSet rs = new TurboDBRecordSet();
                rs.Command = new TurboDBCommand(this.DestinationTableName, this.connection);
                rs.Command.CommandType = CommandType.TableDirect;
                try 
                {
                    rs.Open();
                    CheckColumnMappingsWithTable(dataTable, null);
                    DataTable dstSchemaTable = rs.GetSchemaTable();
                    CheckColumnMappingsWithSchemaTable(null, dstSchemaTable);

                    foreach (DataRow dataRow in dataTable.Rows) 
                    {
                        rs.AddNew();
                        foreach (TurboDBBulkCopyColumnMapping columnMapping in columnMappings) 
                        {
                            object value = dataRow[columnMapping.SourceOrdinal];
                            rs.SetValue(columnMapping.DestinationOrdinal, value);
                        }
                        rs.EndEdit();
                        rowsCopied += 1;
                        if (rowsCopied % bulkSize == 0 )
                        {
                            NotifyRowsCopied(rowsCopied);
                        }
                    }
                } 
                finally 
                {
                    rs.Close();
                }
            }
        }

        public void WriteToServer(IDataReader dataReader)
        {
            // Only a null reader is skipped; the reader is not closed here and stays with the
            // caller.
            if (dataReader != null) 
            {
                TurboDBRecordSet rs = new TurboDBRecordSet();
                rs.Command = new TurboDBCommand (this.DestinationTableName, this.connection);
                rs.Command.CommandType = CommandType.TableDirect;
                try 
                {
                    rs.Open();
                    // The reader's schema ColumnOrdinal is used as is, while the destination
                    // schema ordinal is shifted down by one inside the check.
                    DataTable srcSchemaTable = dataReader.GetSchemaTable();
                    DataTable dstSchemaTable = rs.GetSchemaTable();
                    CheckColumnMappingsWithSchemaTable(srcSchemaTable, dstSchemaTable);
                    // Reads until the reader is exhausted, leaving it positioned past its last
                    // row.
                    while(dataReader.Read()) 
                    {
                        rs.AddNew();
                        foreach (TurboDBBulkCopyColumnMapping colMap in columnMappings) 
                        {
                            // Reads by the resolved source ordinal, so the mapping check above
                            // must run first to fill ordinals that were given only by name.
                            object value = dataReader.GetValue(colMap.SourceOrdinal);
                            rs.SetValue(colMap.DestinationOrdinal, value);
                        }
                        rs.EndEdit();
                        rowsCopied += 1;

                        if (rowsCopied % bulkSize == 0 )
                        {
                            NotifyRowsCopied(rowsCopied);
                        }
                    }
                } 
                finally 
                {
                    rs.Close();
                }
            }
        }

        private void WriteToServer(DataTable dataTable, DataRowState dataRowState)
        {
            WriteToServer(dataTable);
        }

        /// <summary>
        /// Event OnRowsCopied
        /// </summary>
        public event TurboDBRowsCopiedEventHandler OnRowsCopied 
        {
            // Synchronized on an instance accessor locks on this instance, so concurrent add and
            // remove calls cannot lose a handler.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add 
            {
                OnRowsCopiedEvent += value;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove 
            {
                OnRowsCopiedEvent -= value;
            }
        }

        // Private function NotifyRowsCopied
        private void NotifyRowsCopied(int rowsCopied)
        {
            // Handlers run synchronously on the copying thread inside the write loop; an exception
            // from one ends the write, and the finally block still closes the record set.
            if (OnRowsCopiedEvent != null) 
            {
                TurboDBRowsCopiedEventArgs args = new TurboDBRowsCopiedEventArgs(rowsCopied);
                OnRowsCopiedEvent(this, args);
            }
        }

        /// <summary>
        /// Validates and completes every mapping against schema tables whose rows carry ColumnName
        /// and ColumnOrdinal; a null table skips that side. Each schema row is compared with the
        /// mapping first by name, then by ordinal. After the scan, both the name and the ordinal
        /// must be set, or the call throws. Names are compared with case-sensitive string equality.
        /// </summary>
        private void CheckColumnMappingsWithSchemaTable(DataTable srcSchemaTable, DataTable dstSchemaTable)
        {
            //Loop through each defined column mapping
            foreach (TurboDBBulkCopyColumnMapping colMap in columnMappings) 
            {
                // The source side must give a name or an ordinal before it can be matched against
                // the schema rows.
                if (srcSchemaTable != null) 
                {
                    if(colMap.IsUndefinedSource()) {throw new TurboDBException("Column mapping does not define a source column - TurboDBBulkCopy");}
                
                    //Loop through each schema table row (ie database column)
                    for(int i=0; i < srcSchemaTable.Rows.Count; i++) 
                    {
                        DataRow schemaTableRow = srcSchemaTable.Rows[i];
                        string currName = (string)schemaTableRow["ColumnName"];
                        // The source reader's schema ColumnOrdinal is already the zero-based
                        // ordinal used for reading; ColumnOrdinal 0 is the first field.
                        int currOrdinal = (int)schemaTableRow["ColumnOrdinal"];

                        // A name match fills in the ordinal or must agree with it; otherwise an
                        // ordinal match fills in the name or must agree with it. E.g. a mapping
                        // with only the name "Id", checked against a schema row Id with
                        // ColumnOrdinal 2, gets SourceOrdinal 2.
                        if (colMap.SourceColumn == currName) 
                        {
                            if (colMap.IsUndefinedSourceOrdinal()) 
                            {
                                colMap.SourceOrdinal = currOrdinal;
                            }
                            else if (colMap.SourceOrdinal != currOrdinal) 
                            {
                                throw new TurboDBException("Invalid column mapping detected in TurboDBBulkCopy");
                            }
                        }
                        else if (colMap.SourceOrdinal == currOrdinal) 
                        {
                            if (colMap.IsUndefinedSourceColumn()) 
                            {
                                colMap.SourceColumn = currName;
                            } 
                            else if (colMap.SourceColumn != currName) 
                            {
                                throw new TurboDBException("Invalid column mapping detected in TurboDBBulkCopy");
                            }
                        }
                    } 
                
                    // A mapping whose name or ordinal matched no schema row is still incomplete
                    // here and is rejected.
                    if (colMap.IsUndefinedSourceColumn() || colMap.IsUndefinedSourceOrdinal()) 
                    {
                        throw new TurboDBException("Source column of column mapping not consistent with table structure");
                    }
                }
            
                if (dstSchemaTable != null) 
                {
                    if (colMap.IsUndefinedDestination()) { throw new TurboDBException("Column mapping doesd not define a destintation column - TurboDBBulkCopy");}

                    //Loop through each schema table row (ie database column)
                    for(int i=0; i < dstSchemaTable.Rows.Count; i++) 
                    {
                        DataRow schemaTableRow = dstSchemaTable.Rows[i];
                        string currName = (string)schemaTableRow["ColumnName"];
                        // The destination schema is treated as one-based: e.g. a schema row Name
                        // with ColumnOrdinal 3 gives a mapping with DestinationColumn "Name" the
                        // DestinationOrdinal 2, and gives a mapping with DestinationOrdinal 2 and
                        // no name the column "Name".
                        int currOrdinal = (int)schemaTableRow["ColumnOrdinal"] - 1;

                        if (colMap.DestinationColumn == currName) 
                        {
                            if (colMap.IsUndefinedDestinationOrdinal()) 
                            {
                                colMap.DestinationOrdinal = currOrdinal;
                            } 
                            else if (colMap.DestinationOrdinal != currOrdinal) 
                            {
                                throw new TurboDBException("Invalid column mapping detected in TurboDBBulkCopy");
                            }
                        } 
                        else if (colMap.DestinationOrdinal == currOrdinal) 
                        {
                            if (colMap.IsUndefinedDestinationColumn()) 
                            {
                                colMap.DestinationColumn = currName;
                            } 
                            else if (colMap.DestinationColumn != currName) 
                            {
                                throw new TurboDBException("Invalid column mapping detected in TurboDBBulkCopy");
                            }
                        }
                    }

                    //Check if column is defined
                    if (colMap.IsUndefinedDestinationColumn() || colMap.IsUndefinedDestinationOrdinal()) 
                    {
                        throw new TurboDBException("Destination column of column mapping not consistent with table structure");
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same matching rules as the schema-table check, but reads names and zero-based
        /// ordinals straight from DataTable columns; a null table skips that side.
        /// </summary>
        private void CheckColumnMappingsWithTable(DataTable srcTable, DataTable dstTable)
        {
            //Loop through each defined column mapping
            foreach (TurboDBBulkCopyColumnMapping colMap in columnMappings) 
            {
                if (srcTable != null) 
                {
                    if(colMap.IsUndefinedSource()) {throw new TurboDBException("Column mapping does not define a source column - TurboDBBulkCopy");}
                
                    //Loop through each table column
                    for(int i=0; i < srcTable.Columns.Count; i++) 
                    {
                        DataColumn column = srcTable.Columns[i];
                        string currName = column.ColumnName;
                        int currOrdinal = column.Ordinal;

                        if (colMap.SourceColumn == currName) 
                        {
                            if (colMap.IsUndefinedSourceOrdinal()) 
                            {
                                colMap.SourceOrdinal = currOrdinal;
                            }
                            else if (colMap.SourceOrdinal != currOrdinal) 
                            {
                                throw new TurboDBException("Invalid column mapping detected in TurboDBBulkCopy");
                            }
                        }
                        else if (colMap.SourceOrdinal == currOrdinal) 
                        {
                            if (colMap.IsUndefinedSourceColumn()) 
                            {
                                colMap.SourceColumn = currName;
                            } 
                            else if (colMap.SourceColumn != currName) 
                            {
                                throw new TurboDBException("Invalid column mapping detected in TurboDBBulkCopy");
                            }
                        }
                    } 
                
                    if (colMap.IsUndefinedSourceColumn() || colMap.IsUndefinedSourceOrdinal()) 
                    {
                        throw new TurboDBException("Source column of column mapping not consistent with table structure");
                    }
                }
            
                if (dstTable != null) 
                {
                    if (colMap.IsUndefinedDestination()) { throw new TurboDBException("Column mapping doesd not define a destintation column - TurboDBBulkCopy");}

                    //Loop through each table column
                    for(int i=0; i < dstTable.Columns.Count; i++) 
                    {
                        DataColumn column = dstTable.Columns[i];
                        string currName = column.ColumnName;
                        int currOrdinal = column.Ordinal;

                        if (colMap.DestinationColumn == currName) 
                        {
                            if (colMap.IsUndefinedDestinationOrdinal()) 
                            {
                                colMap.DestinationOrdinal = currOrdinal;
                            } 
                            else if (colMap.DestinationOrdinal != currOrdinal) 
                            {
                                throw new TurboDBException("Invalid column mapping detected in TurboDBBulkCopy");
                            }
                        } 
                        else if (colMap.DestinationOrdinal == currOrdinal) 
                        {
                            if (colMap.IsUndefinedDestinationColumn()) 
                            {
                                colMap.DestinationColumn = currName;
                            } 
                            else if (colMap.DestinationColumn != currName) 
                            {
                                throw new TurboDBException("Invalid column mapping detected in TurboDBBulkCopy");
                            }
                        }
                    }

                    //Check if column is defined
                    if (colMap.IsUndefinedDestinationColumn() || colMap.IsUndefinedDestinationOrdinal()) 
                    {
                        throw new TurboDBException("Destination column of column mapping not consistent with table structure");
                    }
                }
            }
        }

        /// <summary>
        /// Disposes the designer container when one exists, then the base component.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion

        /// <summary>
        /// Resets all state, dropping the connection, mappings, running count and event handlers;
        /// each constructor calls it, and a later call also discards the mappings and the count.
        /// </summary>
        protected void DefaultInit()
        {
            this.connection = null;
            this.columnMappings = new TurboDBBulkCopyColumnMappingCollection();
            this.destinationTableName = "";
            this.rowsCopied = 0;
            this.bulkSize = 1;
            this.OnRowsCopiedEvent = null;
        }
    }
}
