using System;
using System.Data;
using System.IO;
using System.Text;

namespace FenviRia.TurboDB
{
	/// <summary>
	/// Encapsulates a database record
	/// It is used in a TurboDBRecordSet to get or update the values of individual fields
	/// </summary>
	public class TurboDBDataRow : IDataRecord
	{
		/// <summary>
		/// Field index and recordSize are cached so each engine call can pass the buffer length
		/// without asking the record set again.
		/// </summary>
		TurboDBRecordSet   recordSet;       // Back reference to record set
		byte[]             recordBuffer;    // Binary buffer with the actual record data
		int                recordSize;      // Fixed record size, cached for performance
		object[]           blobs;           // May contain blob data
		/// <summary>
		/// Reads call AssertUpdated, which fills recordBuffer from the engine only while this flag
		/// is false.
		/// </summary>
		bool               updated;         // True if the row has been populated
		bool               modified;        // True if the row has been modified
		int                recordNo;        // 1-based logical record number, 0 if it's a new record
		/// <summary>
		/// Only one field value is cached. Every setter resets this to -1 when it writes that
		/// field, so a read never returns a stale value.
		/// </summary>
		int                lastFieldFetched;// Index of the last field value which was fetched
		bool               lastFieldWasNull;// True if above field is dbnull
		object             lastFieldValue;  // Value of the above field, to speed up Read() loop

		/// <summary>
		/// Create a new TurboDBDataRow.
		/// This constructor is intended for internal use only by TurboDBRecordSet.
		/// Call TurboDBRecordSet.CreateRecord() to create a new data row
		/// </summary>
		/// <param name="recordSet">TurboDBRecordSet object to which this data row belongs</param>
		internal TurboDBDataRow( TurboDBRecordSet recordSet )
		{
			// Buffer and blob array sizes come from the open record set, so they must be read only
			// after this check has passed.
			if ( !recordSet.IsOpen )
				throw new TurboDBException( "Record set must be open" );

			this.recordSet        = recordSet;
			this.recordBuffer     = new byte[recordSet.RecordSize];
			this.recordSize       = recordSet.RecordSize;
			// One slot per field. A null slot means "not fetched yet", and DBNull.Value means
			// "fetched and empty".
			this.blobs            = new object[recordSet.FieldCount];
			this.updated          = false;
			this.lastFieldFetched = -1;
		}

		/// <summary>
		/// Create a new TurboDBDataRow as a copy of an existing one
		/// </summary>
		/// <param name="dataRow">TurboDBDataRow object to copy</param>
		internal TurboDBDataRow( TurboDBDataRow dataRow )
		{
			this.recordSet        = dataRow.recordSet;
			this.recordSize       = dataRow.recordSize;
			// Only the fixed-size record bytes are copied. Blobs start unfetched, and recordNo
			// stays 0, so on the copy AssertBlobLoaded treats every blob as empty.
			this.recordBuffer     = (byte[]) dataRow.recordBuffer.Clone();
			this.blobs            = new object[recordSet.FieldCount];
			this.updated          = dataRow.updated;
			this.lastFieldFetched = -1;
		}

		/// <summary>
		/// Invalidate a data row, so that it will be fetched again from the server
		/// when it is used again
		/// </summary>
		internal void Invalidate()
		{
			// Blobs are cleared together with the updated flag, so memo and blob data are fetched
			// again for the new record.
			for ( int i = 0; i < blobs.Length; i ++ )
				blobs[i] = null;
			this.updated          = false;
			this.modified         = false;
			this.lastFieldFetched = -1;
		}

		/// <summary>
		/// Refresh a row from the server.
		/// This function assumes that the parent record set is positioned correctly
		/// </summary>
		internal void Update()
		{
			// Reads whatever record the table handle is positioned on, and takes the record number
			// from that same position.
			TdbCheck( TurboDBEngine.TdbTableGetRecord( TableHdl, recordBuffer, recordSize ), "Retrieving record" );
			recordNo = TurboDBEngine.TdbTableGetRecNo( TableHdl );
			updated = true;
			// A fresh read discards local edits, so the row no longer counts as modified.
			modified = false;
		}

		/// <summary>
		/// Get the byte array containing the record data
		/// </summary>
		internal byte[] RecordBuffer
		{
			get { return recordBuffer; }
		}

		/// <summary>
		/// Get TurboDB record number for this record.
		/// Returns zero if it's a new record.
		/// </summary>
		internal int RecordNo
		{
			get { return recordNo; }
		}

		/// <summary>
		/// Returns true if the record has been populated
		/// </summary>
		internal bool Updated
		{
			get { return updated; }
		}

		/// <summary>
		/// Returns true if the record has been modified
		/// </summary>
		internal bool Modified
		{
			get { return modified; }
		}


		//
		// IDataRecord implementation
		//

		/// <summary>
		/// Gets the TurboDB type of a field using its index.
		/// Note that the index is zero-based, contrary to TurboDB convention
		/// </summary>
		/// <param name="i">Zero-based index of the field</param>
		/// <returns>TurboDB data type of field at specified index</returns>
		public TurboDBType GetTurboDBType( int i )
		{
			return recordSet.GetTurboDBType( i );
		}


		/// <summary>
		/// Returns the number of columns in the data row
		/// </summary>
		/// <returns>Number of columns</returns>
		public int FieldCount
		{
			get { return recordSet.FieldCount; }
		}


		/// <summary>
		/// Returns the name of a field using its index
		/// </summary>
		public string GetName( int i )
		{
			return recordSet.GetName( i );
		}


		/// <summary>
		/// Returns the .NET Type of a given field
		/// </summary>
		/// <param name="i">Index of field</param>
		/// <returns>The .NET Type</returns>
		public Type GetFieldType( int i )
		{
			return recordSet.GetFieldType( i );
		}


		/// <summary>
		/// Retrieves the index of a field by name
		/// </summary>
		/// <param name="name">Name of field to lookup</param>
		/// <returns>Index of specified field</returns>
		public int GetOrdinal( string name )
		{
			return recordSet.GetOrdinal( name );
		}


		/// <summary>
		/// Returns the TurboDB type name of a field using its index
		/// Note that the index is zero-based, contrary to TurboDB convention
		/// </summary>
		public string GetDataTypeName( int i )
		{
			return recordSet.GetDataTypeName( i );
		}


		/// <summary>
		/// Checks if a field has a null value
		/// </summary>
		/// <param name="i">Index of field</param>
		/// <returns>True if the field at the specified index is null</returns>
		public bool IsDBNull( int i )
		{
			return Convert.IsDBNull( GetValue( i ) );
		}


		/// <summary>
		/// Get a boolean field 
		/// </summary>
		/// <param name="i">Index of field</param>
		/// <returns>Value of specified field</returns>
		public bool GetBoolean( int i )
		{
			// The cache is checked before the index is validated, so a cached field costs no
			// engine call.
			if ( i == lastFieldFetched )
				return (bool) lastFieldValue;

			CheckFieldIndex( i );
			AssertUpdated();
			
			int intValue;
			int isNull;
			// The engine counts fields from 1, so the zero-based index is shifted by one. isNull
			// is nonzero when the field holds a value and 0 when it is null.
			TdbCheck( TurboDBEngine.TdbTableGetRecordField( TableHdl, recordBuffer, recordSize, i+1, TurboDBEngine.EFLT_CINT, out intValue, 255, out isNull ), "Retrieving boolean value" );

			// The cache stores a null flag, which is the inverse of the engine's out value.
			SetLastField( i, intValue != 0, isNull == 0 );
			return (intValue != 0);
		}


		/// <summary>
		/// Get an unsigned byte field 
		/// </summary>
		/// <param name="i">Index of field</param>
		/// <returns>Value of specified field</returns>
		public byte GetByte( int i )
		{
			return (byte) GetInt32( i );
		}


		/// <summary>
		/// Get an int16 field 
		/// </summary>
		/// <param name="i">Index of field</param>
		/// <returns>Value of specified field</returns>
		public short GetInt16( int i )
		{
			return (short) GetInt32( i );
		}


		/// <summary>
		/// Get an int32 field 
		/// </summary>
		/// <param name="i">Index of field</param>
		/// <returns>Value of specified field</returns>
		public int GetInt32( int i )
		{
			if ( i == lastFieldFetched )
				return (int) lastFieldValue;

			CheckFieldIndex( i );
			AssertUpdated();
			
			int intValue;
			int isNull;
			// Type code 1 with a 4-byte target reads an integer. Byte and SmallInt getters narrow
			// this result with a plain cast.
			TdbCheck( TurboDBEngine.TdbTableGetRecordField( TableHdl, recordBuffer, recordSize, i + 1, TurboDBEngine.EFLT_CINT, out intValue, 4, out isNull ), "Retrieving int32 value" );

			SetLastField( i, intValue, isNull == 0 );
			return intValue;
		}


		/// <summary>
		/// Get an int64 field 
		/// </summary>
		/// <param name="i">Index of field</param>
		/// <returns>Value of specified field</returns>
		public long GetInt64( int i )
		{
			if ( i == lastFieldFetched )
				return (long) lastFieldValue;

			CheckFieldIndex( i );
			AssertUpdated();
			
			long intValue;
			int isNull;
			// Type code 6 reads a 64-bit integer.
			TdbCheck( TurboDBEngine.TdbTableGetRecordField( TableHdl, recordBuffer, recordSize, i + 1, TurboDBEngine.EFLT_CLONG, out intValue, 255, out isNull ), "Retrieving int64 value" );

			SetLastField( i, intValue, isNull == 0 );
			return intValue;
		}


		/// <summary>
		/// Get a single precision real field 
		/// </summary>
		/// <param name="i">Index of field</param>
		/// <returns>Value of specified field</returns>
		public float GetFloat( int i )
		{
			return (float) GetDouble( i );
		}


		/// <summary>
		/// Get a double precision real field 
		/// </summary>
		/// <param name="i">Index of field</param>
		/// <returns>Value of specified field</returns>
		public double GetDouble( int i )
		{
			if ( i == lastFieldFetched )
				return (double) lastFieldValue;

			CheckFieldIndex( i );
			AssertUpdated();
			
			double floatValue;
			int isNull;
			// Type code 2 reads an 8-byte double. Float and Decimal getters convert from this
			// value.
			TdbCheck( TurboDBEngine.TdbTableGetRecordField( TableHdl, recordBuffer, recordSize, i + 1, TurboDBEngine.EFLT_CDOUBLE, out floatValue, 8, out isNull ), "Retrieving double value" );

			SetLastField( i, floatValue, isNull == 0 );
			return floatValue;
		}


		/// <summary>
		/// Get a decimal field 
		/// </summary>
		/// <param name="i">Index of field</param>
		/// <returns>Value of specified field</returns>
		public decimal GetDecimal( int i )
		{
			return (decimal) GetDouble( i );
		}


		/// <summary>
		/// Get a character field 
		/// </summary>
		/// <param name="i">Index of field</param>
		/// <returns>Value of specified field</returns>
		public char GetChar( int i )
		{
			// Throws IndexOutOfRangeException on an empty string or a null value.
			return GetString( i )[0];
		}


		/// <summary>
		/// Get a string field 
		/// </summary>
		/// <param name="i">Index of field</param>
		/// <returns>Value of specified field</returns>
		public string GetString( int i )
		{
			if ( i == lastFieldFetched )
				return (string) lastFieldValue;

			CheckFieldIndex( i );
			AssertUpdated();

			// 1024 characters of capacity are reserved, and 2 less is passed as the limit. This
			// keeps the engine's writes inside the StringBuilder, whose size must stay fixed for
			// the link call.
			short bufferSize = 1024;
			StringBuilder s = new StringBuilder( bufferSize );	// Initial capacity, a good compromise since we need it fixed for links
			bufferSize -= 2;
			int isNull;

			if ( GetTurboDBType( i ) == TurboDBType.Link )
			{
				int intValue;
				// A Link field stores a record id. Its display text is looked up from that id in a
				// second call.
				TdbCheck( TurboDBEngine.TdbTableGetRecordField( TableHdl, recordBuffer, recordSize, i + 1, TurboDBEngine.EFLT_CINT, out intValue, 4, out isNull ), "Retrieving record id value" );
				TdbCheck( TurboDBEngine.TdbTableGetLinkInfo1( TableHdl, (short) (i + 1), intValue, s, bufferSize ), "Retrieving string value" );
				// For Link and Relation fields an empty text counts as null, because the length is
				// used as the "has value" flag.
				isNull = s.Length;
			}
			else if ( GetTurboDBType( i ) == TurboDBType.Relation )
			{
				// Relation text is read by field name from the table's current position, not from
				// recordBuffer.
				TdbCheck( TurboDBEngine.TdbTableGetStr( TableHdl, GetName(i), s, bufferSize ), "Retrieving string value" );
				isNull = s.Length;
			}
			else if ( GetTurboDBType( i ) == TurboDBType.WideString )
			{
				// Type code 5 reads wide characters. Type code 3 below reads a plain string.
				TdbCheck( TurboDBEngine.TdbTableGetRecordFieldW( TableHdl, recordBuffer, recordSize, i + 1, TurboDBEngine.EFLT_CWIDESTRING, s, bufferSize, out isNull ), "Retrieving string value" );
			}
			else
			{
				TdbCheck( TurboDBEngine.TdbTableGetRecordField( TableHdl, recordBuffer, recordSize, i + 1, TurboDBEngine.EFLT_CSTRING, s, bufferSize, out isNull ), "Retrieving string value" );
			}
			
			SetLastField( i, s.ToString(), isNull == 0 );
			// The cached value is the text even when null, but the caller receives null.
			return isNull != 0 ? s.ToString() : null;
		}


		/// <summary>
		/// Get a guid field
		/// </summary>
		/// <param name="i">Index of field</param>
		/// <returns>Value of specified field</returns>
		public Guid GetGuid( int i )
		{
			string s = GetString( i );
			// Relies on GetString having just set lastFieldWasNull for this field, including when
			// the value came from the cache.
			return lastFieldWasNull ? Guid.Empty : new Guid( s );
		}



		/// <summary>
		/// Get a date/time field 
		/// </summary>
		/// <param name="i">Index of field</param>
		/// <returns>Value of specified field</returns>
		public DateTime GetDateTime( int i )
		{
			if ( i == lastFieldFetched )
				return (DateTime) lastFieldValue;

			CheckFieldIndex( i );
			AssertUpdated();
			
			DateTime dTime;
			int isNull, intValue;
			double doubleValue;
			if ( GetTurboDBType( i ) == TurboDBType.Time )
			{
				TdbCheck( TurboDBEngine.TdbTableGetRecordField( TableHdl, recordBuffer, recordSize, i + 1, TurboDBEngine.EFLT_CINT, out intValue, 4, out isNull ), "Retrieving datetime value" );
				// Time is stored as an integer and read as milliseconds after 0001-01-01. For
				// example, 3600000 gives 01:00. A null field gives DateTime.MinValue.
				dTime = isNull != 0 ? new DateTime(1, 1, 1).AddMilliseconds( intValue ) : (DateTime) DateTime.MinValue;
			}
			else
			{
				TdbCheck( TurboDBEngine.TdbTableGetRecordField( TableHdl, recordBuffer, recordSize, i + 1, TurboDBEngine.EFLT_CDOUBLE, out doubleValue, 8, out isNull ), "Retrieving datetime value" );
				// Date and DateTime are stored as OLE Automation dates. For example, 1.5 gives
				// 1899-12-31 12:00.
				dTime = isNull != 0 ? DateTime.FromOADate( doubleValue ) : (DateTime) DateTime.MinValue;
			}

			SetLastField( i, dTime, isNull == 0 );
			return dTime;
		}


		/// <summary>
		/// Looks up the field by name on every access, then goes through the index-based value
		/// logic.
		/// </summary>
		public object this[string name] 
		{
			get { return GetValue( GetOrdinal( name ) ); }
			set { SetValue( GetOrdinal( name ), value ); }
		}

		/// <summary>
		/// Gets the value of the specified column as an instance of Object. 
		/// </summary>
		/// <param name="i">Index of field</param>
		object IDataRecord.this[ int i ]
		{
			get { return GetValue( i ); }
		}


		/// <summary>
		/// Reads available data from a Memo or Blob field
		/// </summary>
		/// <param name="i">Index of field</param>
		/// <param name="fieldOffset">Offset from beginning of field</param>
		/// <param name="buffer">Buffer to write data to or to null if requesting return required buffer length</param>
		/// <param name="bufferOffset">Offset in buffer where to write data</param>
		/// <param name="length">Number of bytes to request</param>
		/// <returns>The actual number of bytes read</returns>
		public long GetBytes( int i, long fieldOffset, byte[]  buffer, int bufferOffset, int length )
		{
			CheckFieldIndex( i );
			// Blob data is kept in blobs[] rather than recordBuffer and is fetched on first use.
			AssertBlobLoaded( i );

			if ( buffer == null )
				return Convert.IsDBNull( blobs[i] ) ? 0 : ( blobs[i] as byte[] ).Length;
			if ( !( blobs[i] is byte[] ) )
				throw new InvalidCastException( "GetBytes can only read fields of type Blob" );

			// Clamps to the bytes left after fieldOffset. For a 100-byte blob at offset 90, a
			// request for 20 copies 10.
			length = Math.Min( length, (int) ( ( blobs[i] as byte[] ).Length - fieldOffset ) );
			Array.Copy( blobs[i] as byte[], (int) fieldOffset, buffer, bufferOffset, length );
			return length;
		}

		/// <summary>
		/// Reads available data from a Memo or Blob field
		/// </summary>
		/// <param name="i">Index of field</param>
		/// <param name="fieldOffset">Offset from beginning of field</param>
		/// <param name="buffer">Buffer to write data to or to null if requesting return required buffer length</param>
		/// <param name="bufferOffset">Offset in buffer where to write data</param>
		/// <param name="length">Number of characters to request</param>
		/// <returns>The actual number of characters copied</returns>
		public long GetChars( int i, long fieldOffset, char[]  buffer, int bufferOffset, int length )
		{
			CheckFieldIndex( i );
			AssertBlobLoaded( i );

			if ( buffer == null )
				return Convert.IsDBNull( blobs[i] ) ? 0 : ( blobs[i] as string ).Length;
			if ( !( blobs[i] is  string) )
				throw new InvalidCastException( "GetChars can only read fields of type Memo or WideMemo" );

			// Counts and offsets are in characters, not bytes.
			length = Math.Min( length, (int) ( ( blobs[i] as string ).Length - fieldOffset ) );
			( blobs[i] as string ).CopyTo( (int) fieldOffset, buffer, bufferOffset, length );
			return length;
		}


		/// <summary>
		/// Not implemented
		/// </summary>
		public IDataReader GetData( int i )
		{
			return null;
		}


		/// <summary>
		/// Gets the value of the specified column as an instance of System.Object.
		///
		/// Default object on an empty value is System.DBNull
		/// </summary>
		public Object GetValue( int i )
		{
			// A cached field returns DBNull.Value instead of its placeholder when it was null.
			if ( i == lastFieldFetched )
				return (lastFieldWasNull ? DBNull.Value : lastFieldValue );
			
			Object value;
			switch ( recordSet.GetTurboDBType( i ) )
			{
				case TurboDBType.String:
				case TurboDBType.Enum:
				case TurboDBType.Link:
				case TurboDBType.Relation:
				case TurboDBType.WideString:
					value = GetString( i );
					break;

				case TurboDBType.SmallInt:
				case TurboDBType.Byte:
				case TurboDBType.AutoInc:
				case TurboDBType.Integer:
					value = GetInt32( i );
					break;

				case TurboDBType.Float:
					value = GetDouble( i );
					break;

				case TurboDBType.Boolean:
					value = GetBoolean( i );
					break;

				case TurboDBType.Time:
					value = GetDateTime( i );
					break;
				
				case TurboDBType.Date:
				case TurboDBType.DateTime:
					value = GetDateTime( i );
					break;

				case TurboDBType.Guid:
					value = GetGuid( i );
					break;

				case TurboDBType.Memo:
				case TurboDBType.Blob:
				case TurboDBType.WideMemo:
					// Memo and blob values are returned from blobs[] directly and already use
					// DBNull.Value for empty, so lastFieldWasNull is not consulted.
					AssertBlobLoaded( i );
					return blobs[i];

				case TurboDBType.LargeInt:
					value = GetInt64( i );
					break;

				default: 
					value = null;
					break;
			}

			// lastFieldWasNull was set by the getter called above, so it describes field i.
			return lastFieldWasNull ? DBNull.Value : value;
		}



		/// <summary>
		/// Gets all attribute columns in the collection for the current row.
		/// </summary>
		/// <param name="values"></param>
		/// <returns></returns>
		public int GetValues( Object[] values )
		{
			int count = 0;
			for ( int i = 0; i < this.FieldCount; i ++ )
			{
				// Fills no more entries than the array holds, and returns how many were filled.
				if ( i >= values.Length )
					break;

				values[i] = GetValue( i );
				count ++;
			}

			return count;
		}


		/// <summary>
		/// Write a boolean value to a field
		/// </summary>
		/// <param name="i">Index of field</param>
		/// <param name="value">Value to set</param>
		/// <param name="isDBNull">True if the null value must be written</param>
		public void SetBoolean( int i, bool value, bool isDBNull )
		{
			CheckFieldIndex( i );
			int intValue = value ? 1 : 0;
			// Engine null flag: 1 writes null and 0 writes the value. This is the reverse of the
			// read-side isNull out value.
			TdbCheck( TurboDBEngine.TdbTableSetRecordField( TableHdl, recordBuffer, recordSize, i + 1, TurboDBEngine.EFLT_CINT, ref intValue, isDBNull ? (byte) 1 : (byte) 0 ), "Setting boolean value" );
			if ( lastFieldFetched == i ) lastFieldFetched = -1;
			// Writes change only the local recordBuffer, so the row is marked modified for a later
			// save.
			modified = true;
		}


		/// <summary>
		/// Write an unsigned byte value to a field
		/// </summary>
		/// <param name="i">Index of field</param>
		/// <param name="value">Value to set</param>
		/// <param name="isDBNull">True if the null value must be written</param>
		public void SetByte( int i, byte value, bool isDBNull )
		{
			CheckFieldIndex( i );
			int intValue = value;
			TurboDBEngine.TdbTableSetRecordField( TableHdl, recordBuffer, recordSize, i + 1, TurboDBEngine.EFLT_CINT, ref intValue, isDBNull ? (byte) 1 : (byte) 0 );
			if ( lastFieldFetched == i ) lastFieldFetched = -1;
			modified = true;
		}


		/// <summary>
		/// Write a int16 value to a field
		/// </summary>
		/// <param name="i">Index of field</param>
		/// <param name="value">Value to set</param>
		/// <param name="isDBNull">True if the null value must be written</param>
		public void SetInt16( int i, int value, bool isDBNull )
		{
			SetInt32( i, value, isDBNull );
		}


		/// <summary>
		/// Write an int32 value to a field
		/// </summary>
		/// <param name="i">Index of field</param>
		/// <param name="value">Value to set</param>
		/// <param name="isDBNull">True if the null value must be written</param>
		public void SetInt32( int i, int value, bool isDBNull )
		{
			CheckFieldIndex( i );
			TdbCheck( TurboDBEngine.TdbTableSetRecordField( TableHdl, recordBuffer, recordSize, i + 1, TurboDBEngine.EFLT_CINT, ref value, isDBNull ? (byte) 1 : (byte) 0 ), "Setting int32 value" );
			if ( lastFieldFetched == i ) lastFieldFetched = -1;
			modified = true;
		}


		/// <summary>
		/// Write a int64 value to a field
		/// </summary>
		/// <param name="i">Index of field</param>
		/// <param name="value">Value to set</param>
		/// <param name="isDBNull">True if the null value must be written</param>
		public void SetInt64( int i, long value, bool isDBNull )
		{
			CheckFieldIndex( i );
			TdbCheck( TurboDBEngine.TdbTableSetRecordField( TableHdl, recordBuffer, recordSize, i + 1, TurboDBEngine.EFLT_CLONG, ref value, isDBNull ? (byte) 1 : (byte) 0 ), "Retrieving int64 value" );
			if ( lastFieldFetched == i ) lastFieldFetched = -1;
			modified = true;
		}


		/// <summary>
		/// Write a single precision real value to a field
		/// </summary>
		/// <param name="i">Index of field</param>
		/// <param name="value">Value to set</param>
		internal void SetFloat( int i, float value, bool isDBNull )
		{
			SetDouble( i, value, isDBNull );
		}

		
		/// <summary>
		/// Write a double precision real value to a field
		/// </summary>
		/// <param name="i">Index of field</param>
		/// <param name="value">Value to set</param>
		/// <param name="isDBNull">True if the null value must be written</param>
		public void SetDouble( int i, double value, bool isDBNull )
		{
			CheckFieldIndex( i );
			TdbCheck( TurboDBEngine.TdbTableSetRecordField( TableHdl, recordBuffer, recordSize, i + 1, TurboDBEngine.EFLT_CDOUBLE, ref value, isDBNull ? (byte) 1 : (byte) 0 ), "Retrieving double value" );
			if ( lastFieldFetched == i ) lastFieldFetched = -1;
			modified = true;
		}

		
		/// <summary>
		/// Write a decimal value to a field
		/// </summary>
		/// <param name="i">Index of field</param>
		/// <param name="value">Value to set</param>
		/// <param name="isDBNull">True if the null value must be written</param>
		public void SetDecimal( int i, decimal value, bool isDBNull )
		{
			SetDouble( i, (double) value, isDBNull );
		}


		/// <summary>
		/// Write a character value to a field
		/// </summary>
		/// <param name="i">Index of field</param>
		/// <param name="value">Value to set</param>
		/// <param name="isDBNull">True if the null value must be written</param>
		public void SetChar( int i, char value, bool isDBNull )
		{
			SetString( i, new string( value, 1 ), isDBNull );
		}


		/// <summary>
		/// Write a string value to a field
		/// </summary>
		/// <param name="i">Index of field</param>
		/// <param name="value">Value to set</param>
		/// <param name="isDBNull">True if the null value must be written</param>
		public void SetString( int i, string value, bool isDBNull )
		{
			CheckFieldIndex( i );
			if ( GetTurboDBType( i ) == TurboDBType.Enum )
			{
				// An empty string maps to key 0. Otherwise the text is looked up in the field's
				// enumeration, and a negative result means it is unknown.
				int key = value == "" ? 0 : TurboDBEngine.TdbTableGetEnumValue( TableHdl, (short) (i + 1), value );
				if ( key < 0 )
					throw new ArgumentException( String.Format( "\"{0}\" is not a valid enumeration value for field {1}", value, GetName( i ) ) );
				TdbCheck( TurboDBEngine.TdbTableSetRecordField( TableHdl, recordBuffer, recordSize, i + 1, TurboDBEngine.EFLT_CINT, ref key, isDBNull ? (byte) 1 : (byte) 0 ), "Setting string value" );
			}
			else if ( GetTurboDBType( i ) == TurboDBType.Link )
			{
				// Link and Relation values are set by field name on the table's current record,
				// not in recordBuffer.
				TdbCheck( TurboDBEngine.TdbTableSetStr( TableHdl, GetName( i ), value ), "Setting string value" );
			} 
			else if ( GetTurboDBType( i ) == TurboDBType.Relation )
			{
				TdbCheck( TurboDBEngine.TdbTableSetStr( TableHdl, GetName( i ), value ), "Setting string value" );
			} 
			else if ( GetTurboDBType( i ) == TurboDBType.Memo || GetTurboDBType( i ) == TurboDBType.WideMemo )
			{
				// Memo text is held only in blobs[]. The isDBNull flag is not stored here.
				blobs[i] = value;
			} 
			else if ( GetTurboDBType( i ) == TurboDBType.WideString )
			{
				TdbCheck( TurboDBEngine.TdbTableSetRecordFieldW( TableHdl, recordBuffer, recordSize, i + 1, TurboDBEngine.EFLT_CWIDESTRING, value, isDBNull ? (byte) 1 : (byte) 0 ), "Setting string value" );
			}
			else if ( GetTurboDBType( i ) == TurboDBType.String || GetTurboDBType( i ) == TurboDBType.Guid)
			{
				// For String and Guid fields, a null reference or the isDBNull argument writes
				// null.
				TdbCheck( TurboDBEngine.TdbTableSetRecordField( TableHdl, recordBuffer, recordSize, i + 1, TurboDBEngine.EFLT_CSTRING, value == null ? "" : value, ( isDBNull || value == null ) ? (byte) 1 : (byte) 0 ), "Setting string value" );
			} 
			else 
				throw new InvalidCastException( "Cannot write string to field of type " + GetTurboDBType( i ).ToString() );

			if ( lastFieldFetched == i ) lastFieldFetched = -1;
			modified = true;
		}


		/// <summary>
		/// Write a guid value to a field
		/// </summary>
		/// <param name="i">Index of field</param>
		/// <param name="value">Value to set</param>
		/// <param name="isDBNull">True if the null value must be written</param>
		public void SetGuid( int i, Guid value, bool isDBNull )
		{
			// The GUID is written in braces. For example, Guid.Empty becomes
			// "{00000000-0000-0000-0000-000000000000}".
			SetString( i, '{' + value.ToString() + '}', isDBNull );
		}


		/// <summary>
		/// Write a date/time value to a field
		/// </summary>
		/// <param name="i">Index of field</param>
		/// <param name="value">Value to set</param>
		/// <param name="isDBNull">True if the null value must be written</param>
		public void SetDateTime( int i, DateTime value, bool isDBNull )
		{
			CheckFieldIndex( i );
			if ( GetTurboDBType( i ) == TurboDBType.Time )
			{
				// Time is written as milliseconds since midnight. For example, 13:45 gives
				// 49500000.
				int intValue = ( isDBNull == true ) ? 0 : (int) value.TimeOfDay.TotalMilliseconds;
				TdbCheck( TurboDBEngine.TdbTableSetRecordField( TableHdl, recordBuffer, recordSize, i + 1, TurboDBEngine.EFLT_CINT, ref intValue, isDBNull ? (byte) 1 : (byte) 0 ), "Setting datetime value" );
			}
			else
			{
				double doubleValue = value.ToOADate();
				TdbCheck( TurboDBEngine.TdbTableSetRecordField( TableHdl, recordBuffer, recordSize, i + 1, TurboDBEngine.EFLT_CDOUBLE, ref doubleValue, isDBNull ? (byte) 1 : (byte) 0 ), "Retrieving datetime value" );
			}
			
			if ( lastFieldFetched == i ) lastFieldFetched = -1;
			modified = true;
		}


		/// <summary>
		/// Store a string value or array into a memo field
		/// </summary>
		/// <param name="i">Index of field</param>
		/// <param name="buffer">Object to store</param>
		public void SetChars( int i, char[] buffer )
		{
			CheckFieldIndex( i );
			if ( GetTurboDBType( i ) != TurboDBType.Memo && GetTurboDBType( i ) != TurboDBType.WideMemo )
				throw new TurboDBException( "SetBytes can only write to fields of type Memo or WideMemo" );

			// A null array throws ArgumentNullException in the string constructor. Memo nulls go
			// through SetString instead.
			blobs[i] = new string( buffer );
			if ( lastFieldFetched == i ) lastFieldFetched = -1;
			modified = true;
		}


		/// <summary>
		/// Store a binary array into a blob field
		/// </summary>
		/// <param name="i">Index of field</param>
		/// <param name="buffer">Array to store</param>
		public void SetBytes( int i, byte[] buffer )
		{
			CheckFieldIndex( i );
			if ( GetTurboDBType( i ) != TurboDBType.Blob )
				throw new TurboDBException( "SetBytes can only write to fields of type Blob" );

			if ( buffer == null )
				blobs[i] = DBNull.Value;
			else
				blobs[i] = buffer;
			if ( lastFieldFetched == i ) lastFieldFetched = -1;
			modified = true;
		}


		/// <summary>
		/// Write any object into a field
		/// </summary>
		/// <param name="i">Index of field</param>
		public void SetValue( int i, object value )
		{
			try
			{
				// Determine field type from object type
				switch ( GetTurboDBType( i ) )
				{
					case TurboDBType.String:
					case TurboDBType.Memo:
					case TurboDBType.Enum:
					case TurboDBType.Link:
					case TurboDBType.Relation:
					case TurboDBType.WideString:
					case TurboDBType.WideMemo:
						// DBNull becomes a placeholder value together with the null flag. A
						// non-string value throws InvalidCastException, which is reported below as
						// ArgumentException.
						SetString( i, Convert.IsDBNull( value ) ? "" : (string) value, Convert.IsDBNull( value ) );
						break;

					case TurboDBType.SmallInt:
					case TurboDBType.Byte:
						// SmallInt and Byte accept any convertible number. The Integer, AutoInc,
						// LargeInt, Float and Boolean cases need an exact boxed type.
						SetInt32( i, Convert.IsDBNull( value ) ? 0 : Convert.ToInt32( value ), Convert.IsDBNull( value ) );
						break;

					case TurboDBType.Float:
						SetDouble( i, Convert.IsDBNull( value ) ? 0.0 : (double) value, Convert.IsDBNull( value ) );
						break;

					case TurboDBType.Boolean:
						SetBoolean( i, Convert.IsDBNull( value ) ? false : (bool) value, Convert.IsDBNull( value ) );
						break;

					case TurboDBType.Date:
					case TurboDBType.DateTime:
						SetDateTime( i, Convert.IsDBNull( value ) ? DateTime.MinValue : (DateTime) value, Convert.IsDBNull( value ) );
						break;

					case TurboDBType.AutoInc:
					case TurboDBType.Integer:
						SetInt32( i, Convert.IsDBNull( value ) ? 0 : ( (int) value), Convert.IsDBNull( value ) );
						break;

					case TurboDBType.Time:
						SetDateTime( i, Convert.IsDBNull( value ) ? DateTime.MinValue : (DateTime) value, Convert.IsDBNull( value ) );
						break;

					case TurboDBType.LargeInt:
						SetInt64( i, Convert.IsDBNull( value ) ? 0 : ( (long) value), Convert.IsDBNull( value ) );
						break;

					case TurboDBType.Guid:
						SetGuid( i, Convert.IsDBNull( value ) ? Guid.Empty : ( (Guid) value), Convert.IsDBNull( value ) );
						break;

					case TurboDBType.Blob:
						SetBytes( i, Convert.IsDBNull( value ) ? null : (byte[]) value );
						break;

					default: 
						throw new InvalidCastException();
				}
			}
			catch ( InvalidCastException )
			{
				// Casting errors are reported with both type names. A null value reaches here as a
				// NullReferenceException when it is unboxed into a value type.
				throw new ArgumentException( String.Format( "Object of type {0} cannot be written into field of type {1}",
					value.GetType().Name, GetTurboDBType( i ).ToString() ) );
			}
		}


		/// <summary>
		/// Check if the data blob needs to be fetched, then fetch it
		/// </summary>
		/// <param name="i">Index of field</param>
		private void AssertBlobLoaded( int i )
		{
			AssertUpdated();

			if ( blobs[i] == null )
			{
				// The record contains no data at all and is not bound to a database yet
				if ( recordNo == 0 )
				{
					// A record with no number has no stored blob to read, so it is treated as
					// empty.
					blobs[i] = DBNull.Value;
					return;
				}

				// Backup the current record number
				int oldRecNo = TurboDBEngine.TdbTableGetRecNo( TableHdl );
				TdbCheck( TurboDBEngine.TdbTableSetRecNo( TableHdl, recordNo ), "Positioning on data row record" );
					
				try
				{
					// Fetch memo
					if ( GetTurboDBType( i ) == TurboDBType.Memo )
					{
						// The first call, with a null buffer, returns the size. The second call
						// fills a buffer of that size.
						int size = TdbCheck( TurboDBEngine.TdbTableGetMemo( TableHdl, recordBuffer, (short) (i + 1), null, 0 ), "Fetching memo" );
						if ( size > 0 )
						{
							char[] buffer = new char[size];
							TdbCheck( TurboDBEngine.TdbTableGetMemo( TableHdl, recordBuffer, (short) (i + 1), buffer, size ), "Fetching memo" );
							blobs[i] = new string( buffer );
						}
						else
							blobs[i] = DBNull.Value;
					}

					// Fetch wide memo
					else if ( GetTurboDBType( i ) == TurboDBType.WideMemo )
					{
						int size = TdbCheck( TurboDBEngine.TdbTableGetWideBlob( TableHdl, recordBuffer, (short) (i + 1), null, 0 ), "Fetching wide memo" );
						if ( size > 0 )
						{
							char[] buffer = new char[size];
							TdbCheck( TurboDBEngine.TdbTableGetWideBlob( TableHdl, recordBuffer, (short) (i + 1), buffer, size ), "Fetching wide memo" );
							blobs[i] = new string(  buffer );
						}
						else
							blobs[i] = DBNull.Value;
					}

					// Fetch binary
					else if ( GetTurboDBType( i ) == TurboDBType.Blob )
					{
						int size = TdbCheck( TurboDBEngine.TdbTableGetBlob( TableHdl, recordBuffer, (short) (i + 1), null, 0 ), "Fetching blob" );

						// Blob data carries a two-byte prefix. Anything shorter is treated as
						// empty.
						if ( size >= 2 )
						{
							// Fetch first two bytes
							byte[] firstBytes = new byte[2];
							TdbCheck( TurboDBEngine.TdbTableGetBlob( TableHdl, recordBuffer, (short) (i + 1), firstBytes, 2 ), "Fetching blob" );

							// An even first byte means the data is stored inline. For example, 0
							// is inline and 1 is an external file.
							if ( ( firstBytes[0] + 1 ) % 2 == 1 )
							{
								// Fetch entire blob
								byte[] rawBlob = new byte[size];
								TdbCheck( TurboDBEngine.TdbTableGetBlob( TableHdl, recordBuffer, (short) (i + 1), rawBlob, size ), "Fetching blob" );

								// Copy to new array, skipping first two bytes
								blobs[i] = new byte[size-2];
								Array.Copy( rawBlob, 2, (byte[]) blobs[i], 0, size-2 );

							}
							// This is an external blob
							else
							{
								// Get external blob name
								char[] rawFilename = new char[300];		// 'tis a magic number!
								TdbCheck( TurboDBEngine.TdbTableGetMemo( TableHdl, recordBuffer, (short) (i + 1), rawFilename, size-2 ), "Fetching blob" );
								string filename = new string( rawFilename, 1, size - 3 );		// Omit prefix byte

								// Try to read the external blob as a file
								try
								{
									// A relative name is resolved against the data source, or
									// against its directory for a single-file database.
									if ( !Path.IsPathRooted( filename ) )
									{
										// Filename is not rooted, assume it is a relative filename
										// Prefix the name of the file name with the database one
										string directory = ((TurboDBConnection)recordSet.Command.Connection).DataSource;
										if ( ((TurboDBConnection)recordSet.Command.Connection).Type == TurboDBDatabaseType.SingleFile )
											directory = Path.GetDirectoryName( directory );
										filename = Path.Combine( directory, filename );
									}
									// The file is opened without sharing. Any failure to open or
									// read it leaves the blob as DBNull.
									FileStream fs = new FileStream( filename, FileMode.Open, FileAccess.Read, FileShare.None, 0x1000 );
									blobs[i] = new byte[fs.Length];
									fs.Read( (byte[]) blobs[i], 0, (int) fs.Length );
									fs.Close();
								}
								catch ( Exception )
								{
									// Couldn't read file, so set blob to dbnull
									blobs[i] = DBNull.Value;
								}
							}
						}
						else
							blobs[i] = DBNull.Value;
					}
					else
						throw new InvalidCastException( "Only memos, blobs and wide memos can be fetched this way" );
				}
				finally
				{
					// Restore current record number
					TurboDBEngine.TdbTableSetRecNo( TableHdl, oldRecNo );
				}
			}
		}


		/// <summary>
		/// Remember the value of a field which has just been fetched
		/// </summary>
		/// <param name="i">Index of field</param>
		/// <param name="value">Value to remember</param>
		/// <param name="isNull">True if field has a null value</param>
		private void SetLastField( int i, object value, bool isNull )
		{
			// Getters always call this after fetching a value, so lastFieldWasNull always belongs
			// to lastFieldFetched.
			lastFieldFetched  = i;
			lastFieldWasNull  = isNull;
			lastFieldValue    = value;
		}


		/// <summary>
		/// Return the table handle of the parent record table
		/// </summary>
		short TableHdl
		{
			get { return recordSet.Handle; }
		}


		/// <summary>
		/// Check that a field index is within TurboDBDataRow range
		/// </summary>
		/// <param name="i">Index to check</param>
		void CheckFieldIndex( int i )
		{
			recordSet.CheckFieldIndex( i );
		}


		/// <summary>
		/// Check if current row has been updated and perform
		/// an update if not.
		/// </summary>
		void AssertUpdated()
		{
			// Loads the row lazily, on the first read or blob access.
			if ( !updated ) 
				Update();
		}



		/// <summary>
		/// Convenience version of the TurboDBEngine.TdbCheck method.
		/// </summary>
		/// <param name="tdbResult"></param>
		/// <param name="context"></param>
		/// <returns></returns>
		int TdbCheck( int tdbResult, string context )
		{
			return recordSet.TdbCheck( tdbResult, context );
		}


		/// <summary>
		/// Return any value stored at specified index
		/// This can be one of the following object types:
		/// string, byte[], char[], DBNull or a boxed data type
		/// Note that blob storage in this class may change in the future
		/// Use Get/SetBytes/Chars only
		/// </summary>
		/// <param name="i">Zero-based index of blob to get</param>
		/// <returns>Any object or null</returns>
		internal object GetBlob( int i )
		{
			return blobs[i];
		}
	}
}
