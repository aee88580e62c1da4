using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Collections;
using System.Runtime.CompilerServices;
namespace FenviRia.TurboDB
{
	/// <summary>
	/// The TurboDBDataAdapter allows you to retrieve, insert, update, and delete row from a TurboDB
	/// database without a open connection. This is made possible by keeping the data in a disconnected
	/// DataSet object.
	///
	/// When you use this data adapter you should create your own connection using the TurboDBConnection class.
	/// It can then be associated with the data adapter by setting the SelectCommand, InsertCommand, DeleteCommand
	/// and UpdateCommand.
	///
	/// Example:
	///
	///	TurboDBConnection cnn = new TurboDBConnection("MyDatabase.tdb");
	///	string selQuery = "SELECT * from MyTable";
	///	TurboDBDataAdapter turboDBDataAdapter = new TurboDBDataAdapter(selQuery, cnn);
	/// </summary>
	[DesignerAttribute("FenviRia.TurboDB.Design.TurboDBDataAdapterDesigner, FenviRia.TurboDB.Design")]
	[LicenseProvider(typeof(TurboDBLicenseProvider))]
	public class TurboDBDataAdapter: DbDataAdapter, IDbDataAdapter, IDataAdapter, IDisposable
	{
		/// <summary>
		/// Typed fields that back both the explicit IDbDataAdapter properties and the public "new"
		/// properties, so both views always read and write the same commands.
		/// </summary>
		private TurboDBCommand deleteCommand = null;
		private TurboDBCommand insertCommand = null;
		private TurboDBCommand selectCommand = null;
		private TurboDBCommand updateCommand = null;
		private bool splitComplexResultSet = false;


		/// <summary>
		/// Initializes an new instance of the TurboDBDataAdapter class.
		/// </summary>
		public TurboDBDataAdapter()
		{
		}

		/// <summary>
		/// Initializes an instance of the TurboDBDataAdapter class using the specified Command object. The
		/// InsertCommand, UpdateCommand and DeleteCommand properties will not be initialized and may
		/// need to be set using the commands created by the TurboDBCommandBuilder.
		/// </summary>
		/// <param name="selectCommand">The command used to retrieve the data from the database.</param>
		public TurboDBDataAdapter(TurboDBCommand selectCommand)
		{	this.selectCommand = selectCommand; }

		/// <summary>
		/// Initializes a new instance of the TurboDBDataAdapter class with a selectCommandText string and
		/// the selectConnection.
		/// </summary>
		/// <param name="selectCommandText">The text for the initial selectCommand issued by this data adapter.</param>
		/// <param name="selectConnection">The connection (TurboDBConnection) to the database that you're retrieving data from.</param>
		public TurboDBDataAdapter(string selectCommandText, TurboDBConnection selectConnection)
		{	selectCommand = new TurboDBCommand(selectCommandText, selectConnection); }

		/// <summary>
		/// Initializes a new instance of the TurboDBDataAdapter class with a selectCommandText and a
		/// the name or path of the database you want to retrieve data from.
		/// </summary>
		/// <param name="selectCommandText">The text of the initial TurboDBCommand.</param>
		/// <param name="dataSourceName">The name (or path) of the database you wish to use.</param>
		public TurboDBDataAdapter(string selectCommandText, string dataSourceName)
		{	selectCommand = new TurboDBCommand(selectCommandText, new TurboDBConnection(dataSourceName)); }

		/// <summary>
		/// Creates a new TableMappingCollection.
		/// </summary>
		/// <returns>The new instance of the TableMappingCollection class.</returns>
		protected override DataTableMappingCollection CreateTableMappings()
		{
			// Kept as an override only so that a later change has one place to adjust the
			// mappings; it returns the base collection unchanged.
			DataTableMappingCollection tables = base.CreateTableMappings();
			return tables;
		}

		/// <summary>
		/// Creates an instance of TurboDBRowUpdatedEventArgs.
		/// </summary>
		/// <param name="dataRow">The DataRow that is to be updated.</param>
		/// <param name="command">The TurboDBCommand that should be executed during Update.</param>
		/// <param name="statementType">StatementType.Insert, StatementType.Update or StatementType.Delete.</param>
		/// <param name="tableMapping">Contains a DataTable and a DataSet that has been mapped to the database.</param>
		/// <returns>Returns a new instance of the RowUpdatedEventArgs class.</returns>
		protected override RowUpdatedEventArgs CreateRowUpdatedEvent(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
		{
			// The event args expose the command run for the row as a typed TurboDBCommand.
			return new TurboDBRowUpdatedEventArgs( dataRow, command, statementType, tableMapping, this);
		}

		/// <summary>
		/// Creates an instance of TurboDBRowUpdatingEventArgs.
		/// </summary>
		/// <param name="dataRow">The DataRow that is to be updated.</param>
		/// <param name="command">The TurboDBCommand that should be executed during Update.</param>
		/// <param name="statementType">StatementType.Insert, StatementType.Update or StatementType.Delete.</param>
		/// <param name="tableMapping">Contains a DataTable and a DataSet that has been mapped to the database.</param>
		/// <returns>Returns a new instance of the RowUpdatingEventArgs class.</returns>
		protected override RowUpdatingEventArgs CreateRowUpdatingEvent(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
		{
			return new TurboDBRowUpdatingEventArgs( dataRow, command, statementType, tableMapping, this);
		}

		/// <summary>
		/// Raises the RowUpdatedEvent.
		/// </summary>
		/// <param name="value">The TurboDBRowUpdatedEventArgs introduced to the event.</param>
		protected override void OnRowUpdated(RowUpdatedEventArgs value)
		{
			// Only the adapter's own typed events are raised. Handlers added to the base
			// RowUpdated or RowUpdating events are not called from here.
			if (RowUpdated != null)
				RowUpdated(this, value);
		}

		/// <summary>
		/// Raises the RowUpdatingEvent.
		/// </summary>
		/// <param name="value">A TurboDBRowUpdatingEventArgs that contains the event data.</param>
		protected override void OnRowUpdating(RowUpdatingEventArgs value)
		{
			if (RowUpdating != null)
				RowUpdating(this, value);
		}

		/// <summary>
		/// This method is called, when the ComplexeResultSet or return value is true.
		/// It adds each data row and its table and column name to the corresponding
		/// data table and column.
		/// </summary>
		/// <param name="dataSet">The data set to fill with the complex result set.</param>
		/// <returns>Returns the count of tables.</returns>
		private int FillComplexResultSet(DataSet dataSet)
		{
			
			// KeyInfo is requested so the schema table includes BaseTableName for each column. The
			// reader opened here is closed before the method returns.
			TurboDBDataReader r = this.SelectCommand.ExecuteReader(CommandBehavior.KeyInfo);
			try
			{
				DataTable schemaTable = r.GetSchemaTable();
				Hashtable baseTables = new Hashtable();
				foreach(DataRow schemaRow in schemaTable.Rows)
				{
					string baseTable = schemaRow["BaseTableName"].ToString();
					// Each distinct base table becomes its own DataTable, so a join yields one table
					// per source table.
					if (dataSet.Tables[baseTable] == null)
					{
						dataSet.Tables.Add(baseTable);
					}
					baseTables[baseTable] = baseTable;
					// The columns are created first; the rows are read afterwards.
					dataSet.Tables[baseTable].Columns.Add((string) schemaRow["ColumnName"], (Type) schemaRow["DataType"]);
				}
				while (r.Read())
				{
					Hashtable newRows = new Hashtable();
					for (int i = 0; i < r.FieldCount; i++)
					{
						DataRow colSchema = schemaTable.Rows[i];
						string colTable = colSchema["BaseTableName"].ToString();
						DataRow newRow = (DataRow) newRows[colTable];
						if (newRow == null)
						{
							newRow = dataSet.Tables[colTable].NewRow();
							newRows[colTable] = newRow;
						}
						// The reader gives null for a null field; a DataRow takes DBNull.Value.
						object value = r.GetValue(i);
						newRow[(string) colSchema["ColumnName"]] = value == null ? DBNull.Value : value;
					}
					// As in base.Fill, the loaded rows count as unchanged unless AcceptChangesDuringFill
					// is false; rows left Added would be inserted again by a later Update.
					foreach (DataRow addedRow in newRows.Values)
					{
						addedRow.Table.Rows.Add(addedRow);
						if (AcceptChangesDuringFill)
							addedRow.AcceptChanges();
					}
				}
				return baseTables.Count;
			}
			finally
			{
				r.Close();
			}
		}

		/// <summary>
		/// Fills the specified DataSet with the database.
		/// </summary>
		/// <param name="dataSet">Das zu füllende DataSet.</param>
		/// <returns>Rückgabewert.</returns>
		public override int Fill(DataSet dataSet)
		{
			// In split mode base.Fill is bypassed, so table mappings and the normal row count do
			// not apply.
			if (this.splitComplexResultSet)
				return FillComplexResultSet(dataSet);
			
			return base.Fill (dataSet);
		}


		/// <summary>
		/// Gets or sets a command to delete records from the database.
		/// </summary>
		IDbCommand IDbDataAdapter.DeleteCommand
		{
			get { return this.deleteCommand; }
			// A cast is required: setting a command of another provider throws
			// InvalidCastException.
			set { this.deleteCommand = (TurboDBCommand) value; }
		}

		/// <summary>
		/// Gets or sets a command that is used to insert records into the database.
		/// </summary>
		IDbCommand IDbDataAdapter.InsertCommand
		{
			get { return this.insertCommand; }
			set { this.insertCommand = (TurboDBCommand) value; }
		}

		/// <summary>
		/// Gets or sets a command that is used to get records from the database.
		/// </summary>
		IDbCommand IDbDataAdapter.SelectCommand
		{
			get { return this.selectCommand; }
			set { this.selectCommand = (TurboDBCommand) value; }
		}

		/// <summary>
		/// Gets or sets a command that is used to updates records in the database.
		/// </summary>
		IDbCommand IDbDataAdapter.UpdateCommand
		{
			get { return this.updateCommand; }
			set { this.updateCommand = (TurboDBCommand) value; }
		}
		
		/// <summary>
		/// Gets or sets the collection of tables required to map a data source to a DataSet.
		/// </summary>
		[EditorAttribute("FenviRia.TurboDB.Design.TurboDBTableMappingsEditor, FenviRia.TurboDB.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
		public new DataTableMappingCollection TableMappings
		{
			// Redeclared only so the designer editor attribute can be attached; the collection is
			// the base one.
			get { return base.TableMappings; }
		}
	
		
		[
		DefaultValue(false)
		]
		public bool SplitComplexResultSet
		{
			// When true, Fill builds one DataTable per base table instead of calling the standard
			// fill.
			get { return this.splitComplexResultSet;}
			set { this.splitComplexResultSet = value;}
		}

		[
		DataSysDescription("DbDataAdapter_DeleteCommand"),
		DefaultValue(null),
		Category("Update")
		]		
		public new TurboDBCommand DeleteCommand
		{	
			get { return this.deleteCommand; }
			set { this.deleteCommand = value; }
		}

		[
		DataSysDescription("DbDataAdapter_UpdateCommand"),
		DefaultValue(null),
		Category("Update")
		]
		public new TurboDBCommand UpdateCommand
		{	

			get {return this.updateCommand;}
			set {this.updateCommand = value;}
		}

		[
		DataSysDescription("DbDataAdapter_InsertCommand"),
		Category("Update"),
		DefaultValue(null)
		]		
		public new TurboDBCommand InsertCommand
		{
			get { return  this.insertCommand; }
			set { this.insertCommand = value; }
		}

		[
		DefaultValue(null),
		DataSysDescription("DbDataAdapter_SelectCommand"),
		]
		public new TurboDBCommand SelectCommand
		{	
			get { return this.selectCommand; }
			set { this.selectCommand = value; }
		}

		/// <summary>
		/// This is occurs during Update before a command is executed against the data source. The attempt to update is made, so the event fires.
		/// </summary>
		public event TurboDBRowUpdatingEventHandler RowUpdating;

		/// <summary>
		/// This is occurs during Update after a command is executed against the data source. The attempt to update is made, so the event fires.
		/// </summary>
		public event TurboDBRowUpdatedEventHandler RowUpdated;
		
	} // End TurboDBDataAdapter class
}
