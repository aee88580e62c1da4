/*
 * Implements the TurboDB data-provider objects: parameters, commands, transactions and the
 * connection, plus the event-argument types the connection raises. The public classes forward to
 * internal implementation objects; a command works on the session handle exposed by its
 * connection's implementation. A text command creates a statement on that session, sets the SQL,
 * declares each parameter with its engine type and prepares it. On each execution it sends every
 * parameter value as a string with a length, runs the statement and, for readers, turns the
 * statement into a result-table handle wrapped in a TurboDBDataReader. A transaction begins in its
 * constructor and is rolled back on Dispose unless Commit or Rollback has already ended it.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Security;

namespace FenviRia.TurboDB
{
	/// <summary>
	/// Holds the settings of one command parameter and converts between the engine's TurboDBType
	/// and the ADO.NET DbType. The nested converter lets a designer write a parameter back out as a
	/// call to the ten-argument constructor.
	/// </summary>
	[TypeConverter(typeof(TurboDBParameterImpl.TdbParameterConverter))]
	internal sealed class TurboDBParameterImpl : MarshalByRefObject, IDbDataParameter, ICloneable
	{
		/// <summary>
		/// Set by Initialize; every constructor except the two parameterless-name ones defaults it
		/// to "New Parameter".
		/// </summary>
		private string parameterName;
		/// <summary>
		/// The only type state kept; DbType is derived from it on every read and converted into it
		/// on every write.
		/// </summary>
		private TurboDBType type;
		/// <summary>
		/// Backs Direction and is the direction that Initialize, Clone and the designer converter
		/// use.
		/// </summary>
		private ParameterDirection direction;
		private bool isNullable;
		/// <summary>
		/// Never set by a constructor or Initialize, so it starts false and Clone does not carry it
		/// over.
		/// </summary>
		private bool sourceColumnNullMapping;
		private byte precision;
		private byte scale;
		/// <summary>
		/// Stays 0 unless a constructor taking a size, or the Size setter, assigns it.
		/// </summary>
		private int size;
		private string sourceColumn;
		private DataRowVersion dataRowVersion;
		/// <summary>
		/// Backs only the ParameterDirection property and is independent of the direction field;
		/// nothing in Initialize or Clone touches it.
		/// </summary>
		private ParameterDirection parameterDirection;

		/// <summary>
		/// Uses the String type, Input direction, not nullable, no source column, the Current row
		/// version, and an empty string as the value.
		/// </summary>
		public TurboDBParameterImpl()
		{
			Initialize("New Parameter", TurboDBType.String, ParameterDirection.Input, false, "", DataRowVersion.Current, "");
		}

		/// <summary>
		/// The value is stored by reference as given; the name is the default "New Parameter".
		/// </summary>
		public TurboDBParameterImpl(object value)
		{
			Initialize("New Parameter", TurboDBType.String, ParameterDirection.Input, false, "", DataRowVersion.Current, value);
		}

		public TurboDBParameterImpl(string parameterName, object value)
		{
			Initialize(parameterName, TurboDBType.String, ParameterDirection.Input, false, "", DataRowVersion.Current, value);
		}

		/// <summary>
		/// The value starts as an empty string, so GetValueAsString converts that rather than null
		/// unless Value is assigned later.
		/// </summary>
		public TurboDBParameterImpl(string parameterName, TurboDBType dbType)
		{
			Initialize(parameterName, dbType, ParameterDirection.Input, false, "", DataRowVersion.Current, "");
		}

		/// <summary>
		/// Size is assigned after Initialize because Initialize has no size argument and does not
		/// reset it.
		/// </summary>
		public TurboDBParameterImpl(string parameterName, TurboDBType dbType, int size)
		{
			Initialize(parameterName, dbType, ParameterDirection.Input, false, "", DataRowVersion.Current, "");
			this.size = size;
		}

		public TurboDBParameterImpl(string parameterName, TurboDBType dbType, int size, string sourceColumn)
		{
			Initialize(parameterName, dbType, ParameterDirection.Input, false, sourceColumn, DataRowVersion.Current, "");
			this.size = size;
		}

		/// <summary>
		/// The full form that Clone and the designer's instance descriptor call, so its argument
		/// order must match both of those callers.
		/// </summary>
		public TurboDBParameterImpl(string parameterName, TurboDBType dbType, int size, ParameterDirection direction, bool isNullable, byte precision, byte scale, string sourceColumn, DataRowVersion sourceVersion, object value)
		{
			Initialize(parameterName, dbType, direction, isNullable, sourceColumn, sourceVersion, value);
			this.size = size;
			this.precision = precision;
			this.scale = scale;
		}

		/// <summary>
		/// Shared by all constructors; it sets name, type, direction, nullability, source column,
		/// row version and value, leaving size, precision and scale to the caller.
		/// </summary>
		private void Initialize(string parameterName, TurboDBType dbType, ParameterDirection direction, bool isNullable, string sourceColumn, DataRowVersion dataRowVersion, object parameterValue)
		{
			this.parameterName = parameterName;
			type = dbType;
			this.direction = direction;
			this.isNullable = isNullable;
			this.sourceColumn = sourceColumn;
			this.dataRowVersion = dataRowVersion;
			this.parameterValue = parameterValue;
		}

		/// <summary>
		/// Maps the engine type to the closest DbType; all text-like kinds (String, Enum, Memo,
		/// Link, Relation) and any unlisted kind become AnsiString.
		/// </summary>
		private DbType TurboDBTypeToDbType(TurboDBType turboDBType)
		{
            switch (turboDBType)
            {
                case TurboDBType.String:	return DbType.AnsiString;
                case TurboDBType.Enum:		return DbType.AnsiString;
                case TurboDBType.Memo:		return DbType.AnsiString;

                case TurboDBType.Boolean:	return DbType.Boolean;

                case TurboDBType.Byte:		return DbType.Byte;
                case TurboDBType.SmallInt:	return DbType.Int16;
                case TurboDBType.Integer:	return DbType.Int32;
                case TurboDBType.AutoInc:	return DbType.Int32;

                case TurboDBType.Float:		return DbType.Double;

                case TurboDBType.Date:		return DbType.Date;
                case TurboDBType.Time:		return DbType.Time;
                case TurboDBType.DateTime:	return DbType.DateTime;

                case TurboDBType.Blob:		return DbType.Binary;

                case TurboDBType.Link:		return DbType.AnsiString;
                case TurboDBType.Relation:	return DbType.AnsiString;

                default:					return DbType.AnsiString;
            }
		}

		/// <summary>
		/// Reverse mapping used by the DbType setter; it is many-to-one, so a round trip can change
		/// the value, e.g. setting DbType to Int64 stores Float, and reading DbType back then
		/// returns Double.
		/// </summary>
		private TurboDBType DbTypeToTurboDBType(DbType dbType)
		{
			switch(dbType)
			{
				case DbType.AnsiString:		    return TurboDBType.String;
				case DbType.Binary:			    return TurboDBType.Blob;
				case DbType.Boolean:		    return TurboDBType.Boolean;
				case DbType.Byte:			    return TurboDBType.Byte;
				case DbType.Currency:		    return TurboDBType.Float;
				case DbType.Date:			    return TurboDBType.Date;
				case DbType.DateTime:		    return TurboDBType.DateTime;
				case DbType.Decimal:		    return TurboDBType.Float;
				case DbType.Double:			    return TurboDBType.Float;
				case DbType.Guid:			    return TurboDBType.String;
				case DbType.Int16:			    return TurboDBType.SmallInt;
				case DbType.Int32:			    return TurboDBType.Integer;
				case DbType.Int64:			    return TurboDBType.Float;
				case DbType.Object:			    return TurboDBType.String;
				case DbType.SByte:			    return TurboDBType.Byte;
				case DbType.Single:			    return TurboDBType.Float;
				case DbType.String:			    return TurboDBType.String;
				case DbType.Time:			    return TurboDBType.Time;
				case DbType.UInt16:			    return TurboDBType.SmallInt;
				case DbType.UInt32:			    return TurboDBType.Integer;
				case DbType.UInt64:			    return TurboDBType.Float;
				case DbType.VarNumeric:		    return TurboDBType.Float;
				default:					    return TurboDBType.String;
			}
		}

		/// <summary>
		/// Has no field of its own: setting DbType.Guid stores TurboDBType.String, so the getter
		/// afterwards reports AnsiString.
		/// </summary>
		[Category("Data")]
		public DbType DbType
		{
			get
			{
				return TurboDBTypeToDbType(this.type);
			}
			set
			{
				type = DbTypeToTurboDBType(value);
			}
		}

		[Category("Data")]
		public ParameterDirection Direction
		{
			get
			{
				return direction;
			}
			set
			{
				direction = value;
			}
		}

		[Category("Data")]
		public bool IsNullable
		{
			get
			{
				return isNullable;
			}
			set
			{
				isNullable = value;
			}
		}

		[Category("Misc")]
		public string ParameterName
		{
			get
			{
				return parameterName;
			}
			set
			{
				parameterName = value;
			}
		}

		[Category("Data")]
		public string SourceColumn
		{
			get
			{
				return sourceColumn;
			}
			set
			{
				sourceColumn = value;
			}
		}

		[Category("Data")]
		public DataRowVersion SourceVersion
		{
			get
			{
				return dataRowVersion;
			}
			set
			{
				dataRowVersion = value;
			}
		}

		/// <summary>
		/// StringConverter lets the property grid edit the value as text; the stored object is
		/// returned unchanged.
		/// </summary>
		[Category("Data"), TypeConverter(typeof(StringConverter))]
		public object Value
		{
			get
			{
				return parameterValue;
			}
			set
			{
				parameterValue = value;
			}
		}

		/// <summary>
		/// Builds the copy through the full constructor, so the clone shares the same value object
		/// and does not copy SourceColumnNullMapping or the separate ParameterDirection field.
		/// </summary>
		public object Clone()
		{
			return new TurboDBParameterImpl(parameterName, type, size, direction, isNullable, precision, scale, sourceColumn, dataRowVersion, parameterValue);
		}

		public override string ToString()
		{
			return parameterName;
		}

		/// <summary>
		/// Initialized to null here but always overwritten by Initialize in every constructor.
		/// </summary>
		private object parameterValue = null;

		/// <summary>
		/// Hidden from the property grid; reading or writing it does not affect Direction.
		/// </summary>
		[Browsable(false)]
		public ParameterDirection ParameterDirection
		{
			get
			{
				return parameterDirection;
			}
			set
			{
				parameterDirection = value;
			}
		}

		[Category("Data")]
		public byte Precision
		{
			get
			{
				return precision;
			}
			set
			{
				precision = value;
			}
		}

		[Category("Data")]
		public byte Scale
		{
			get
			{
				return scale;
			}
			set
			{
				scale = value;
			}
		}

		[Category("Data")]
		public int Size
		{
			get
			{
				return size;
			}
			set
			{
				size = value;
			}
		}

		public bool SourceColumnNullMapping
		{
			get
			{
				return sourceColumnNullMapping;
			}
			set
			{
				sourceColumnNullMapping = value;
			}
		}

		/// <summary>
		/// Reads and writes the engine type directly, without the lossy mapping that DbType goes
		/// through.
		/// </summary>
		[Category("Data")]
		public TurboDBType TurboDBType
		{
			get
			{
				return type;
			}
			set
			{
				type = value;
			}
		}


		/// <summary>
		/// Hands the current value and engine type to the engine helper for conversion into its
		/// string form.
		/// </summary>
		public string GetValueAsString()
		{
			return TurboDBEngine.ObjectToTurboDBString(parameterValue, TurboDBType);
		}

		/// <summary>
		/// Used by the command's Execute to obtain the string and length that are passed to
		/// TdbStmtSetParam for this parameter.
		/// </summary>
		internal void GetValueAsParamString(out string paramValue, out int paramLength)
		{
			TurboDBEngine.ObjectToParamString(this.parameterValue, this.TurboDBType, out paramValue, out paramLength);
		}

		/// <summary>
		/// Supplies designer code generation for parameters by describing them as a constructor
		/// call.
		/// </summary>
		internal class TdbParameterConverter : TypeConverter
		{
			/// <summary>
			/// Reporting true for InstanceDescriptor is what allows a designer serializer to ask
			/// ConvertTo for a constructor description.
			/// </summary>
			public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
			{
				if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
				{
					return true;
				}
				return base.CanConvertTo(context, destinationType);
			}


			/// <summary>
			/// Any destination type other than InstanceDescriptor falls through to the base
			/// TypeConverter.
			/// </summary>
			public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
			{
				if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor)) 
				{
					Type type = typeof(TurboDBParameter);
					// Looks up the ten-argument constructor of the public TurboDBParameter type;
					// the parameter types listed must match that constructor exactly.
					ConstructorInfo ci = type.GetConstructor(new Type[] {typeof(string), typeof(TurboDBType), typeof (int), typeof(ParameterDirection), typeof(bool), typeof(byte), typeof(byte), typeof(string), typeof(DataRowVersion), typeof(object)});
                    // The value being described is expected to be the implementation object, and a
                    // different type makes this cast throw InvalidCastException.
                    TurboDBParameterImpl p = (TurboDBParameterImpl)value;
					// The argument array follows the same order as the looked-up constructor, so a
					// saved parameter is recreated with its name, type, size, direction,
					// nullability, precision, scale, source column, version and value.
					return new System.ComponentModel.Design.Serialization.InstanceDescriptor(ci, 
						new object[] {p.ParameterName, p.TurboDBType, p.Size, p.Direction, p.IsNullable, p.Precision, p.Scale, p.SourceColumn, p.SourceVersion, p.Value});
				}
				return base.ConvertTo(context, culture, value, destinationType);
			}
		}
	}

	/// <summary>
	/// Implements command behaviour: preparing a TurboDB statement on the connection's session,
	/// binding parameters, executing, and opening result or table cursors. The statement lives in
	/// handle, which is 0 when nothing is prepared.
	/// </summary>
	[DesignerAttribute("FenviRia.TurboDB.Design.TurboDBCommandDesigner, FenviRia.TurboDB.Design"), 
	ToolboxBitmapAttribute(typeof(TurboDBCommand)), DesignTimeVisible(true)]
	internal sealed class TurboDBCommandImpl : ICloneable
	{
		public TurboDBCommandImpl()
		{
			Initialize();
			commandText = "";
			commandType = CommandType.Text;
			connection = null;
		}

		public TurboDBCommandImpl(string cmdText)
		{
			Initialize();
			commandText = cmdText;
            commandType = CommandType.Text;
			connection = null;
		}

		public TurboDBCommandImpl(string cmdText, TurboDBConnection connection)
		{
			Initialize();
			commandText = cmdText;
            commandType = CommandType.Text;
			this.connection = connection;
		}

		/// <summary>
		/// Copies only text, type and connection; Initialize gives the copy its own empty parameter
		/// collection and the default timeout, update source and designer visibility.
		/// </summary>
		public TurboDBCommandImpl(TurboDBCommandImpl value)
		{
			Initialize();
			commandText = value.commandText;
			commandType = value.commandType;
			connection = value.connection;
		}

		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Releases any prepared statement before suppressing finalization; Unprepare does nothing
		/// when no statement exists.
		/// </summary>
		public void Dispose()
		{
			Unprepare();
			GC.SuppressFinalize(this);
		}

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}

		public object Clone()
		{
			return new TurboDBCommandImpl(this);
		}

		public void Cancel()
		{
			return;
		}

		/// <summary>
		/// Returns a new parameter that is not added to Parameters; the caller has to add it for
		/// Prepare and Execute to see it.
		/// </summary>
		public TurboDBParameter CreateParameter()
		{
			return new TurboDBParameter();
		}

		/// <summary>
		/// Runs the command and returns an engine handle for the rows: a table cursor for
		/// TableDirect or a result table for Text. Every other command type throws
		/// ArgumentNullException.
		/// </summary>
		internal short ExecuteHandle(out int recordsAffected)
		{
			if (connection == null)
				throw new TurboDBException("Command needs connection to execute");
			short retHandle;
			// TableDirect treats commandText as a relation name, looks up its handle and opens a
			// cursor on the whole table without executing SQL.
			if (commandType == CommandType.TableDirect)
			{
                // Specific to TurboDB
                short relationHandle = connection.Implementation.GetRltnHdl(commandText);
                // No statement runs for a direct table, so the affected-row count is reported as
                // -1.
                recordsAffected = -1;
                retHandle = TurboDBEngine.TdbTableCreate(relationHandle, "TurboDBCommand");
                // For the table cursor a result of 0 is also treated as failure, while the Text
                // branch below rejects only negative values.
                if (retHandle <= 0)
                {
                    throw new TurboDBException(connection.Implementation.Handle, "Creating direct table cursor", retHandle);
                }
			}
			else if (commandType == CommandType.Text)
			{
				// Preparing here, before Execute, keeps the statement alive after Execute returns,
				// because Execute then sees it as already prepared and does not release it; the
				// result table is created from that still-prepared handle.
				bool alreadyPrepared = Prepared;
				if ( ! alreadyPrepared )
					Prepare();
				try
				{
					recordsAffected = Execute();
					retHandle = TurboDBEngine.TdbStmtCreateResultTableHdl(handle);
				}
				finally
				{
					// The statement is released only if this call prepared it, so a command that
					// the caller prepared stays prepared for reuse.
					if ( ! alreadyPrepared )
						Unprepare();
				}
                // Checked after the finally block, so the statement has already been released by
                // the time this exception is thrown.
                if (retHandle < 0)
				{
					throw new TurboDBException(connection.Implementation.Handle, "Creating result set", retHandle);
				}
			}
			else
			{
				throw new ArgumentNullException();
			}
			return retHandle;
		}

		/// <summary>
		/// The reader receives the connection, the cursor handle, the affected-row count and the
		/// requested behaviour.
		/// </summary>
		internal TurboDBDataReader DoExecuteReader(CommandBehavior commandBehavior)
		{
			int recordsAffected;
			short t_handle = ExecuteHandle(out recordsAffected);
			return new TurboDBDataReader(connection, t_handle, recordsAffected, commandBehavior);
		}

		public int ExecuteNonQuery()
		{
			return Execute();
		}

		public TurboDBDataReader ExecuteReader()
		{
			return DoExecuteReader(CommandBehavior.Default);
		}

		public TurboDBDataReader ExecuteReader(CommandBehavior behavior)
		{
			return DoExecuteReader(behavior);
		}

		/// <summary>
		/// Returns the first column of the first row, or null when the result has no rows; the
		/// reader is disposed after that one read.
		/// </summary>
		public object ExecuteScalar()
		{
			object returnValue;
			IDataReader dataReader = ExecuteReader();
			if (dataReader.Read())
				returnValue = dataReader[0];
			else
				returnValue = null;
			dataReader.Dispose();
			return returnValue;
		}

		/// <summary>
		/// A nonzero statement handle is the only marker of the prepared state.
		/// </summary>
		private bool Prepared
		{
			get
			{
				return (handle != 0);
			}
		}

		/// <summary>
		/// Prepares the statement explicitly; commands executed without calling this are prepared
		/// and released around each execution instead.
		/// </summary>
		public void Prepare()
		{
			if (handle != 0)
				throw new TurboDBException("Command is already prepared.");
			// The connection must be open because the statement is created on its session handle.
			if (connection.State != ConnectionState.Open)
				throw new TurboDBException("Open the connection before executing a command against it.");
            handle = TurboDBEngine.TdbSessCreateStatement(connection.Implementation.Handle);
			try
			{
				// Sends the raw commandText, not the CommandText property, so line breaks reach
				// the engine unchanged.
				short errorCode = TurboDBEngine.TdbStmtSetSQLText(handle, commandText);
				if (errorCode < 0)
				{
					throw new TurboDBException(connection.Implementation.Handle, handle, "Setting statement: " + commandText, errorCode);
				}

				// Declares each parameter by name and engine type; only parameters present at this
				// point are declared, while Execute later sets values for every parameter in the
				// collection.
				foreach (TurboDBParameter cmdParameter in parameters)
				{
					errorCode = TurboDBEngine.TdbStmtAddParam(handle, cmdParameter.ParameterName, TurboDBEngine.TurboDBTypeToEngineType(cmdParameter.TurboDBType));
					if (errorCode < 0)
					{
						throw new TurboDBException(connection.Implementation.Handle, handle, "Adding parmameter: " + cmdParameter.ParameterName, errorCode);
					}
				}
                // The statement is prepared only after its text and all parameter declarations
                // have been set.
                errorCode = TurboDBEngine.TdbStmtPrepare(handle);
				if (errorCode < 0)
				{
					throw new TurboDBException(connection.Implementation.Handle, handle, "Preparing statement: " + commandText, errorCode);
				}
			}
			catch
			{
                // Releases the engine's prepared state and the statement before the exception leaves
                // this method. The handle field is reset to 0.
                Unprepare();
				throw;
			}
		}

		/// <summary>
		/// Unprepares and then deletes the engine statement and resets the handle to 0; calling it
		/// when nothing is prepared does nothing.
		/// </summary>
		private void Unprepare()
		{
			if (Prepared)
			{
                TurboDBEngine.TdbStmtUnprepare(handle);
                TurboDBEngine.TdbStmtDelete(handle);
				handle = 0;
			}
		}

		/// <summary>
		/// Sets all parameter values, executes the statement and returns the engine's result as the
		/// affected-row count, preparing and releasing the statement around the call when it was
		/// not already prepared.
		/// </summary>
		private int Execute()
		{
			int recordsAffected = 0;
			bool alreadyPrepared = Prepared;
			if ( ! alreadyPrepared )
				Prepare();
			try 
			{
				// Values are sent again on every execution, so changing a parameter's Value
				// between executions of a prepared command takes effect.
				foreach(TurboDBParameter cmdParameter in parameters)
				{
                    string paramValue;
                    int paramLength;
					cmdParameter.Implementation.GetValueAsParamString(out paramValue, out paramLength);
                    short errorCode = TurboDBEngine.TdbStmtSetParam(handle, cmdParameter.ParameterName, paramValue, paramLength);
					if (errorCode < 0)
					{
						throw new TurboDBException(connection.Implementation.Handle, handle, "Setting parameter " + cmdParameter.ParameterName, errorCode);
					}
				}
                // A negative result is an engine error code; zero or more is returned as the
                // number of affected records.
                recordsAffected = TurboDBEngine.TdbStmtExecute(handle, 1);
				if (recordsAffected < 0)
				{
					// The negative count is cast to short to pass as an error code; the message
					// uses CommandText, which has line breaks flattened.
					throw new TurboDBException(connection.Implementation.Handle, handle, String.Format("Executing statement \"{0}\"", CommandText), (short)recordsAffected);
				}
			} 
			finally 
			{
				if ( ! alreadyPrepared )
					Unprepare();
			}
			return recordsAffected;	
		}

		/// <summary>
		/// Holds the text exactly as assigned; only the CommandText getter alters it for display.
		/// </summary>
		private string commandText;

		public int CommandTimeout
		{
			get
			{
				return commandTimeout;
			}
			set
			{
				commandTimeout = value;
			}
		}
		private int commandTimeout = 0;

		public CommandType CommandType
		{
			get
			{
				return commandType;
			}
			set
			{
				commandType = value;
			}
		}
		private CommandType commandType;

		/// <summary>
		/// Reading flattens Windows line breaks to spaces, e.g. "SELECT *\r\nFROM T" reads back as
		/// "SELECT * FROM T", while the stored text keeps them.
		/// </summary>
		public string CommandText
		{
			get
			{
				return commandText.Replace("\r\n", " ");
			}
			set
			{
				// A prepared statement still holds the old SQL, so it is released before the new
				// text is stored and is prepared again on next use.
				if (Prepared)
					Unprepare();
				commandText = value;
			}
		}

		public TurboDBConnection Connection
		{
			get
			{
				return connection;
			}
			set
			{
				connection = value;
			}
		}
		private TurboDBConnection connection;

		public TurboDBTransaction Transaction
		{
			get
			{
				return null;
			}
			set
			{
			}
		}

		public UpdateRowSource UpdatedRowSource
		{
			get
			{
				return updatedRowSource;
			}
			set
			{
				updatedRowSource = value;
			}
		}
		private UpdateRowSource updatedRowSource;

		public TurboDBParameterCollection Parameters
		{
			get
			{
				return parameters;
			}
		}
		private TurboDBParameterCollection parameters;

		/// <summary>
		/// 0 means no engine statement exists; any other value is the statement created by Prepare.
		/// </summary>
		short handle;

		/// <summary>
		/// Called first by every constructor, so each command starts with a fresh parameter
		/// collection, a timeout of 30, UpdateRowSource.Both and designer visibility off.
		/// </summary>
		private void Initialize()
		{
			InitializeComponent();
			parameters=new TurboDBParameterCollection();
			CommandTimeout=30;
			UpdatedRowSource=UpdateRowSource.Both;
			DesignTimeVisible=false;
		}

		[Browsable(false), DefaultValue(false)]
		public bool DesignTimeVisible
		{
			get
			{
				return designTimeVisible;
			}
			set
			{
				designTimeVisible=value;
				// Refreshing the type descriptor makes designers re-read the properties after the
				// visibility changes.
				TypeDescriptor.Refresh(this);
			}
		}
		private bool designTimeVisible;
	}

	/// <summary>
	/// Public transaction object that forwards each call to its implementation; creating it starts
	/// the engine transaction immediately.
	/// </summary>
	public sealed class TurboDBTransaction : MarshalByRefObject, IDbTransaction, IDisposable
	{
		TurboDBTransactionImpl implementation = null;

		internal TurboDBTransaction(TurboDBConnection connection)
		{
			implementation = new TurboDBTransactionImpl(connection);
		}

		public void Commit()
		{
			implementation.Commit();
		}

		public IDbConnection Connection
		{
			get { return implementation.Connection; }
		}

		public IsolationLevel IsolationLevel
		{
			get { return implementation.IsolationLevel; }
		}

		public void Rollback()
		{
			implementation.Rollback();
		}

		public void Dispose()
		{
			implementation.Dispose();
		}
	}
    
    /// <summary>
    /// Wraps one engine transaction on the connection's session, tracking whether it has ended so
    /// that Dispose knows whether to roll back.
    /// </summary>
    sealed class TurboDBTransactionImpl : MarshalByRefObject, IDisposable
    {
        TurboDBConnection connection = null;

        // Set once Commit or Rollback has ended the engine transaction.
        bool ended = false;

        internal TurboDBTransactionImpl(TurboDBConnection connection)
        {
            this.connection = connection;
            // A negative return code is an engine error and becomes an exception, so a constructed
            // object always stands for a transaction the engine has begun.
            short retCode = TurboDBEngine.TdbSessBeginTransaction(connection.Handle);
            if (retCode < 0)
                throw new TurboDBException(connection.Handle, "Beginning transaction", retCode);
        }

		/// <summary>
		/// Ends the transaction.
		/// </summary>
		public void Commit()
		{
			// The transaction is marked ended only when the engine reports success; after a failed
			// commit Dispose still rolls back.
			short retCode = TurboDBEngine.TdbSessEndTransaction(connection.Handle);
			if (retCode < 0)
				throw new TurboDBException(connection.Handle, "Ending transaction", retCode);
			ended = true;
		}

		/// <summary>
		/// Gets <see cref="TurboDBConnection"/> object the transaction is belonging to.
		/// </summary>
		public TurboDBConnection Connection
		{
			get
			{
				return connection;
			}
		}

		/// <summary>
		/// Gets isolation level.
		/// </summary>
		public IsolationLevel IsolationLevel
		{
			// Always reports ReadCommitted, whatever level was assigned or requested.
			get
			{
				return IsolationLevel.ReadCommitted;
			}
			set
			{
				isolationLevel = value;
			}
		}
		private IsolationLevel isolationLevel;



		/// <summary>
		/// Rolls the database back to the situation before the beginning of a transaction.
		/// </summary>
		public void Rollback()
		{
			try
			{
				// Cancels the engine transaction on the connection's session.
				short retCode = TurboDBEngine.TdbSessCancelTransaction(connection.Handle);
				if (retCode < 0)
					throw new TurboDBException(connection.Handle, "Rolling back transaction", retCode);
			}
			finally
			{
				// Marked ended even when cancelling fails, so Dispose will not attempt a second
				// rollback.
				ended = true;
			}
		}

		#region IDisposable Member

		///<summary>
		///	Rolls back the transaction like Rollback() method when neither Commit() nor Rollback()
		///	has ended it. Normally you don't have to use this method.
		///</summary>
		///<remarks>
		///	If a transaction object is implicitly destroyed with C# "using" keyword, this method
		///	is called automatically. This method is no more than an implementation for IDisposable
		///	interface.
		///</remarks>
		public void Dispose()
		{
			// Disposing rolls back a transaction that is still open, so leaving a using block
			// without calling Commit (or through an exception) discards the changes.
			if (!ended)
				Rollback();
			// Reached only if the rollback above did not throw; a failing rollback propagates out
			// of Dispose.
			GC.SuppressFinalize(this);
		}

		#endregion //IDisposable Member
    }

    #region TurboDB Connection

    /// <summary>
    /// Represents an open connection to a TurboDB database.
    /// </summary>
    [LicenseProviderAttribute(typeof(TurboDBLicenseProvider))]
    public sealed class TurboDBConnection : Component, ICloneable, IDbConnection
	{
		#region Constructors

        /// <summary>
        /// Creates a new instance of the <see cref="TurboDBConnection"/> class.
        /// </summary>
        /// <remarks>
        /// Call <see cref="Open()"/> after you set the <see cref="DataSource"/> property
        /// and maybe others.
        /// </remarks>
        /// <exception cref="TurboDBException">Any TurboDB API error.</exception>
		public TurboDBConnection() 
        {
            // All state and behaviour live in the implementation object, which receives this
            // connection as its owner.
            implementation = new TurboDBConnectionImpl(this);
        }

        /// <summary>
        /// Creates a new instance of the <see cref="TurboDBConnection"/> class.
        /// </summary>
        /// <param name="dataSource">Data source name.</param>
        /// <remarks>
        /// Call <see cref="Open()"/> after you set the other properties.
        /// </remarks>
        /// <exception cref="TurboDBException">Any TurboDB API error.</exception>
		public TurboDBConnection(string dataSource) 
        {
            implementation = new TurboDBConnectionImpl(this, dataSource);
        }

        /// <summary>
        /// Creates a new instance of the <see cref="TurboDBConnection"/> class. The 
        /// argument value is the source connection object. The new connection object 
        /// inherits all settings.
        /// </summary>
        /// <remarks>
        /// Call <see cref="Open()"/> after you set the other properties.
        /// </remarks>
        /// <exception cref="TurboDBException">Any TurboDB API error.</exception>
		public TurboDBConnection(TurboDBConnection value) 
        {
            // Passes the source's implementation so the new implementation can take over its
            // settings.
            implementation = new TurboDBConnectionImpl(this, value.implementation);
        }

		#endregion

		#region Container Stuff

		private System.ComponentModel.Container components = null;

		#endregion

		#region Connection Object Implementation

        private TurboDBConnectionImpl implementation = null;

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}

		/// <summary>
		/// Cloning goes through the copy constructor and therefore inherits the source's settings,
		/// not an open session.
		/// </summary>
		public object Clone()
		{
			return new TurboDBConnection(this);
		}

        /// <summary>
        /// Starts a transaction on the database.
        /// </summary>
        /// <returns>TurboDBTransaction object.</returns>
        /// <exception cref="TurboDBException">Any TurboDB API error</exception>
		public IDbTransaction BeginTransaction()
		{
			// Passes Unspecified as the level; the resulting transaction still reports
			// ReadCommitted.
			return implementation.BeginDbTransaction(System.Data.IsolationLevel.Unspecified);
		}

        /// <summary>
        /// Starts a transaction on the database.
        /// </summary>
        /// <returns>TurboDBTransaction object.</returns>
        /// <exception cref="TurboDBException">Any TurboDB API error</exception>
        public IDbTransaction BeginTransaction(IsolationLevel il)
		{
			return implementation.BeginDbTransaction(il);
		}

        /// <summary>
        /// Changes the database used by the connection.
        /// </summary>
        /// <param name="databaseName">The new database to use.</param>
        /// <exception cref="TurboDBException">Any TurboDB API error</exception>
		public void ChangeDatabase(string databaseName)
		{
			this.implementation.ChangeDatabase(databaseName);
		}

		public void Close()
		{
			implementation.Close();
		}
		
		public IDbCommand CreateCommand()
		{
            // The new command has empty text and is bound to this connection, so the caller must
            // set CommandText before executing.
            return new TurboDBCommand("", this);
		}
		
		protected override void Dispose(bool disposing)
		{
		    // The implementation is released first, then the Component base class finishes
		    // disposal.
		    if (implementation != null)
			implementation.Dispose();
		    base.Dispose(disposing);
		}

        /// <summary>
        /// Opens a connection to the TurboDB database specified with the <see cref="DataSource"/> property.
        /// </summary>
        /// <remarks>
        /// Never open a connection you don't need.
        /// </remarks>
        /// <exception cref="TurboDBException">Any TurboDB API error</exception>
		public void Open()
		{
			implementation.Open();
		}

		/// <summary>
		/// Session handle of the implementation, which transactions pass to the engine's
		/// transaction calls.
		/// </summary>
		[Browsable(false)]
		public short Handle
		{
			get
			{
				return implementation.Handle;
			}
		}

		#endregion

        #region Connection Object Properties

        [Category ("Data"), 
        Description ("Information used to connect to the data source")]
        public string ConnectionString
        {
            // Each property in this region reads and writes the implementation, so the public
            // object keeps no settings of its own.
            get { return implementation.ConnectionString; }
            set { implementation.ConnectionString = value; }
        }

        [Category ("Data"), Description ("Name of the database direcory or the database file"), DefaultValue (""),
        Editor ("FenviRia.TurboDB.Design.TurboDBDataSourceEditor, FenviRia.TurboDB.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
        public string DataSource
        {
            get { return implementation.DataSource; }
            set { implementation.DataSource = value; }
        }

        [Category ("Data"), Description ("Indicates, whether the database is a set of files or a single file containing all database objects."), DefaultValue (TurboDBDatabaseType.Directory)]
        public TurboDBDatabaseType Type
        {
            get { return implementation.Type; }
        }

        [Category ("Data"), Description ("An exclusively opened database cannot used by any other connection or application."), DefaultValue (false)]
        public bool Exclusive
        {
            get { return implementation.Exclusive; }
            set { implementation.Exclusive = value; }
        }

        [Category ("Data"), Description ("A read-only connection cannot execute write operations."), DefaultValue (false)]
        public bool ReadOnly
        {
            get { return implementation.ReadOnly; }
            set { implementation.ReadOnly = value; }
        }

        [Category ("Misc"), Description ("License owner and serial number")]
        public string LicenseInfo
        {
            get { return implementation.LicenseInfo; }
        }

        public void SetDataSource(string dataSource)
        {
            implementation.SetDataSource(dataSource);
        }

        [Category ("Data"), Description ("Determines whether write operations are buffered."), DefaultValue (TurboDBFlushMode.Fast)]
        public TurboDBFlushMode FlushMode
        {
            get { return implementation.FlushMode; }
            set { implementation.FlushMode = value; }
        }

        [DefaultValue(15), Description("Dauer, nach der die Verbindung abgebrochen wird, wenn keine Antwort kommt.")]
        public int ConnectionTimeout
        {
            get { return implementation.ConnectionTimeout; }
            set { implementation.ConnectionTimeout = value; }
        }

        [Description ("Information über den Namen der Datenbank")]
        public string Database
        {
            get { return implementation.Database; }
        }

        [Browsable (false)]
        public ConnectionState State
        {
            get { return implementation.State; }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Creates a new TurboDB database.
        /// </summary>
        /// <param name="dbType">Form of the database (file or directory)</param>
        /// <exception cref="TurboDBException">Any TurboDB API error</exception>
        public void CreateDatabase(TurboDBDatabaseType dbType)
        {
            implementation.CreateDatabase(dbType);
        }

        /// <summary>
        /// Compresses the database.
        /// </summary>
        /// <exception cref="TurboDBException">Any TurboDB API error</exception>
        public void CompressDatabase()
        {
            implementation.CompressDatabase();
        }

        /// <summary>
        /// Gets the handle of the <paramref name="rltnName"/> from the database.
        /// </summary>
        /// <param name="rltnName">Name of the relation.</param>
        /// <returns>Handle of the relation with name <paramref name="rltnName"/>.</returns>
        /// <exception cref="TurboDBException">Any TurboDB API error</exception>
        public short GetRltnHdl(string rltnName)
        {
            return implementation.GetRltnHdl(rltnName);
        }

        /// <summary>
        /// Gets the table names of all tables in the database connection.
        /// </summary>
        /// <returns>Array of all table names in the database connection.</returns>
        public string[] GetTableNames()
        {
            return implementation.GetTableNames();
        }

		/// <summary>
		/// Handlers are stored on the implementation, which raises this event.
		/// </summary>
		public event TurboDBInfoMessageEventHandler InfoMessage
        {
            add
            {
                implementation.InfoMessage += value;
            }
            remove
            {
                implementation.InfoMessage -= value;
            }
        }

		public event TurboDBPasswordNeededEventHandler PasswordNeeded
		{
			add
			{
				implementation.PasswordNeeded += value;
			}
			remove
			{
				implementation.PasswordNeeded -= value;
			}
		}

        /// <summary>
        /// Passes the other connection's implementation to the implementation's StealPasswordEvent.
        /// </summary>
        public void StealPasswordEvent(TurboDBConnection sourceConnection)
        {
            implementation.StealPasswordEvent(sourceConnection.implementation);
        }

        public event StateChangeEventHandler StateChange
        {
            add
            {
                implementation.StateChange += value;
            }
            remove
            {
                implementation.StateChange -= value;
            }
        }

        #endregion


        /// <summary>
        /// Lets commands reach the session handle and relation lookups without exposing them
        /// publicly.
        /// </summary>
        internal TurboDBConnectionImpl Implementation
        {
            get { return implementation; }
        }
    }

    /// <summary>
    /// Provides TurboDB error code and message.
    /// </summary>
    /// <include file="TurboDB.doc.xml" path="doc/event[@name='InfoMessage']/*" />
    public sealed class TurboDBInfoMessageEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TurboDBInfoMessageEventArgs"/> class.
        /// </summary>
        /// <param name="errorCode">TurboDB error code.</param>
        /// <param name="errorMessage">TurboDB error message.</param>
        /// <param name="reasonCode">TurboDB reason code.</param>
        /// <param name="reasonMessage">TurboDB reason message.</param>
        /// <include file="TurboDB.doc.xml" path="doc/constructor/class[@name='TurboDBInfoMessageEventArgs']/*" />
        public TurboDBInfoMessageEventArgs(short errorCode, string errorMessage, short reasonCode, string reasonMessage)
        {
            // The four values are copied into public fields once and are not changed by this class
            // afterwards.
            ErrorCode = errorCode;
            ErrorMessage = errorMessage;
            ReasonCode = reasonCode;
            ReasonMessage = reasonMessage;
        }
    	public short ErrorCode;
        public string ErrorMessage;
        public short ReasonCode;
        public string ReasonMessage;
    }

    #endregion

    #region TurboDB Password Needed Event Handler

    /// <summary>
    /// Provides a one-use mechanism for the <see cref="TurboDBConnection.PasswordNeeded"/> event.
    /// </summary>
    /// <include file="TurboDB.doc.xml" path="doc/event[@name='TurboDBPasswordNeededEventHandler']/*" />
    public sealed class TurboDBPasswordNeededEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of <see cref="TurboDBPasswordNeededEventArgs"/> class.
        /// </summary>
        /// <param name="tableName">Name of the table whose password is requested.</param>
        /// <include file="TurboDB.doc.xml" path="doc/constructor/class[@name='TurboDBPasswordNeededEventArgs']/*" />
        public TurboDBPasswordNeededEventArgs(string tableName)
		{
			// The password starts empty and Retry false; a handler sets Password and Retry to
			// respond to the request.
			TableName = tableName;
			Password = "";
			Retry = false;
		}

		/// <summary>
		/// Gets the name of the table whose password is requested.
		/// </summary>
		public string TableName;

		/// <summary>
		/// Should receive the password of the table whose name is in the <see cref="TableName"/>.
		/// </summary>
		public string Password;

		/// <summary>
		/// Should retry to access the password secured encrypted table.
		/// </summary>
		public bool Retry;
    }

    #endregion
}
