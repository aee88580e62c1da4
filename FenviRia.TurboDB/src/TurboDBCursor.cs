/*
 * Wraps an engine table handle as a forward-only data reader. Open reads the field specs, the base
 * table and column names, and the record size, then allocates a record buffer and a per-field blob
 * cache. Read goes to the first record while the cursor is fresh and otherwise moves by one;
 * ReadRecord then clears the blob cache and copies the current record into recordBuffer. The typed
 * getters decode fields from that buffer by 1-based engine field number. Each getter stores the
 * field index in lastField and its null state in wasNull, which IsDBNull reuses or refreshes
 * through GetValue. GetSchemaTable derives key and unique flags from the base tables' index
 * descriptions.
 */
using System;
using System.Data;
using System.Collections.Specialized;
using System.Text;

namespace FenviRia.TurboDB
{
#pragma warning disable 618
	public class TurboDBCursor : MarshalByRefObject, IDataReader
	{
		private const int maxBlockSize = 4096;

		private CommandBehavior commandBehavior;
		private int depth;
		private int recordsAffected;
		
		private struct BaseField {
			public string tableName;
			public string columnName;
			public bool key;
			public bool unique;
		}

		/// <summary>
		/// One entry per result column, index-aligned with fieldDefs; Open fills the table and
		/// column names, and the key and unique flags are set only when GetSchemaTable runs.
		/// </summary>
		private BaseField[] baseFields;

		private byte[] recordBuffer;
		private int recordSize;
		/// <summary>
		/// Per-field cache of the current record's memo, wide or binary data: null means not
		/// fetched yet, DBNull.Value means the engine reported size 0, and anything else is a
		/// byte[] or char[]; ReadRecord resets every slot.
		/// </summary>
		private object[] blobs;
		/// <summary>
		/// Null state of the most recent getter call, valid only for the field in lastField.
		/// </summary>
		private bool wasNull;
		/// <summary>
		/// True after Open or an enumerator Reset until the next Read, which then calls
		/// TdbTableFirst instead of moving by one.
		/// </summary>
		private bool fresh;
		/// <summary>
		/// Index of the field last read by a getter, or -1 right after ReadRecord, so the first
		/// IsDBNull on a new row always refetches.
		/// </summary>
		private int lastField;

		protected TurboDBConnection connection;
		protected short tableHdl = 0;

		protected short fieldCount;
		protected internal TurboDBEngine.FieldSpec[] fieldDefs;

		/// <summary>
		/// Turns a negative engine result into a TurboDBException carrying the session's last
		/// error; non-negative results are returned so callers can use them as sizes or handles.
		/// </summary>
		internal int TdbCheck(int tdbResult, string context) {
			if (tdbResult < 0) {
				throw new TurboDBException( SessionHandle, context, (short) tdbResult );
			}
			return tdbResult;
		}

		/// <summary>
		/// Calls GetChars twice: with a null buffer to get the cached length (the first call also
		/// fetches the memo into blobs), then again to copy all of it. An empty memo is cached as
		/// DBNull.Value, so it yields length 0, an empty string and wasNull true.
		/// </summary>
		private string GetMemoString(int i) {
			long length = GetChars(i, 0, null, 0, 0);
			char[] chars = new char[length];
			GetChars(i, 0, chars, 0, (int) length);
			wasNull = Convert.IsDBNull(blobs[i]);
			return new String(chars);
		}

		internal bool Fresh {
			set {
				fresh = value;
			}
			get {
				return fresh;
			}
		}

		/// <summary>
		/// Exact, case-sensitive linear search returning the first matching 0-based index, or -1;
		/// needs fieldDefs, which Open sets only for a positive handle.
		/// </summary>
		internal int FindField(string fieldName) {
			int pos = -1;
			for(int i = 0; i < fieldDefs.Length; i++) {
				if (fieldDefs[i].Name == fieldName) {
					pos = i;
					break;
				}
			}
			return pos;
		}

		/// <summary>
		/// Same rule as TdbCheck for callers that do not need the result value.
		/// </summary>
		protected void Check(int tdbResult, string context) {
			if (tdbResult < 0) {
				throw new TurboDBException( SessionHandle, context, (short) tdbResult );
			}
		}

		/// <summary>
		/// Blob data is cached only by field index, so the cache must be cleared before each new
		/// record or GetBytes and GetChars would return the previous row's data.
		/// </summary>
		protected void ReadRecord() {
			for(int i = 0; i < blobs.Length; i++) {
				blobs[i] = null;
			}
			lastField = -1;
			int tdbResult = TurboDBEngine.TdbTableGetRecord(tableHdl, recordBuffer, recordSize);
			Check(tdbResult, "Reading record");
		}

		/// <summary>
		/// Needs a live connection, so it is only usable between Open and Close.
		/// </summary>
		protected short SessionHandle {
			get {
				return connection.Implementation.Handle;
			}
		}

		/// <summary>
		/// Only auto-increment fields count as read-only.
		/// </summary>
		protected bool IsReadOnly( int i ) {
			return fieldDefs[i].FldType == TurboDBEngine.FIELD_AUTO_INC;
		}

		/// <summary>
		/// Engine field numbers are 1-based, so the loop runs i from 1 to fieldCount and stores at
		/// i - 1. A handle of 0 or less leaves the cursor without fields, so Read returns false and
		/// IsClosed is true.
		/// </summary>
		internal void Open(TurboDBConnection connection, short aTableHdl, int recordsAffected, CommandBehavior commandBehavior) {
			this.connection = connection;
			tableHdl = aTableHdl;
			this.recordsAffected = recordsAffected;
			this.commandBehavior = commandBehavior;
			depth = 1;
			fresh = true;
			if (tableHdl > 0) {
				fieldCount = TurboDBEngine.TdbTableGetNumFields(tableHdl);
				fieldDefs = new TurboDBEngine.FieldSpec[fieldCount];
				baseFields = new BaseField[fieldCount];
				for(short i = 1; i <= fieldCount; i++) {
					TurboDBEngine.TdbTableGetFieldSpec(tableHdl, i, out fieldDefs[i - 1]);

					// The buffers hold 255 characters, the same length passed to the engine as
					// each buffer's size.
					StringBuilder tableName = new StringBuilder( 255 );
					StringBuilder columnName = new StringBuilder( 255 );
					TurboDBEngine.TdbTableGetBaseField(tableHdl, i, tableName, 255, columnName, 255);
					baseFields[i - 1].tableName = tableName.ToString();
					baseFields[i - 1].columnName = columnName.ToString();
				}
				blobs = new object[fieldCount];
				recordSize = TurboDBEngine.TdbTableGetRecordSize(tableHdl);
				recordBuffer = new byte[recordSize];
			} else {
				fieldCount = 0;
				fieldDefs = null;
				recordSize = 0;
				recordBuffer = null;
			}
		}

		public TurboDBCursor() {
		}

		/// <summary>
		/// Deleting the handle and zeroing it makes IsClosed true and Read return false. The
		/// connection is closed only when the command asked for CommandBehavior.CloseConnection;
		/// the reference is dropped either way.
		/// </summary>
		public void Close() {
			TurboDBEngine.TdbTableDelete(tableHdl);
			tableHdl = 0;
			if ( connection != null && ( commandBehavior & CommandBehavior.CloseConnection ) == CommandBehavior.CloseConnection ) {
				connection.Close();
			}
			connection = null;
		}

		/// <summary>
		/// Works in three passes: it collects index field lists for each distinct base table, marks
		/// the matching baseFields as key or unique, and then builds one schema row per field in
		/// the standard ADO.NET column layout.
		/// </summary>
		public DataTable GetSchemaTable() {
			if (connection.State != ConnectionState.Open) {
				throw new System.InvalidOperationException("The TurboDBDataReader is closed.");
			}
			int i, j, k;
			short indexFieldCount;
			DataTable schemaTableDef = new DataTable();
			StringCollection uniqueKeys = new StringCollection();
			StringCollection primaryKeys = new StringCollection();

			// Only the first column of each base table triggers the index lookup; later columns
			// with the same tableName are skipped.
			for(i = 0; i < baseFields.Length; i++) {
				bool dupe = false;
				for(j = 0; j < i; j++) {
					if (baseFields[j].tableName == baseFields[i].tableName) {
						dupe = true;
						break;
					}
				}
				if (dupe) {
					continue;
				}
				short tableHandle = TurboDBEngine.TdbSessFindRltnHdl(connection.Implementation.Handle, baseFields[i].tableName);
				StringBuilder indexNames = new StringBuilder(1023);
				indexFieldCount = TurboDBEngine.TdbRltnGetIndexNames(tableHandle, indexNames, (short) indexNames.Capacity);
				// Walks the comma-separated index names, with k at the start of the current name
				// and j at the next comma or the end. For example, 'PK,IX1' gives 'PK', then k = 3
				// and 'IX1', then k = 7 ends the loop. An empty list still runs the body once with
				// an empty name.
				k = 0;
				do {
					j = indexNames.ToString().IndexOf(',', k);
					if (j < 0) {
						j = indexNames.Length;
					}
					StringBuilder indexFields = new StringBuilder(1024);
					indexFieldCount = TurboDBEngine.TdbRltnGetIndexDesc(tableHandle, indexNames.ToString().Substring(k, (j - k)), indexFields, (short) indexFields.Capacity, true, false);
					// A field list whose first character is '(' is skipped. A list of several
					// fields is stored whole as 'table.f1,f2' in primaryKeys, and a single field
					// as 'table.f1' in uniqueKeys.
					if ((indexFieldCount >= 1) && (indexFields[0] != '(')) {
						string[] pieces = indexFields.ToString().Split(',');
						if (pieces.Length > 1) {
							primaryKeys.Add(baseFields[i].tableName + "." + indexFields.ToString());
						} else if (pieces.Length == 1) {
							uniqueKeys.Add(baseFields[i].tableName + "." + indexFields.ToString());
						}
					}
					k = j + 1;
				} while(k < indexNames.Length);
			}

			// A column is flagged only when its 'table.column' text equals a stored entry exactly;
			// for example, column Id of table T matches the unique entry 'T.Id'.
			for(i = 0; i < baseFields.Length; i++) {
				if (uniqueKeys.IndexOf(baseFields[i].tableName + "." + baseFields[i].columnName) >= 0) {
					baseFields[i].unique = true;
				}
				if (primaryKeys.IndexOf(baseFields[i].tableName + "." + baseFields[i].columnName) >= 0) {
					baseFields[i].key = true;
				}
			}
		
			schemaTableDef.Columns.Add( "ColumnName", typeof(string) );
			schemaTableDef.Columns.Add( "ColumnOrdinal", typeof(int) );
			schemaTableDef.Columns.Add( "ColumnSize", typeof(int) );
			schemaTableDef.Columns.Add( "NumericPrecision", typeof(short) );
			schemaTableDef.Columns.Add( "NumericScale", typeof(short));
			schemaTableDef.Columns.Add( "DataType", typeof(Type) );
			schemaTableDef.Columns.Add( "ProviderType", typeof(TurboDBType) );
			schemaTableDef.Columns.Add( "IsLong", typeof(bool) );
			schemaTableDef.Columns.Add( "AllowDBNull", typeof(bool) );
			schemaTableDef.Columns.Add( "IsReadOnly", typeof(bool) );
			schemaTableDef.Columns.Add( "IsRowVersion", typeof(bool) );
			schemaTableDef.Columns.Add( "IsUnique", typeof(bool) );
			schemaTableDef.Columns.Add( "IsKey", typeof(bool) );
			schemaTableDef.Columns.Add( "IsAutoIncrement", typeof(bool) );
			schemaTableDef.Columns.Add( "BaseSchemaName", typeof(string) );
			schemaTableDef.Columns.Add( "BaseCatalogName", typeof(string));
			schemaTableDef.Columns.Add( "BaseTableName", typeof(string));
			schemaTableDef.Columns.Add( "BaseColumnName", typeof(string));
			schemaTableDef.Columns.Add( "TurboDBType", typeof(TurboDBType) );

			for (i = 0; i < fieldCount; i++) {
				// The 19 slots follow the order in which the columns were added above, so adding a
				// schema column means widening this array and keeping the indices aligned.
				object[] schemaRow = new object[19];
				schemaRow[0] = fieldDefs[i].Name;
				schemaRow[1] = fieldDefs[i].No;

				// ColumnSize is the declared length (Param) for string and varchar fields,
				// Int32.MaxValue for memo, binary and row-version data, and 40 for every other
				// type.
				switch(fieldDefs[i].FldType) {
					case TurboDBEngine.FIELD_STRING:
					case TurboDBEngine.FIELD_VARCHAR:
						schemaRow[2] = fieldDefs[i].Param;
						break;
					case TurboDBEngine.FIELD_MEMO:
					case TurboDBEngine.FIELD_BINARY:
					case TurboDBEngine.FIELD_ROWVERSION:
						schemaRow[2] = Int32.MaxValue;
						break;
					default:
						schemaRow[2] = 40;
						break;
				}

				// NumericPrecision and NumericScale are fixed at 10 and 2 for every field type.
				schemaRow[3] = 10;
				schemaRow[4] = 2;
				schemaRow[5] = GetFieldType(i);
				schemaRow[6] = TurboDBEngine.EngineTypeToTurboDBType(fieldDefs[i].FldType);
				schemaRow[7] = ((fieldDefs[i].FldType == TurboDBEngine.FIELD_MEMO) || (fieldDefs[i].FldType == TurboDBEngine.FIELD_BINARY));
				// AllowDBNull is true for memo and binary fields, or when the Options bit with
				// value 8 is set.
				schemaRow[8] = (((fieldDefs[i].FldType == TurboDBEngine.FIELD_MEMO) || (fieldDefs[i].FldType == TurboDBEngine.FIELD_BINARY) || ((fieldDefs[i].Options & 8) == 8)));
				schemaRow[9] = IsReadOnly(i);
				schemaRow[10] = (fieldDefs[i].FldType == TurboDBEngine.FIELD_AUTO_INC);
				// Auto-increment fields are reported as unique and key whatever the index analysis
				// found.
				schemaRow[11] = (baseFields[i].unique || (fieldDefs[i].FldType == TurboDBEngine.FIELD_AUTO_INC));
				schemaRow[12] = (baseFields[i].key || fieldDefs[i].FldType == TurboDBEngine.FIELD_AUTO_INC);
				schemaRow[13] = (fieldDefs[i].FldType == TurboDBEngine.FIELD_AUTO_INC);
				schemaRow[14] = null;                    // BaseSchemaName TurboDB doesn't support schemas
				schemaRow[15] = null;                    // BaseCatalogName
				schemaRow[16] = baseFields[i].tableName;
				schemaRow[17] = baseFields[i].columnName;
				schemaRow[18] = TurboDBEngine.EngineTypeToTurboDBType(fieldDefs[i].FldType);

				schemaTableDef.Rows.Add(schemaRow);
			}
			
			return schemaTableDef;
		}

		/// <summary>
		/// Asks the engine for the record count on each call, independent of the current position.
		/// </summary>
		internal bool HasRows {
			get {
				return ( TurboDBEngine.TdbTableRecordCount(tableHdl) > 0 );
			}
		}

		/// <summary>
		/// Only one result set exists, so this always returns false.
		/// </summary>
		public bool NextResult() {
			return false;
		}

		/// <summary>
		/// A negative engine result, from an empty table or a move past the end, returns false
		/// without calling ReadRecord, so recordBuffer keeps the previous row.
		/// </summary>
		public bool Read() {
			bool result;
			if (tableHdl <= 0) {
				result = false;
			} else {
				if (fresh) {
					result = ( TurboDBEngine.TdbTableFirst(tableHdl) >= 0 );
					fresh = false;
				} else {
					result = ( TurboDBEngine.TdbTableMoveBy( tableHdl, 1 ) >= 0 );
				}
				if (result) {
					ReadRecord();
				}
			}
			return result;
		}

		public int Depth {
			get {
				return depth;
			}
		}

		public bool IsClosed {
			get {
				return tableHdl <= 0;
			}
		}

		public int RecordsAffected {
			get {
				return recordsAffected;
			}
		}

		/// <summary>
		/// The engine decodes the field from recordBuffer by the 1-based number i + 1 as a 4-byte C
		/// int; a blank flag of 0 is taken as NULL.
		/// </summary>
		public bool GetBoolean(int i) {
			int value = 0, blank = 0;
			TurboDBEngine.TdbTableGetRecordField(tableHdl, recordBuffer, recordSize, i + 1, TurboDBEngine.EFLT_CINT, out value, 4, out blank);
			lastField = i;
			wasNull = (blank == 0);
			return (value != 0);
		}

		public byte GetByte(int i) {
			int value = 0;
			int blank = 0;
			TurboDBEngine.TdbTableGetRecordField(tableHdl, recordBuffer, recordSize, i + 1, TurboDBEngine.EFLT_CINT, out value, 4, out blank);
			lastField = i;
			wasNull = (blank == 0);
			// The cast keeps only the low 8 bits, so 300 becomes 44.
			return (byte) value;
		}

		/// <summary>
		/// The first call for a field on a row asks for the blob size with a null buffer, then
		/// fetches that many bytes into the cache; size 0 is cached as DBNull. A null buffer
		/// returns the cached length. Otherwise copying starts 2 bytes past fieldOffset and is cut
		/// to what remains; for example, a 10-byte blob with fieldOffset 0 and length 10 copies 8
		/// bytes starting at index 2.
		/// </summary>
		public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length) {
			long result;
			if (blobs[i] == null) {
				int blobSize = TurboDBEngine.TdbTableGetBlob(tableHdl, recordBuffer, (short) (i + 1) , null, 0);
				Check(blobSize, "Fetching blob data");
				if (blobSize == 0) {
					blobs[i] = DBNull.Value;
				} else {
					blobs[i] = new byte[blobSize];
					blobSize = TurboDBEngine.TdbTableGetBlob(tableHdl, recordBuffer, (short) (i + 1) , (byte[]) blobs[i], blobSize);
					Check(blobSize, "Fetching blob data");
				}
			}
			if (Convert.IsDBNull( blobs[i] )) {
				result = 0;
				wasNull = true;
			} else if (buffer == null) {
				result = ((byte[]) blobs[i]).Length;
				wasNull = false;
			} else {
				result = length;
				if (fieldOffset + 2 + length > ((byte[]) blobs[i]).Length) {
					result = ((byte[]) blobs[i]).Length - fieldOffset - 2;
				}
				Array.Copy((byte[]) blobs[i], fieldOffset + 2, buffer, bufferoffset, result);
				wasNull = false;
			}
			lastField = i;
			return result;
		}

		/// <summary>
		/// Takes the first character of GetString, so an empty string throws
		/// IndexOutOfRangeException.
		/// </summary>
		public char GetChar(int i) {
			return (GetString(i))[0];
		}

		/// <summary>
		/// Memo fields are fetched with TdbTableGetMemo and all other types with
		/// TdbTableGetWideBlob, using the same size-then-fetch pattern and a char[] cache. Copying
		/// starts at fieldoffset with no skip; for example, 5 cached chars with fieldoffset 3 and
		/// length 4 copy 2.
		/// </summary>
		public long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length) {
			long result = length;
			if (blobs[i] == null) {
				if (fieldDefs[i].FldType == TurboDBEngine.FIELD_MEMO) {
					int blobSize = TurboDBEngine.TdbTableGetMemo(tableHdl, recordBuffer, (short) (i + 1) , null, 0);
					Check(blobSize, "Fetching blob data");
					if (blobSize == 0) {
						blobs[i] = DBNull.Value;
					} else {
						blobs[i] = new char[blobSize];
						blobSize = TurboDBEngine.TdbTableGetMemo(tableHdl, recordBuffer, (short) (i + 1) , (char[]) blobs[i], blobSize);
						Check(blobSize, "Fetching blob data");
					}
				} else {
					int blobSize = TurboDBEngine.TdbTableGetWideBlob(tableHdl, recordBuffer, (short) (i + 1) , null, 0);
					Check(blobSize, "Fetching blob data");
					if (blobSize == 0) {
						blobs[i] = DBNull.Value;
					} else {
						blobs[i] = new char[blobSize];
						blobSize = TurboDBEngine.TdbTableGetWideBlob(tableHdl, recordBuffer, (short) (i + 1) , (char[]) blobs[i], blobSize);
						Check(blobSize, "Fetching blob data");
					}
				}
			}
			if (Convert.IsDBNull( blobs[i] )) {
				result = 0;
				wasNull = true;
			} else if (buffer == null) {
				result = ((char[]) blobs[i]).Length;
				wasNull = false;
			} else {
				result = length;
				if (fieldoffset + length > ((char[]) blobs[i]).Length) {
					result = ((char[]) blobs[i]).Length - fieldoffset;
				}
				Array.Copy((char[]) blobs[i], fieldoffset, buffer, bufferoffset, result);
				wasNull = false;
			}
			lastField = i;
			return result;
		}

		public IDataReader GetData(int i) {
			return null;
		}

		public string GetDataTypeName(int i) {
			return TurboDBEngine.GetTurboDBTypeName( TurboDBEngine.EngineTypeToTurboDBType( fieldDefs[i].FldType ) );
		}

		public DateTime GetDateTime(int i) {
			DateTime zero;
			
			// The driver uses one of two base dates:
			// If we're dealing with a TIME field, use DateTime(1, 1, 1)
			// For all other date-time fields, use DateTime(1899, 12, 30)
			switch (fieldDefs[i].FldType) {
				case TurboDBEngine.FIELD_TIME:
					zero = new DateTime(1, 1, 1);
					break;
				case TurboDBEngine.FIELD_DATE:
				case TurboDBEngine.FIELD_TIMESTAMP:
					zero = new DateTime(1899, 12, 30);
					break;
				// Only TIME, DATE and TIMESTAMP fields are accepted; any other type throws before
				// the record is touched.
				default:
					throw new Exception( "Unexpected field type in TurboDBDataReader.GetDateTime" );
			}
			// The value is read as a double count of days, fraction included, and added to the
			// base date; for example, a DATE of 1.5 gives 1899-12-31 12:00. A NULL returns the
			// base date itself with wasNull true.
			double value = 0;
			int blank = 0;
			TurboDBEngine.TdbTableGetRecordField(tableHdl, recordBuffer, recordSize, i + 1, TurboDBEngine.EFLT_CDOUBLE, out value, 8, out blank);
			lastField = i;
			wasNull = (blank == 0);
			if (!wasNull) {
				zero = zero.AddDays(value);
			}
			return zero;
		}

		public decimal GetDecimal(int i) {
			double value = 0;
			int blank = 0;
			TurboDBEngine.TdbTableGetRecordField(tableHdl, recordBuffer, recordSize, i + 1, TurboDBEngine.EFLT_CDOUBLE, out value, 4, out blank);
			lastField = i;
			wasNull = (blank == 0);
			// Casting a double to decimal throws OverflowException for NaN, infinity or values
			// outside decimal's range.
			return (decimal) value;
		}

		public double GetDouble(int i) {
			double value = 0;
			int blank = 0;
			TurboDBEngine.TdbTableGetRecordField(tableHdl, recordBuffer, recordSize, i + 1, TurboDBEngine.EFLT_CDOUBLE, out value, 4, out blank);
			lastField = i;
			wasNull = (blank == 0);
			return value;
		}

		/// <summary>
		/// Unlisted engine types return null; GetSchemaTable uses this for the DataType column.
		/// </summary>
		public Type GetFieldType(int i) {
			switch (fieldDefs[i].FldType) {
				case TurboDBEngine.FIELD_STRING:
					return typeof( String );
				case TurboDBEngine.FIELD_SHORT:
					return typeof( Int16 );
				case TurboDBEngine.FIELD_DOUBLE:
					return typeof( Double );
				case TurboDBEngine.FIELD_BYTE:
					return typeof( Byte );
				case TurboDBEngine.FIELD_BOOLEAN:
					return typeof( Boolean );
				case TurboDBEngine.FIELD_DATE:
					return typeof( DateTime );
				case TurboDBEngine.FIELD_MEMO:
					return typeof( String );
				case TurboDBEngine.FIELD_BLOB:
					return typeof( String );
				case TurboDBEngine.FIELD_AUTO_INC:
					return typeof( Int32 );
				case TurboDBEngine.FIELD_ALLOW_NULL:
					return typeof( String );
				case TurboDBEngine.FIELD_BINARY:
					return typeof( byte[] );
				case TurboDBEngine.FIELD_EXTENDED:
					return typeof( string );
				case TurboDBEngine.FIELD_TIME:
					return typeof( DateTime );
				case TurboDBEngine.FIELD_INT24:
					return typeof( Int32 );
				case TurboDBEngine.FIELD_TIMESTAMP:
					return typeof( DateTime );
				case TurboDBEngine.FIELD_VARCHAR:
					return typeof( String );
				case TurboDBEngine.FIELD_ROWVERSION:
					return typeof( String );
				case TurboDBEngine.FIELD_INT64:
					return typeof( Int64 );
				case TurboDBEngine.FIELD_GUID:
					return typeof( Guid );
				default:
					return null;
			}
		}

		public float GetFloat(int i) {
			double value = 0;
			int blank = 0;
			TurboDBEngine.TdbTableGetRecordField(tableHdl, recordBuffer, recordSize, i + 1, TurboDBEngine.EFLT_CDOUBLE, out value, 8, out blank);
			lastField = i;
			wasNull = (blank == 0);
			// Narrowing to float keeps about 7 significant digits.
			return (float) value;
		}

		public Guid GetGuid(int i) {
			StringBuilder value = new StringBuilder(255);
			int blank = 0;
			// The text is parsed by the Guid string constructor. Empty or unparsable text returns
			// Guid.Empty with wasNull true, so IsDBNull reports such a value as NULL.
			TurboDBEngine.TdbTableGetRecordField(tableHdl, recordBuffer, recordSize, i + 1, TurboDBEngine.EFLT_CSTRING, value, 256, out blank);
			lastField = i;
			if (value.Length == 0) {
				wasNull = true;
				return Guid.Empty;
			}
			try {
				wasNull = (blank == 0);
				return new Guid(value.ToString());
			}
			catch {
				wasNull = true;
				return Guid.Empty;
			}
		}

		public short GetInt16(int i) {
			int value = 0;
			int blank = 0;
			TurboDBEngine.TdbTableGetRecordField(tableHdl, recordBuffer, recordSize, i + 1, TurboDBEngine.EFLT_CINT, out value, 4, out blank);
			lastField = i;
			wasNull = (blank == 0);
			// The cast keeps only the low 16 bits of the 4-byte value.
			return (short) value;
		}

		public int GetInt32(int i) {
			int value = 0;
			int blank = 0;
			TurboDBEngine.TdbTableGetRecordField(tableHdl, recordBuffer, recordSize, i + 1, TurboDBEngine.EFLT_CINT, out value, 4, out blank);
			lastField = i;
			wasNull = (blank == 0);
			return value;
		}

		public long GetInt64(int i) {
			long value = 0;
			int blank = 0;
			// Uses the 8-byte C long conversion, unlike the other integer getters, which read a
			// 4-byte int.
			TurboDBEngine.TdbTableGetRecordField(tableHdl, recordBuffer, recordSize, i + 1, TurboDBEngine.EFLT_CLONG, out value, 8, out blank);
			lastField = i;
			wasNull = (blank == 0);
			return value;
		}

		public string GetName(int i) {
			return fieldDefs[i].Name;
		}

		/// <summary>
		/// Returns -1 when no name matches; the string indexer then passes -1 on to GetValue, where
		/// fieldDefs[-1] throws IndexOutOfRangeException.
		/// </summary>
		public int GetOrdinal(string name) {
			int pos = -1;
			for(short i = 0; i < fieldCount; i++) {
				if (fieldDefs[i].Name == name) {
					pos = i;
					break;
				}
			}
			return pos;
		}

		public string GetString(int i) {
			// Memo and row-version fields go through the cached GetChars path. VARCHAR is read as
			// a wide string, and every other type as a C string.
			if (fieldDefs[i].FldType == TurboDBEngine.FIELD_MEMO || fieldDefs[i].FldType == TurboDBEngine.FIELD_ROWVERSION) {
				return GetMemoString(i);
			}
			if (fieldDefs[i].FldType == TurboDBEngine.FIELD_VARCHAR) {
				StringBuilder value = new StringBuilder(255);
				int blank = 0;
				TurboDBEngine.TdbTableGetRecordFieldW(tableHdl, recordBuffer, recordSize, i + 1, TurboDBEngine.EFLT_CWIDESTRING, value, 512, out blank);
				wasNull = (blank == 0);
				lastField = i;
				return value.ToString();
			} else {
				StringBuilder value = new StringBuilder(255);
				int blank = 0;
				TurboDBEngine.TdbTableGetRecordField(tableHdl, recordBuffer, recordSize, i + 1, TurboDBEngine.EFLT_CSTRING, value, 256, out blank);
				// Underscores in TIMESTAMP text become spaces and the last 4 characters are
				// dropped, so 23 characters become 19.
				if (fieldDefs[i].FldType == TurboDBEngine.FIELD_TIMESTAMP) {
					if (value.Length >= 4) {
						value = value.Replace('_', ' ').Remove(value.Length - 4, 4);
					}
				} else if (fieldDefs[i].FldType == TurboDBEngine.FIELD_DOUBLE) { 
					// Every '.' in DOUBLE text is replaced by ','.
					value = value.Replace('.', ',');
				}
				wasNull = (blank == 0);
				lastField = i;
				return value.ToString();
			}
		}

		/// <summary>
		/// Each listed case's getter sets lastField to i and wasNull, so the IsDBNull check below
		/// reads wasNull without refetching and turns a NULL into a plain null rather than
		/// DBNull.Value.
		/// </summary>
		public object GetValue(int i) {
			object value;
			switch (fieldDefs[i].FldType) {
				case TurboDBEngine.FIELD_STRING:
					value = GetString(i);
					break;
				case TurboDBEngine.FIELD_SHORT:
					value = GetInt16(i);
					break;
				case TurboDBEngine.FIELD_DOUBLE:
					value = GetDouble(i);
					break;
				case TurboDBEngine.FIELD_BYTE:
					value = GetByte(i);
					break;
				case TurboDBEngine.FIELD_BOOLEAN:
					value = GetBoolean(i);
					break;
				case TurboDBEngine.FIELD_DATE:
					value = GetDateTime(i);
					break;
				case TurboDBEngine.FIELD_MEMO:
					value = GetString(i);
					break;
				case TurboDBEngine.FIELD_BLOB:
					value = GetString(i);
					break;
				case TurboDBEngine.FIELD_AUTO_INC:
					value = GetInt32(i);
					break;
				case TurboDBEngine.FIELD_ALLOW_NULL:
					value = GetInt32(i);
					break;
				case TurboDBEngine.FIELD_BINARY:
					// A null buffer returns only the cached length, which then sizes the array for
					// the second call.
					int length = (int) GetBytes(i, 0, null, 0, 0);
					byte[] bytes = new byte[length];
					value = bytes;
					GetBytes(i, 0, bytes, 0, length);
					break;
				case TurboDBEngine.FIELD_EXTENDED:
					value = GetString(i);
					break;
				case TurboDBEngine.FIELD_TIME:
					value = GetDateTime(i);
					break;
				case TurboDBEngine.FIELD_INT24:
					value = GetInt32(i);
					break;
				case TurboDBEngine.FIELD_TIMESTAMP:
					value = GetDateTime(i);
					break;
				case TurboDBEngine.FIELD_VARCHAR:
					value = GetString(i);
					break;
				case TurboDBEngine.FIELD_ROWVERSION:
					value = GetString(i);
					break;
				case TurboDBEngine.FIELD_INT64:
					value = GetInt64(i);
					break;
				case TurboDBEngine.FIELD_GUID:
					value = GetGuid(i);
					break;
				default:
					value = null;
					break;
			}
			if (IsDBNull(i)) {
				value = null;
			}
			return value;
		}

		/// <summary>
		/// The array must hold at least FieldCount entries; the return value is always FieldCount.
		/// </summary>
		public int GetValues(object[] values) {
			for(int i = 0; i < FieldCount; i++) {
				values[i] = GetValue(i);
			}
			return FieldCount;
		}

		/// <summary>
		/// Reuses the null state when i was the last field read; otherwise it calls GetValue just
		/// to refresh wasNull.
		/// </summary>
		public bool IsDBNull(int i) {
			if (lastField != i) {
				GetValue(i);
			}
			return wasNull;
		}

		public int FieldCount {
			get {
				return fieldCount;
			}
		}

		public object this[ String name ] {
			get {
				return GetValue( GetOrdinal( name ) );
			}
		}

		public object this[ int i ] {
			get {
				return GetValue( i );
			}
		}

		/// <summary>
		/// Dispose has the same effect as Close.
		/// </summary>
		public void Dispose() {
			Close();
		}
	}
}
