/*
 * Wraps a native TurboDB engine table handle as a record set that can be navigated, edited and
 * read through IDataRecord. Open and ReOpen build the handle through ReCreateHandle. It either
 * executes the command (a query or a direct table) or, when an open master view is set, creates a
 * linked detail table filtered on the master's current record; Open then loads the field specs.
 * Navigation keeps its own bof/eof flags beside the engine cursor and swaps them when a sort is
 * served by an index running the opposite way. Edits follow AddNew or BeginEdit, then EndEdit or
 * CancelEdit, with values buffered in a TurboDBDataRow and written to the engine on EndEdit.
 * Engine results go through TdbCheck, and state changes are reported through the RecordSetChanged,
 * RecordMoving/Moved and RecordChanging/Changed events.
 */
using System;
using System.Data;
using System.Text;
using System.ComponentModel;
using System.Collections.Specialized;


namespace FenviRia.TurboDB
{
	/// <summary>
	/// IDataRecord ordinals here are 0-based, while the engine numbers its fields from 1.
	/// </summary>
	public class TurboDBRecordSet: Component, System.Data.IDataRecord
	{
// Data fields

		private TurboDBCommand command;
		/// <summary>
		/// Relation handle of the underlying table, read from the table handle each time a handle
		/// is built; Close zeroes it, and a value of 0 or less makes a word filter throw.
		/// </summary>
		private short rltnHdl;
		/// <summary>
		/// Engine table handle; any positive value means open (IsOpen), 0 means closed.
		/// </summary>
		private short tableHdl;
		private string detailFieldNames;
		/// <summary>
		/// None, Edit or Add; in Add mode BOF and EOF read false, so the appended row counts as
		/// positioned.
		/// </summary>
		private EditMode editMode;
		/// <summary>
		/// Engine field specs at 0-based indexes, filled in Open from the engine's 1-based field
		/// numbers; GetOrdinal, GetName, GetFieldType and GetSchemaTable read from it.
		/// </summary>
		private TurboDBEngine.FieldSpec[] fieldDefs;
		private string masterFieldNames;
		/// <summary>
		/// Master row position handed to MasterRecordSetView.SyncRecordSet when a detail handle is
		/// built; MasterMoved sets it.
		/// </summary>
		private int masterPosition;
		private TurboDBRecordSetView masterRecordSetView;
		/// <summary>
		/// True when the current sort is served by an index whose order is the opposite of the
		/// requested one; MoveBy then negates move distances and BOF/EOF read the opposite physical
		/// flag.
		/// </summary>
		private bool reverseOrder;
		private string rowFilter;
		private string sort;
		/// <summary>
		/// Physical before-first flag of the engine cursor in index order; the public BOF maps it
		/// through reverseOrder.
		/// </summary>
		private bool bof;
		private bool eof;
		private string wordFilter;
		/// <summary>
		/// Buffered current row for reads and edits; Invalidate marks it stale after a move, so it
		/// is reloaded on next access.
		/// </summary>
		private TurboDBDataRow currentDataRow;

// Constructors

		public TurboDBRecordSet()
		{
			Init("");
		}

		/// <summary>
		/// Passes the data source to Init, which creates a new connection and an empty command.
		/// </summary>
		public TurboDBRecordSet(string dataSource)
		{
			Init(dataSource);
		}

// Public properties

		[Category("Data"), DescriptionAttribute("Defines, whether deleting rows is permitted."), DefaultValue(true)]
		public bool AllowDelete
		{
			// Checked by Delete, after RecordChanging has already been raised.
			get { return allowDelete; }
			set { allowDelete = value; }
		}

		[Category("Data"), DescriptionAttribute("Defines, whether adding a new row is permitted."), DefaultValue(true)]
		public bool AllowInsert
		{
			// Stored in allowAppend and checked by AddNew.
			get { return allowAppend; }
			set { allowAppend = value; }
		}

		[Category("Data"), DescriptionAttribute("Defines, whether editing the rows is permitted."), DefaultValue(true)]
		public bool AllowUpdate
		{
			// Stored in allowEdit and checked by BeginEdit.
			get { return allowEdit; }
			set { allowEdit = value; }
		}

		[Browsable(false)]
		public bool BOF
		{
			// In reverse order the logical start is the physical end, so BOF reads eof. Example:
			// reverseOrder true, bof false, eof true gives BOF true.
			get { return (reverseOrder? eof: bof) && editMode != EditMode.Add; }
		}

		/// <summary>
		/// The TurboDB command object, which defines and executes the command
		/// </summary>
		[Category("Data"), DescriptionAttribute("The TurboDB command object, which defines and executes the command")]
		public TurboDBCommand Command 
		{
			get { return command; }
			// Closing first drops the handle built from the old command, so the next Open executes
			// the new one.
			set { Close(); command = value; }
		}

		[Category("Data"), DescriptionAttribute("Either a table name or a SQL command text to be executed")]
		public string CommandText
		{
			get { return command.CommandText; }
			// Changing the text closes the set; the new text takes effect on the next Open.
			set { Close(); command.CommandText = value; }
		}

		[Category("Data"), DescriptionAttribute("Determines whether the data will be fetched directly from a table or as the result of a query")]
		public CommandType CommandType
		{
			get { return command.CommandType; }
			set	{ Close(); command.CommandType = value; }
		}

		[Category("Data"), DescriptionAttribute("The TurboDB connection object, which connects to the data source")]
		public TurboDBConnection Connection
		{
			// Returns null when no command is set; the setter goes through Command and so needs
			// one.
			get { return command == null? null: (TurboDBConnection) command.Connection; }
			set { Command.Connection = value; }
		}

		[Category("Data"), DescriptionAttribute("The name of the data source to which this record set connects")]
		public string DataSource
		{
			get { return command.Implementation.Connection.DataSource; }
		}

		/// <summary>
		/// Holds the comma-separated field names that make up a master-detail
		/// relationship on this, the detail side.
		/// </summary>
		[Category("Data"), DescriptionAttribute("Holds the comma-separated field names that make up a master-detail relationship on this, the detail side.")]
		public string DetailFieldNames
		{
			get { return detailFieldNames; }
			// When open, the set reopens at once so the detail link is rebuilt with the new names;
			// assigning the same value does nothing.
			set { if (detailFieldNames != value) { detailFieldNames = value; if (IsOpen) ReOpen(); } }
		}

		[Browsable(false)]
		public EditMode EditMode
		{
			get { return editMode; }
		}

		[Browsable(false)]
		public bool EOF
		{
			get { return (reverseOrder? bof: eof) && editMode != EditMode.Add; }
		}

		[Browsable(false)]
		public int FieldCount
		{
			// Reports 0 while closed, which makes CheckFieldIndex reject every index until Open.
			get { return IsOpen? TurboDBEngine.TdbTableGetNumFields(tableHdl): 0; }
		}

		internal short Handle
		{
			get { return tableHdl; }
		}

		/// <summary>
		/// Used to open and close the record set as well as displaying the open state.
		/// </summary>
		[Category("Data"), DescriptionAttribute("Used to open and close the record set as well as displaying the open state."), DefaultValue(false)]
		public bool IsOpen
		{
			get { return tableHdl > 0; }
			// Assigning the current state does nothing; true calls Open and false calls Close.
			set { if (value != IsOpen) if (value) Open(); else Close(); }
		}

		[Browsable(false)]
		public bool IsSequenced
		{
			// Only a result of 1 counts as sequenced; negative results throw through TdbCheck.
			get { CheckOpen(); return TdbCheck(TurboDBEngine.TdbTableIsSequenced(tableHdl), "Checking sequence property") == 1; }
		}
 
		/// <summary>
		/// Holds the comma-separated field names that make up a master-detail
		/// relationship on the master side.
		/// </summary>
		[Category("Data"), DescriptionAttribute("Holds the comma-separated field names that make up a master-detail relationship on the master side.")]
		public string MasterFieldNames
		{
			get { return masterFieldNames; }
			set { if (masterFieldNames != value) { masterFieldNames = value; if (IsOpen) ReOpen(); } }
		}

		[Category("Data"),DescriptionAttribute("The reference to a record set view for the master record set.")]
		public TurboDBRecordSetView MasterRecordSetView
		{
			get { return masterRecordSetView; }
			// Same rule as the field-name properties: a changed view reopens an open set so the
			// detail link follows the new master.
			set { if (masterRecordSetView != value) { masterRecordSetView = value; if (IsOpen) ReOpen(); } }
		}

		/// <summary>
		/// Number of records currently in a record set.
		/// </summary>
		[Browsable(false)]
		public int RecordCount
		{
			// TdbCheck returns the nonnegative count and throws on an engine error code.
			get { CheckOpen(); return TdbCheck(TurboDBEngine.TdbTableRecordCount(tableHdl), "Determining record count"); }
		}

		/// <summary>
		/// Current record number.
		/// </summary>
		[Browsable(false)]
		public int RecordNo
		{
			get { CheckOpen(); return TdbCheck(TurboDBEngine.TdbTableGetRecNo(tableHdl), "Fetching record no"); }
		}

		/// <summary>
		/// Number of bytes for one record.
		/// </summary>
		[Browsable(false)]
		public int RecordSize
		{
			// Unlike RecordCount, the engine value is returned without TdbCheck; EndEdit passes it
			// as the buffer length to TdbTableSetRecord.
			get { CheckOpen(); return TurboDBEngine.TdbTableGetRecordSize(tableHdl); }
		}

		/// <summary>
		/// Defines a SQL WHERE clause to restrict the records in the record set.
		/// </summary>
		[Category("Data"), DescriptionAttribute("Defines a SQL WHERE clause to restrict the records in the record set.")]
		public string RowFilter
		{
			get { return rowFilter; }
			// The filter is applied before the field is assigned, so SetFilter still sees the
			// previous rowFilter and knows whether an old filter must be cleared first. While
			// closed the value is only stored.
			set { if (IsOpen) SetFilter(value, wordFilter); rowFilter = value; }
		}

		/// <summary>
		/// Defines A SQL ORDER BY clause to set the sort expression.
		/// </summary>
		[Category("Data"), DescriptionAttribute("Defines A SQL ORDER BY clause to set the sort expression.")]
		public string Sort
		{
			get { return sort; }
			// When open, a sort no index or query can serve throws and leaves the stored sort
			// unchanged; while closed it is only stored, and ReCreateHandle uses it for Text
			// commands.
			set	{ if (IsOpen && !SetSort(value)) throw new TurboDBException("Cannot sort by these fields"); sort = value; }
		}

		[Category("Data"), DescriptionAttribute("Defines a list of keywords connected by comma, plus and minus charachters to appy a full-text filter.")]
		public string WordFilter
		{
			get { return wordFilter; }
			// Applied together with the current row filter before being stored, for the same
			// reason as RowFilter.
			set { if (IsOpen) SetFilter(rowFilter, value); wordFilter = value; }
		}

// Public methods

		public void AddNew()
		{
			CheckOpen();

			if (!allowAppend)
				throw new InvalidOperationException("Inserting is not allowed");

			// A pending edit or append is committed through EndEdit first, so AddNew does not
			// discard unsaved changes.
			CheckNoEdit();
			OnRecordMoving();
			TdbCheck(TurboDBEngine.TdbTableAppend(tableHdl), "Adding new record");
			editMode = EditMode.Add;
			// The buffered row is marked stale so the next access reloads the new blank record
			// from the engine.
			currentDataRow.Invalidate();
			OnRecordMoved();
		}

		public void BeginEdit()
		{
			CheckOpen();

			if (!allowEdit)
				throw new InvalidOperationException("Updating is not allowed");

			CheckNoEdit();
			// Makes sure the buffered row holds the current record before the engine enters edit
			// mode, so changes start from the stored values.
			if (!currentDataRow.Updated)
				currentDataRow.Update();
			TdbCheck(TurboDBEngine.TdbTableEdit(tableHdl), "Beginning editing");
			editMode = EditMode.Edit;
		}

		public void CancelEdit()
		{
			CheckOpen();

			// Cancelling an append moves the cursor off the new row, so it is bracketed by the
			// moving events; cancelling an edit leaves the position as it is.
			if (editMode == EditMode.Add)
			{
				OnRecordMoving();
				TdbCheck(TurboDBEngine.TdbTableAppendCancel(tableHdl), "Cancelling append");
				OnRecordMoved();
			}
			else if (editMode == EditMode.Edit)
				TdbCheck(TurboDBEngine.TdbTableEditCancel(tableHdl), "Cancelling edit");
			else
				throw new TurboDBException("Record set is not in edit mode");

			// Reached only after a successful cancel; an engine failure throws through TdbCheck
			// and the mode stays as it was.
			editMode = EditMode.None;
		}

		public void Close()
		{
			// Does nothing when no handle exists.
			if (tableHdl != 0)
			{
				// The handle is released and both handles are zeroed, so IsOpen is already false
				// when listeners are notified.
				TurboDBEngine.TdbTableDelete(tableHdl);
				tableHdl = 0;
				rltnHdl = 0;
				if (RecordSetChanged != null)
					RecordSetChanged(this, EventArgs.Empty);
			}
		}

		public void Delete()
		{
			OnRecordChanging(TurboDBRecordAction.Delete);

			if (!allowDelete)
				throw new InvalidOperationException("Deleting is not allowed");

			OnRecordMoving();
			TdbCheck(TurboDBEngine.TdbTableDeleteRecord(tableHdl), "Deleting record");
			// Once the last record is gone, both flags are set so BOF and EOF report an empty set.
			if (RecordCount == 0)
			{
				bof = eof = true;
			}
			currentDataRow.Invalidate();
			OnRecordMoved();

			OnRecordChanged(TurboDBRecordAction.Delete);
		}

		public void EndEdit()
		{
			CheckOpen();
			CheckEdit();

			// With nothing changed there is nothing to write, so the edit or append is cancelled
			// instead.
			if (currentDataRow.Modified)
			{
				if (editMode == EditMode.Add)
				{
					OnRecordChanging(TurboDBRecordAction.Insert);
					// The full record buffer is written first, the blobs after it, and only then
					// is the append confirmed.
					TurboDBEngine.TdbTableSetRecord(tableHdl, currentDataRow.RecordBuffer, RecordSize);
					WriteBlobs();
					TdbCheck(TurboDBEngine.TdbTableAppendConfirm(tableHdl), "Ending append");
					currentDataRow.Update();
					// The mode is cleared before MoveToEOF because MoveToEOF calls CheckNoEdit,
					// which would otherwise call EndEdit again.
					editMode = EditMode.None;
					// MoveToEOF followed by Prior leaves the cursor on the last record of the set
					// in its current order.
					MoveToEOF();
					Prior();
					OnRecordChanged(TurboDBRecordAction.Insert);
				}
				else if (editMode == EditMode.Edit)
				{
					OnRecordChanging(TurboDBRecordAction.Update);
					TurboDBEngine.TdbTableSetRecord(tableHdl, currentDataRow.RecordBuffer, RecordSize);
					WriteBlobs();
					TdbCheck(TurboDBEngine.TdbTableEditConfirm(tableHdl), "Ending edit");
					currentDataRow.Update();
					editMode = EditMode.None;
					OnRecordChanged(TurboDBRecordAction.Update);
				}
			}
			else
				CancelEdit();
		}

		public bool Find(string searchCondition)
		{
			CheckOpen();
			CheckNoEdit();

			// The search condition is installed as an SQL filter in mode 1, and GotoMark then
			// moves to a matching record.
			TdbCheck(TurboDBEngine.TdbTableSetSqlFilter(tableHdl, searchCondition, 1), "Setting filter " + rowFilter);
			OnRecordMoving();
			int ret = TurboDBEngine.TdbTableGotoMark(tableHdl, 1, 1);
			// -11 signals no match and is returned as false rather than thrown; other negative
			// codes throw.
			if (ret != -11)
				TdbCheck(ret, "Finding record");
			// A match puts the cursor on a real record, so both flags are cleared; on no match
			// they keep their values.
			if (ret >= 0)
				bof = eof = false;
			currentDataRow.Invalidate();
			OnRecordMoved();
			return ret >= 0;
		}

		public Type GetFieldType(int i)
		{
			// The ordinal is checked against FieldCount, so this throws while the set is closed.
			CheckFieldIndex(i);

			return TurboDBEngine.EngineTypeToCLSType(fieldDefs[i].FldType);
		}

		public string GetName(int i)
		{
			CheckFieldIndex(i);

			return fieldDefs[i].Name;
		}

		public DataTable GetSchemaTable()
		{
			CheckOpen();

			// retrieve information on indexes

			DataTable ret = new DataTable();

			// Collects "table.column" keys of indexes with a single field, used below to mark
			// fields unique.
			StringCollection uniqueColumns = new StringCollection();

			int i;

			for (i = 0; i < baseFields.Length; i++)
			{
				// eliminate multiple tables

				bool found = false;

				int j;

				// Only the first field of each distinct base table name queries that table's
				// indexes; later fields with the same table name are skipped.
				for (j = 0; j < i; j++)
					if (baseFields[j].tableName == baseFields[i].tableName)
					{
						found = true;
						break;
					}

				if (!found)
				{
					// This local shadows the field; it is the relation handle of the base table,
					// looked up by name in the session.
					short rltnHdl = TurboDBEngine.TdbSessFindRltnHdl(SessionHdl, baseFields[i].tableName);

					StringBuilder indexNames = new StringBuilder(1023);

					// Index names come back as one comma-separated string.
					TurboDBEngine.TdbRltnGetIndexNames(rltnHdl, indexNames, (short) indexNames.Capacity);

					int p = 0;

					// Walks the string one name at a time. With "A,B": p=0 gives q=1 and "A", then
					// p=2 gives q=3 and "B", and p=4 ends the loop. An empty list still runs once,
					// with an empty name.
					do
					{
						int q = indexNames.ToString().IndexOf(',', p);

						if (q < 0)
							q = indexNames.Length;

						StringBuilder desc = new StringBuilder(255);

						short result = TurboDBEngine.TdbRltnGetIndexDesc(rltnHdl, indexNames.ToString().Substring(p, q - p), desc, (short) desc.Capacity, true, false);

						// Kept only when the engine returns 1 and the description has no comma, so
						// the index lists a single field.
						if (result == 1 && desc.ToString().IndexOf(',') < 0)
							uniqueColumns.Add(baseFields[i].tableName + '.' + desc.ToString());

						p = q + 1;
					} while (p < indexNames.Length);
				}
			}
			// Marks each field whose table and column match a recorded single-field index.
			for (i = 0; i < baseFields.Length; i++)
			{
				if (uniqueColumns.IndexOf(baseFields[i].tableName + '.' + baseFields[i].columnName) >= 0)
					baseFields[i].unique = true;
			}

			// Column names follow the ADO.NET schema-table layout, with a TurboDBType column
			// appended at the end.
			ret.Columns.Add("ColumnName", typeof(string));
			ret.Columns.Add("ColumnOrdinal", typeof(int));
			ret.Columns.Add("ColumnSize", typeof(int));
			ret.Columns.Add("NumericPrecision", typeof(short));
			ret.Columns.Add("NumericScale", typeof(short));
			ret.Columns.Add("DataType", typeof(Type));
			ret.Columns.Add("ProviderType", typeof(TurboDBType));
			ret.Columns.Add("IsLong", typeof(bool));
			ret.Columns.Add("AllowDBNull", typeof(bool));
			ret.Columns.Add("IsReadOnly", typeof(bool));
			ret.Columns.Add("IsRowVersion", typeof(bool));
			ret.Columns.Add("IsUnique", typeof(bool));
			ret.Columns.Add("IsKey", typeof(bool));
			ret.Columns.Add("IsAutoIncrement", typeof(bool));
			ret.Columns.Add("BaseSchemaName", typeof(string));
			ret.Columns.Add("BaseCatalogName", typeof(string));
			ret.Columns.Add("BaseTableName", typeof(string));
			ret.Columns.Add("BaseColumnName", typeof(string));
			ret.Columns.Add("TurboDBType", typeof(TurboDBType));

			// One row per field, with values placed by position in the order the columns were
			// added.
			for (i = 0; i < FieldCount; i++)
			{
				object[] row = new object[19];
		
				row[0] = fieldDefs[i].Name;
				row[1] = fieldDefs[i].No;
				// Only these two types report their declared size; memo, binary and row-version types report
				// int.MaxValue, and all others a fixed 40.
				if (fieldDefs[i].FldType == TurboDBEngine.FIELD_STRING || fieldDefs[i].FldType == TurboDBEngine.FIELD_VARCHAR)
					row[2] = fieldDefs[i].Param;
				else if (fieldDefs[i].FldType == TurboDBEngine.FIELD_MEMO || fieldDefs[i].FldType == TurboDBEngine.FIELD_BINARY || fieldDefs[i].FldType == TurboDBEngine.FIELD_ROWVERSION)
					row[2] = int.MaxValue;
				else
					row[2] = 40;							// or any value, use 40 to avoid synchronization troubles with dates etc.
				// Precision and scale are fixed at 10 and 2 for every field.
				row[3] = 10;
				row[4] = 2;
				row[5] = GetFieldType(i);
				row[6] = TurboDBEngine.EngineTypeToTurboDBType(fieldDefs[i].FldType);
				row[7] = fieldDefs[i].FldType == TurboDBEngine.FIELD_BINARY || fieldDefs[i].FldType == TurboDBEngine.FIELD_MEMO;
				// Nullable when the field is binary or memo, or when bit value 8 is set in the
				// field options.
				row[8] = fieldDefs[i].FldType == TurboDBEngine.FIELD_BINARY || fieldDefs[i].FldType == TurboDBEngine.FIELD_MEMO || (fieldDefs[i].Options & 8) == 8;
				row[9] = IsReadOnly(i);
				row[10] = fieldDefs[i].FldType == TurboDBEngine.FIELD_AUTO_INC;
				// Auto-increment fields are reported unique even without an index.
				row[11] = baseFields[i].unique || fieldDefs[i].FldType == TurboDBEngine.FIELD_AUTO_INC;
				row[12] = fieldDefs[i].FldType == TurboDBEngine.FIELD_AUTO_INC;
				row[13] = fieldDefs[i].FldType == TurboDBEngine.FIELD_AUTO_INC;
				// Schema and catalog names are left null.
				row[14] = null;
				row[15] = null;
				row[16] = baseFields[i].tableName;
				row[17] = baseFields[i].columnName;
				row[18] = TurboDBEngine.EngineTypeToTurboDBType(fieldDefs[i].FldType);

				ret.Rows.Add(row);
			}

			return ret;
		}

		public TurboDBType GetTurboDBType(int i)
		{
			CheckFieldIndex(i);

			return TurboDBEngine.EngineTypeToTurboDBType(fieldDefs[i].FldType);
		}

		public bool IsReadOnly(int i)
		{
			// Only AutoInc fields count as read-only; GetTurboDBType validates the index.
			return GetTurboDBType(i) == TurboDBType.AutoInc;
		}

		/// <summary>
		/// Stores the master's new position and rebuilds the handle, so a detail set's rows follow
		/// the new master record; does nothing while closed.
		/// </summary>
		public void MasterMoved(int position)
		{
			if (IsOpen)
			{
				masterPosition = position;
				ReOpen();
			}
		}

		/// <summary>
		/// Moves delta records in logical order and returns whether it landed on a record. It does
		/// not call CheckOpen itself; Next and Prior do before calling it.
		/// </summary>
		public bool MoveBy(int delta)
		{
			CheckNoEdit();
			OnRecordMoving();
			// When the sort uses a reverse index, the engine cursor is moved the other way.
			if (reverseOrder)
				delta = -delta;
			int ret;
			// From before-first, the engine is put on the first record, which already counts as
			// one step. Example: bof with MoveBy(1) calls TdbTableFirst, then TdbTableMoveBy(0),
			// and ends on the first record.
			if (bof)
			{
				ret = TurboDBEngine.TdbTableFirst(tableHdl);
				currentDataRow.Invalidate();
				delta -= 1;
			}
			else if (eof)
			{
				// The end works the same way: TdbTableLast counts as one step back, so MoveBy(-1)
				// from eof ends on the last record through a move of 0.
				ret = TurboDBEngine.TdbTableLast(tableHdl);
				currentDataRow.Invalidate();
				delta += 1;
			}
			else
				ret = 0;
			// A failed First or Last skips the move and falls through to the error handling with
			// its code.
			if (ret >= 0)
			{
				ret = TurboDBEngine.TdbTableMoveBy(tableHdl, delta);
				currentDataRow.Invalidate();
			}
			if (ret >= 0)
			{
				bof = eof = false;
			}
			else if (ret == -11)
			{
				if (delta <= 0)
					bof = true;
				else
					eof = true;
				currentDataRow.Invalidate();
			}
			else
				TdbCheck(ret, "Moving in record set");
			OnRecordMoved();
			return ret >= 0;
		}

		/// <summary>
		/// Positions before the first record by setting flags only; the engine cursor stays where
		/// it is, and MoveBy resolves the flag on the next step.
		/// </summary>
		public void MoveToBOF()
		{
			CheckOpen();
			CheckNoEdit();
			OnRecordMoving();
			// In reverse order the logical start is the physical end, so eof is set, and bof only
			// when the set is empty; an empty set ends with both flags true in either order.
			if (reverseOrder)
			{
				bof = RecordCount <= 0;
				eof = true;
			}
			else
			{
				bof = true;
				eof = RecordCount <= 0;
			}
			currentDataRow.Invalidate();
			OnRecordMoved();
		}

		public void MoveToEOF()
		{
			CheckOpen();
			CheckNoEdit();
			OnRecordMoving();
			// Mirror of MoveToBOF: in reverse order the logical end is the physical start.
			if (reverseOrder)
			{
				bof = true;
				eof = RecordCount <= 0;
			}
			else
			{
				bof = RecordCount <= 0;
				eof = true;
			}
			currentDataRow.Invalidate();
			OnRecordMoved();
		}
		
		public bool Next()
		{
			CheckOpen();
			// MoveBy commits any pending edit before moving.
			currentDataRow.Invalidate();
			return MoveBy(1);
		}

		public void Open()
		{
			// Opening twice throws; the property setters rebuild the handle through ReOpen
			// instead.
			if (IsOpen)
				throw new InvalidOperationException("This record set is already open");

			// The handle is built first, then a new data row bound to this set.
			ReCreateHandle();
			currentDataRow = new TurboDBDataRow(this);
			
			// retrieve table structure

			fieldDefs = new TurboDBEngine.FieldSpec[FieldCount];
			// Both arrays are sized by FieldCount, which now reads from the new handle.
			baseFields = new BaseField[FieldCount];
			short i;
			// Engine field numbers run from 1 to FieldCount and are stored at index i - 1; base
			// table and column names start empty.
			for (i = 1; i <= FieldCount; i++)
			{
				TurboDBEngine.TdbTableGetFieldSpec(tableHdl, i, out fieldDefs[i - 1]);
				baseFields[i - 1].tableName = "";
				baseFields[i - 1].columnName = "";
			}

			for (i = 0; i < fieldDefs.Length; i++)
			{
				// For link and relation fields, the target relation is looked up through the
				// connection so its handle exists; a failed lookup is ignored and does not stop
				// Open.
				if (TurboDBEngine.EngineTypeToTurboDBType(fieldDefs[i].FldType) == TurboDBType.Link || TurboDBEngine.EngineTypeToTurboDBType(fieldDefs[i].FldType) == TurboDBType.Relation)
				{
					string relationName = fieldDefs[i].SelectOrLink;

					try
					{
						((TurboDBConnection) command.Connection).Implementation.GetRltnHdl(relationName);
					}
					catch (TurboDBException)
					{
						// just ignored
					}
				}
			}

			// Listeners get a PropertyDescriptorAdded change, because the field list has just been
			// loaded.
			if (RecordSetChanged != null)
				RecordSetChanged(this, new System.ComponentModel.ListChangedEventArgs(System.ComponentModel.ListChangedType.PropertyDescriptorAdded, null));
		}

		public bool Prior()
		{
			CheckOpen();
			currentDataRow.Invalidate();
			return MoveBy(-1);
		}

// Implementation of IDataRecord


		public bool IsDBNull(int i)
		{
			// All IDataRecord getters read the buffered row through CurrentDataRow, which throws
			// unless the set is open and on a record.
			return CurrentDataRow.IsDBNull(i);
		}

		public bool GetBoolean(int i)
		{
			return CurrentDataRow.GetBoolean(i);
		}

		public byte GetByte(int i)
		{
			return CurrentDataRow.GetByte(i);
		}

		public Int16 GetInt16 (int i)
		{
			return CurrentDataRow.GetInt16(i);
		}

		public Int32 GetInt32 (int i)
		{
			return CurrentDataRow.GetInt32(i);
		}

		public Int64 GetInt64 (int i)
		{
			return CurrentDataRow.GetInt64(i);
		}

		public float GetFloat(int i)
		{
			return CurrentDataRow.GetFloat(i);
		}

		public double GetDouble(int i)
		{
			return CurrentDataRow.GetDouble(i);
		}

		public Decimal GetDecimal(int i)
		{
			return CurrentDataRow.GetDecimal(i);
		}

		public char GetChar(int i)
		{
			return CurrentDataRow.GetChar(i);
		}

		public string GetString(int i)
		{
			return CurrentDataRow.GetString(i);
		}

		public DateTime GetDateTime (int i)
		{
			return CurrentDataRow.GetDateTime(i);
		}

		public Guid GetGuid(int i)
		{
			return CurrentDataRow.GetGuid(i);
		}

		public long GetChars(int i, long fieldOffset, char[] buffer, int bufferOffset, int length)
		{
			return CurrentDataRow.GetChars(i, fieldOffset, buffer, bufferOffset, length);
		}

		public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferOffset, int length)
		{
			return CurrentDataRow.GetBytes(i, fieldOffset, buffer, bufferOffset, length);
		}

		public object this[string name]
		{
			// Name lookup goes through GetOrdinal, which yields -1 for an unknown name, and that
			// value is passed on.
			get { return ((IDataRecord) this)[GetOrdinal(name)]; }
			// Writing by name needs Edit or Add mode, which SetValue checks.
			set { SetValue(GetOrdinal(name), value); }
		}

		object IDataRecord.this[int i]
		{
			get { return GetValue(i); }
		}

		public object GetValue(int i)
		{
			return CurrentDataRow.GetValue(i);
		}

		public int GetValues(object[] values)
		{
			return CurrentDataRow.GetValues(values);
		}

		/// <summary>
		/// An exact, case-sensitive match is tried first, and a case-insensitive search runs only
		/// if none is found. When nothing matches, -1 is returned instead of an exception.
		/// </summary>
		public int GetOrdinal(string name)
		{
			int i;
			int ordinal = -1;

			for (i = 0; i < fieldDefs.Length; i++)
				if (fieldDefs[i].Name == name)
				{
					ordinal = i;
					break;
				}
			if (ordinal < 0)
			{
				for (i = 0; i < fieldDefs.Length; i++)
					if (String.Compare(fieldDefs[i].Name, name, true) == 0)
					{
						ordinal = i;
						break;
					}
			}
			return ordinal;
		}

		public string GetDataTypeName(int i)
		{
			// Reads fieldDefs without CheckFieldIndex, so a bad ordinal raises
			// IndexOutOfRangeException from the array access.
			return TurboDBEngine.GetTurboDBTypeName(TurboDBEngine.EngineTypeToTurboDBType(fieldDefs[i].FldType));
		}

		public IDataReader GetData(int i)
		{
			// Nested readers are not provided; the result is always null.
			return null;
		}

		public void SetBoolean(int i, bool value, bool isNull)
		{
			// Each setter requires Edit or Add mode and writes only into the buffered row; nothing
			// reaches the engine until EndEdit. In Add mode BOF and EOF read false, so the new row
			// passes CurrentDataRow's position check.
			CheckEdit();
			CurrentDataRow.SetBoolean(i, value, isNull);
		}

		public void SetByte(int i, byte value, bool isNull)
		{
			CheckEdit();
			CurrentDataRow.SetByte(i, value, isNull);
		}

		public void SetInt16(int i, Int16 value, bool isNull)
		{
			CheckEdit();
			CurrentDataRow.SetInt16(i, value, isNull);
		}

		public void SetInt32(int i, Int32 value, bool isNull)
		{
			CheckEdit();
			CurrentDataRow.SetInt32(i, value, isNull);
		}

		public void SetInt64(int i, Int64 value, bool isNull)
		{
			CheckEdit();
			CurrentDataRow.SetInt64(i, value, isNull);
		}

		public void SetFloat(int i, float value, bool isNull)
		{
			CheckEdit();
			CurrentDataRow.SetFloat(i, value, isNull);
		}

		public void SetDouble(int i, double value, bool isNull)
		{
			CheckEdit();
			CurrentDataRow.SetDouble(i, value, isNull);
		}

		public void SetDecimal(int i, Decimal value, bool isNull)
		{
			CheckEdit();
			CurrentDataRow.SetDecimal(i, value, isNull);
		}

		public void SetChar(int i, char value, bool isNull)
		{
			CheckEdit();
			CurrentDataRow.SetChar(i, value, isNull);
		}

		public void SetString(int i, String value, bool isNull)
		{
			CheckEdit();
			CurrentDataRow.SetString(i, value, isNull);
		}

		public void SetDateTime(int i, DateTime value, bool isNull)
		{
			CheckEdit();
			CurrentDataRow.SetDateTime(i, value, isNull);
		}

		public void SetGuid(int i, Guid value, bool isNull)
		{
			CheckEdit();
			CurrentDataRow.SetGuid(i, value, isNull);
		}

		/// <summary>
		/// The whole buffer is passed, with no offset or isNull flag.
		/// </summary>
		public void SetBytes(int i, byte[] buffer)
		{
			CheckEdit();
			CurrentDataRow.SetBytes(i, buffer);
		}

		public void SetChars(int i, char[] buffer)
		{
			CheckEdit();
			CurrentDataRow.SetChars(i, buffer);
		}

		public void SetValue(int i, object value)
		{
			CheckEdit();
			CurrentDataRow.SetValue(i, value);
		}

// Private stuff

		protected override void Dispose(bool disposing)
		{
			// Only an explicit Dispose closes the handle; the finalizer path does nothing here.
			if (disposing)
				Close();
		}

		private void CheckOpen()
		{
			if (!IsOpen)
				throw new InvalidOperationException("Record set must be open to execute this method");
		}

		internal void CheckFieldIndex(int i)
		{
			if (i < 0 || i >= FieldCount)
				throw new IndexOutOfRangeException("Invalid field index");
		}

		private void CheckReadData()
		{
			CheckOpen();
			
			// Uses the logical BOF/EOF, so the check passes in Add mode.
			if (BOF || EOF)
				throw new InvalidOperationException("Record set is not positioned on a valid record");
		}

		private void CheckEdit()
		{
			if (editMode != EditMode.Edit && editMode != EditMode.Add)
				throw new InvalidOperationException("Record set is not in edit mode");
		}

		/// <summary>
		/// A pending edit or append is committed through EndEdit, not discarded.
		/// </summary>
		internal void CheckNoEdit()
		{
			if (editMode == EditMode.Edit || editMode == EditMode.Add)
				EndEdit();
		}

		private void ReCreateHandle()
		{
			// An existing handle is dropped after committing any pending edit, so a reopen saves
			// that edit instead of losing it.
			if (tableHdl > 0)
			{
				// close the handle

				CheckNoEdit();
				TurboDBEngine.TdbTableDelete(tableHdl);
				tableHdl = 0;
			}
			// The connection is opened on demand.
			if (command.Connection.State != ConnectionState.Open)
			{
				command.Connection.Open();
			}
			// Without an open master set, the command itself supplies the rows; otherwise a linked
			// detail table is built.
			if (masterRecordSetView == null || masterRecordSetView.RecordSet == null || !masterRecordSetView.RecordSet.IsOpen)
			{
				// fetch to re-create handle

				if (command.CommandType == CommandType.Text)
				{
					// execute a SQL text by again create a command object without parameters

					TurboDBCommand myCommand = new TurboDBCommand(command);

					// The sort is appended as an ORDER BY to a copy, so the command's own text is
					// unchanged. Example: "select * from A" with sort "Name" runs "select * from A
					// order by Name". Text that already contains "order by", in any letter case,
					// throws.
					if (sort != "")
					{
						if (myCommand.CommandText.ToLower().IndexOf("order by") >= 0)
							throw new TurboDBException("Cannot sort result set for query with order by clause");
						
						myCommand.CommandText = myCommand.CommandText + " order by " + sort;
					}

					int queryType;
					tableHdl = myCommand.Implementation.ExecuteHandle(out queryType);
				}
				else
				{
					int queryType;
					// Non-text commands run as they are; a direct table is sorted through an index
					// in SetSort instead.
					tableHdl = command.Implementation.ExecuteHandle(out queryType);
				}
			}
			else
			{
				// handle it as a detail relation

				if (command.CommandType != CommandType.TableDirect)
					throw new TurboDBException("Detail record set must be table, not a query result set");
				// Master and detail must share one session handle.
				if (masterRecordSetView.RecordSet.Connection.Implementation.Handle != Connection.Implementation.Handle)
					throw new TurboDBException("Master record set must have same database connection as detail record set");
				// The master view is moved to masterPosition first, so the master's RecordNo used
				// below belongs to that position.
				masterRecordSetView.SyncRecordSet(masterPosition);
				// Example: detail table Orders with field CustNo and master table Customers with
				// field No give "_Orders[CustNo]=_Customers[No]" followed by a NUL character.
				string filter = '_' + command.CommandText + '[' + detailFieldNames + "]=_" + masterRecordSetView.RecordSet.Command.CommandText + '[' + masterFieldNames + ']' + '\0';
				// The engine builds the detail table from the master table handle, the detail
				// relation handle and the master's current record number.
				tableHdl = TurboDBEngine.TdbTableCreateLinkedTable(masterRecordSetView.RecordSet.Handle, command.Implementation.Connection.Implementation.GetRltnHdl(command.CommandText), masterRecordSetView.RecordSet.RecordNo, filter, "");
				TdbCheck(tableHdl, "Creating detail record set");
			}
			// Both paths end here: the relation handle is read, the cursor starts before first,
			// and eof is also set when the set is empty.
			rltnHdl = TurboDBEngine.TdbTableGetRltnHdl(tableHdl);
			bof = true;
			eof = RecordCount <= 0;

			// Null on the first Open, because Open creates the row after this call; on a reopen
			// the existing row is marked stale.
			if (currentDataRow != null)
				currentDataRow.Invalidate();
		}

		/// <summary>
		/// Single gate for reads and writes of the buffered row: it checks the position and reloads
		/// the row when it is not up to date.
		/// </summary>
		private TurboDBDataRow CurrentDataRow
		{
			get
			{
				CheckReadData();
				if (!currentDataRow.Updated)
					currentDataRow.Update();
				return currentDataRow;
			}
		}

		private short SessionHdl
		{
			get { return command.Implementation.Connection.Implementation.Handle; }
		}

		/// <summary>
		/// Rebuilds the handle in place without reloading field specs, then notifies listeners with
		/// empty arguments.
		/// </summary>
		private void ReOpen()
		{
			ReCreateHandle();
			if (RecordSetChanged != null)
				RecordSetChanged(this, EventArgs.Empty);
		}
		
		/// <summary>
		/// The parameters carry the new filters, while this.rowFilter and this.wordFilter still
		/// hold the old ones, because the property setters assign after calling.
		/// </summary>
		private void SetFilter(string rowFilter, string wordFilter)
		{
			// Any old filter is deactivated and cleared before a new one is set.
			if (this.rowFilter != "" || this.wordFilter != "")
			{
				TurboDBEngine.TdbTableActivateFilter(tableHdl, 0);
				TurboDBEngine.TdbTableSetFilter(tableHdl, "", 1);
			}

			if (rowFilter != "" || wordFilter != "")
			{
				StringBuilder s = new StringBuilder(1024);

				if (rowFilter != "")
					TdbCheck(TurboDBEngine.TdbTableSetFilter(tableHdl, rowFilter, 1), "Setting filter " + rowFilter);

				if (wordFilter != "")
				{
					// A word filter needs a relation handle, which only a set with a positive
					// rltnHdl has.
					if (rltnHdl <= 0)
						throw new TurboDBException("Word filter can only be applied to direct table command result sets");

					TdbCheck(TurboDBEngine.TdbRltnFullTextIndexGetIndexNames(rltnHdl, s, 255), "Retrieving  full-text indexes");
					if (s.Length == 0)
						throw new TurboDBException("There is no full-text index available for this record set");
					// Split with a count of 1 returns the whole string as its only element, so
					// names[0] holds everything the engine returned; the same applies to relations
					// below.
					string[] names = s.ToString().Split(new char[] { ',' }, 1);

					short indexRltnHdl = TurboDBEngine.TdbSessFindRltnHdl(SessionHdl, names[0]);
					// The buffer s is reused for the relation names of that index.
					TdbCheck(TurboDBEngine.TdbRltnFullTextIndexGetRelationNames(this.rltnHdl, indexRltnHdl, s, 1023), "Retreiving relation names");
					string[] relations = s.ToString().Split(new char[] { ',' }, 1);

					TurboDBEngine.FullTextSearch search;
			
					search.IndexTable = names[0];
					search.RelationList = relations[0];
					search.Expression = wordFilter;
					search.ExtendedCharSet = "";
					search.Operators = "";
					search.Mask = 0;
					// markGroupOp is 0 when no row filter is set and 1 when one was set above.
					byte markGroupOp = rowFilter == ""? (byte) 0: (byte) 1;
					TdbCheck(TurboDBEngine.TdbTableMarkFullText (tableHdl, ref search, markGroupOp, 0), "Setting word filter");
				}
				
				// The filters take effect only once activated, and the cursor is then put before
				// the first remaining record.
				TdbCheck(TurboDBEngine.TdbTableActivateFilter(tableHdl, 1), "Setting filter " + rowFilter);
				MoveToBOF();
			}

			// Reset is raised even when both new filters are empty, that is, after a plain clear.
			if (RecordSetChanged != null)
				RecordSetChanged(this, new System.ComponentModel.ListChangedEventArgs(System.ComponentModel.ListChangedType.Reset, 0));
		}

		/// <summary>
		/// Commits a row other than the current one by swapping it in for EndEdit; the finally
		/// block restores the previous row even when EndEdit throws.
		/// </summary>
		internal void EndEdit(TurboDBDataRow dataRow)
		{
			TurboDBDataRow old = currentDataRow;
			currentDataRow = dataRow;
			try
			{
				EndEdit();
			}
			finally
			{
				currentDataRow = old;
			}
		}

		/// <summary>
		/// Returns false when no index matches or the command type is neither TableDirect nor Text;
		/// the Sort setter turns false into an exception.
		/// </summary>
		private bool SetSort(string sort)
		{
			// An empty sort drops the index and returns to natural order with no reversal.
			if (sort == "")
			{
				TdbCheck(TurboDBEngine.TdbTableSetIndex(tableHdl, ""), "Setting index");
				reverseOrder = false;
				if (RecordSetChanged != null)
					RecordSetChanged(this, new System.ComponentModel.ListChangedEventArgs(System.ComponentModel.ListChangedType.Reset, 0));
				return true;
			}
			else if (command.CommandType == CommandType.TableDirect)
			{
				// parse field names

				string[] fieldNames = sort.Split(new char[] { ',' });

				// Each term is trimmed, " desc" becomes a leading '-', and " asc" is removed.
				// Example: "Name desc, Age" becomes "-Name" and "Age". The search is
				// case-sensitive, so " DESC" stays part of the name.
				for (int j = fieldNames.GetLowerBound(0); j <= fieldNames.GetUpperBound(0); j++)
				{
					fieldNames[j] = fieldNames[j].Trim();
					int d = fieldNames[j].IndexOf(" desc");
					if (d >= 0)
						fieldNames[j] = '-' + fieldNames[j].Substring(0, d);

					d = fieldNames[j].IndexOf(" asc");

					if (d >= 0)
						fieldNames[j] = fieldNames[j].Substring(0, d);
				}

				// check all table indexes for name matches

				StringBuilder buffer = new StringBuilder(1024);

				TdbCheck(TurboDBEngine.TdbRltnGetIndexNames(rltnHdl, buffer, 1023), "Retrieving index names");

				string[] indexNames = buffer.ToString().Split(new char[] { ',' });

				StringBuilder desc = new StringBuilder(1024);

				bool found = false;

				for (int i = 0; i < indexNames.Length; i++)
				{
					string copy = indexNames[i];

					TdbCheck(TurboDBEngine.TdbRltnGetIndexDesc(rltnHdl, copy, desc, 1023, true, false), "Retrieving index desriptions");

					string[] indexFields = desc.ToString().Split(new char[] { ',' });

					for (int j = 0; j < indexFields.Length; j++)
						indexFields[j] = indexFields[j].Trim();

					// try to find a matching index

					found = false;
					// An index matches when the sort fields equal the first fields of the index,
					// so an index on "Name,Age" also serves "Name". A sort with more fields than
					// the index never matches it.
					if (indexFields.Length >= fieldNames.Length)
					{
						// try a normal index first

						found = true;

						// This local shadows the field and is copied into it only when an index is
						// found.
						bool reverseOrder = false;

						for (int j = fieldNames.GetLowerBound(0); j <= fieldNames.GetUpperBound(0); j++)
						{
							if (fieldNames[j].CompareTo(indexFields[j]) != 0)
							{
								found = false;
								break;
							}
						}

						// try a reverse index next

						if (!found)
						{
							// The second pass flips every sign. "Name desc" becomes "Name" and
							// matches an index on Name, which is then read backwards. "Name, Age
							// desc" flips to "-Name" and "Age" and matches an index "-Name,Age".
							found = true;
							reverseOrder = true;

							for (int j = fieldNames.GetLowerBound(0); j <= fieldNames.GetUpperBound(0); j++)
							{
								string reverse = fieldNames[j][0] == '-'? fieldNames[j].Substring(1, fieldNames[j].Length - 1): '-' + fieldNames[j];

								if (reverse.CompareTo(indexFields[j]) != 0)
								{
									found = false;
									break;
								}
							}
						}

						if (found)
						{
							// set this one index - must do it, otherwise we'll have some strange behaviour on moving around
							int recNo = TurboDBEngine.TdbTableGetRecNo(tableHdl);

							TdbCheck(TurboDBEngine.TdbTableSetIndex(tableHdl, copy), "Setting index");
							this.reverseOrder = reverseOrder;

							TurboDBEngine.TdbTableSetRecNo(tableHdl, recNo);

							if (RecordSetChanged != null)
								RecordSetChanged(this, new System.ComponentModel.ListChangedEventArgs(System.ComponentModel.ListChangedType.Reset, 0));

							// The first matching index wins.
							break;
						}
					}
				}
				return found;
			}
			else
			{
				// for queries we handle it by re-creating the table, adding a sort expression

				if (command.CommandType == CommandType.Text)
				{
					// this.sort is set so that ReCreateHandle appends it as ORDER BY, and the
					// finally block restores the old value; the Sort setter stores the new one. If
					// ReCreateHandle throws, the old sort is back in place and the exception
					// propagates.
					string oldSort = this.sort;
					this.sort = sort;
					bool succeeded = false;
					try
					{
						ReCreateHandle();
						reverseOrder = false;
						if (RecordSetChanged != null)
							RecordSetChanged(this, new System.ComponentModel.ListChangedEventArgs(System.ComponentModel.ListChangedType.Reset, 0));
						succeeded = true;
					}
					finally
					{
						this.sort = oldSort;
					}
					return succeeded;
				}
				else
					return false;
			}
		}

		/// <summary>
		/// Runs during EndEdit, between writing the record and confirming it. Only fields whose
		/// buffered blob is non-null are written, using engine field number i + 1.
		/// </summary>
		private void WriteBlobs()
		{
			for (int i = 0; i < FieldCount; i++)
			{
				object blob = currentDataRow.GetBlob(i);
				if (blob != null)
				{
					switch (GetTurboDBType(i))
					{
					case TurboDBType.Memo:
						// Memo text is written as a string with its character length; WideMemo
						// uses the wide variant of the call.
						TdbCheck(TurboDBEngine.TdbTableSetBlob(tableHdl, (short) (i + 1), (string) blob, ((string) blob).Length), "Writing memo");
						break;
					case TurboDBType.WideMemo:
						TdbCheck(TurboDBEngine.TdbTableSetWideBlob(tableHdl, (short) (i + 1), (string) blob, ((string) blob).Length), "Writing wide memo");
						break;
					case TurboDBType.Blob:
						// Example: a 3-byte value is written as a 5-byte buffer, two zero bytes
						// followed by the data. DBNull or an empty array writes a null blob of
						// length 0.
						if (blob != DBNull.Value && ((byte[]) blob).Length > 0)
						{
							// write length information - tdb needs this
							byte[] buffer = new byte[((byte[]) blob).Length + 2];
							buffer[0] = 0;
							buffer[1] = 0;
							((byte[]) blob).CopyTo(buffer, 2);
							TdbCheck(TurboDBEngine.TdbTableSetBlob(tableHdl, (short) (i + 1), buffer, buffer.Length), "Writing blob");
						}
						else
							TdbCheck(TurboDBEngine.TdbTableSetBlob(tableHdl, (short) (i + 1), (byte[]) null, 0), "Writing blob");
						break;
					}
				}
			}
		}


		/// <summary>
		/// Codes -17 and -101 become an InvalidOperationException, and any other negative code
		/// becomes a TurboDBException carrying the session, context and code. Zero and positive
		/// values are returned, so callers also use this for counts and record numbers.
		/// </summary>
		internal int TdbCheck(int tdbResult, string context)
		{
			if (tdbResult == -17 || tdbResult == -101)
				throw new InvalidOperationException("The TurboDB connection has been closed");

			if (tdbResult < 0)
				throw new TurboDBException(SessionHdl, context, unchecked((short) tdbResult));

			return tdbResult;
		}

		private void Init(string dataSource)
		{
			// All three permissions default to true, and filters and sort start as empty strings,
			// since the code compares them against "" throughout.
			allowAppend = true;
			allowEdit = true;
			allowDelete = true;
			reverseOrder = false;
			rowFilter = "";
			wordFilter = "";
			sort = "";

			// Each set starts with its own command and its own connection for the data source.
			command = new TurboDBCommand("", new TurboDBConnection(dataSource));
		}

		private void OnRecordSetChanged()
		{
			if (RecordSetChanged != null)
				RecordSetChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// RecordMoving and RecordMoved bracket each cursor change, including appends, cancelled
		/// appends and deletes.
		/// </summary>
		private void OnRecordMoving()
		{
			if (RecordMoving != null)
				RecordMoving(this, new TurboDBRecordMoveEventArgs());
		}

		private void OnRecordMoved()
		{
			if (RecordMoved != null)
				RecordMoved(this, new TurboDBRecordMoveEventArgs());
		}

		/// <summary>
		/// RecordChanging and RecordChanged bracket inserts, updates and deletes, carrying the
		/// action.
		/// </summary>
		private void OnRecordChanging(TurboDBRecordAction action)
		{
			if (RecordChanging != null)
				RecordChanging(this, new TurboDBRecordChangeEventArgs(action));
		}

		private void OnRecordChanged(TurboDBRecordAction action)
		{
			if (RecordChanged != null)
				RecordChanged(this, new TurboDBRecordChangeEventArgs(action));
		}

		/// <summary>
		/// Raised with EventArgs.Empty or with ListChangedEventArgs: PropertyDescriptorAdded on
		/// Open, and Reset after filter or sort changes.
		/// </summary>
		public event EventHandler RecordSetChanged;
		public event TurboDBRecordMoveEventHandler RecordMoving;
		public event TurboDBRecordMoveEventHandler RecordMoved;
		public event TurboDBRecordChangeEventHandler RecordChanged;
		public event TurboDBRecordChangeEventHandler RecordChanging;

		private bool allowAppend;
		private bool allowDelete;
		private bool allowEdit;
		/// <summary>
		/// Base table and column of a result field, plus whether a single-field index covers it;
		/// Open sets the names to empty strings and GetSchemaTable sets the flag.
		/// </summary>
		private struct BaseField
		{
			public string tableName;
			public string columnName;
			public bool unique;
		}
		/// <summary>
		/// Parallel to fieldDefs, with the same indexes.
		/// </summary>
		private BaseField[] baseFields;
	}
}
