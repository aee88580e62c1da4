using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;

namespace FenviRia.TurboDB
{
	#region TurboDBConnectionImplemementation
	
	/// <summary>
	/// Implementation of a connection to an TurboDB database
	/// </summary>
	internal sealed class TurboDBConnectionImpl: IDisposable, ICloneable
	{
		/// <summary>
		/// The license is validated in every constructor and released in Dispose; LicenseInfo
		/// validates it again if it is null by then.
		/// </summary>
		private TurboDBLicense license;
		/// <summary>
		/// Kept in a field so the delegate handed to the native session stays alive; a delegate
		/// held only as a local could be collected while the engine still calls it.
		/// </summary>
		private TurboDBEngine.TdbPasswordCallback passwordCallback;

		/// <summary>
		/// Initializes a new instance of the TurboDBConnectionImplementation class.
		/// </summary>
		public TurboDBConnectionImpl( TurboDBConnection wrapper )
		{
			this.wrapper = wrapper;
			// LicenseManager.Validate throws LicenseException when no valid license is found, so
			// construction fails before any field is set.
			this.license = (TurboDBLicense) LicenseManager.Validate(typeof(TurboDBConnectionImpl), this);
			connectionTimeout = 15;				// default
			flushMode = TurboDBFlushMode.Fast;	// default			
		}

		/// <summary>
		/// Initializes a new instance of the TurboDBConnectionImplementation class with the specified data source name.
		/// </summary>
		/// <param name="dataSource">The name of the database.</param>
		public TurboDBConnectionImpl( TurboDBConnection wrapper, string dataSource )
		{
			this.wrapper = wrapper;
			this.license = (TurboDBLicense) LicenseManager.Validate(typeof(TurboDBConnectionImpl), this);
			this.dataSource = dataSource;		// default
			connectionTimeout = 15;				// default
			flushMode = TurboDBFlushMode.Fast;	// default			
		}

		/// <summary>
		/// Initializes a new instance of the TurboDBConnectionImplementation class as a copy of an existing one.
		/// </summary>
		/// <param name="value">The existing instance.</param>
		public TurboDBConnectionImpl (TurboDBConnectionImpl value)
		{
			// Only settings are copied; the copy starts Closed with no session handle of its own,
			// so cloning never shares a native session.
			wrapper = value.wrapper;
			license = (TurboDBLicense) LicenseManager.Validate(typeof(TurboDBConnectionImpl), this);
			exclusive = value.exclusive;
			readOnly = value.readOnly;
			dataSource = value.dataSource;
			connectionTimeout = value.connectionTimeout;
			flushMode = value.flushMode;
			logLevel = value.logLevel;
		}

		/// <summary>
		/// Initializes a new instance of the TurboDBConnectionImplementation class as a copy of an existing instance.
		/// </summary>
		/// <param name="value">The existing instance.</param>
		public TurboDBConnectionImpl (TurboDBConnection wrapper, TurboDBConnectionImpl value)
		{
			// The wrapper passed in is not used; the copy keeps the wrapper of the source
			// instance.
			this.wrapper = value.wrapper;
			license = (TurboDBLicense) LicenseManager.Validate(typeof(TurboDBConnectionImpl), this);
			exclusive = value.exclusive;
			readOnly = value.readOnly;
			dataSource = value.dataSource;
			connectionTimeout = value.connectionTimeout;
			flushMode = value.flushMode;
			logLevel = value.logLevel;
		}

		/// <summary>
		/// The TurboDBConnectionImplementation destructor: makes sure Close gets called.
		/// </summary>
		~TurboDBConnectionImpl()
		{		
			// The finalizer closes a session left open, because the native session is not freed
			// otherwise.
			if (State != ConnectionState.Closed)
				Close();
		}

		/// <summary>
		/// The InfoMessage event is raised when ever a message is received from the TurboDB server.
		/// </summary>
		public event TurboDBInfoMessageEventHandler InfoMessage;
		
		/// <summary>
		/// This event is raised every time the ConnectionState changes.
		/// </summary>
		public event StateChangeEventHandler StateChange;

		/// <summary>
		/// The PasswordNeeded event is raised when a password is needed to open a password protected table.
		/// </summary>
		public event TurboDBPasswordNeededEventHandler PasswordNeeded;

		/// <summary>
		/// Is used to raise the InfoMessage event.
		/// </summary>
		/// <param name="errorCode">The error code returned by the server when an error occurs.</param>
		/// <param name="errorMessage">The detailed error message describing the error code.</param>
		/// <param name="reasonCode">The reason code returned by the server when an error occurs.</param>
		/// <param name="reasonMessage">The detailed reason message describing the reason code.</param>
		private void RaiseTurboDBInfoMessage(short errorCode, string errorMessage, short reasonCode, string reasonMessage)
		{
			if (InfoMessage != null)
			{
				// Raised on the calling thread; a handler added or removed between the null check
				// and the call is not guarded against.
				InfoMessage(this,
					new TurboDBInfoMessageEventArgs(errorCode, errorMessage, reasonCode, reasonMessage));
			}
		}

		/// <summary>
		/// Is used to raise the StateChange event.
		/// </summary>
		/// <param name="originalState">The original state of the connection.</param>
		/// <param name="currentState">The new state of the connection.</param>
		private void RaiseStateChange(ConnectionState originalState, ConnectionState currentState)
		{
			if (StateChange != null)
			{
				StateChange(this, new StateChangeEventArgs(originalState, currentState));
			}
		}

		/// <summary>
		/// Is used to raise the PasswordNeeded event.
		/// </summary>
		/// <param name="tableName">The name of the password protected table.</param>
		/// <param name="password">The password of the password protected table (assigned by ClientDataset)</param>
		/// <param name="retry">Indicates whether the client wants to 'try again' or not (assigned by ClientDataset)</param>
		private void RaisePasswordNeeded(string tableName, out string password, out bool retry)
		{
			// With no handler attached, Password and Retry keep the defaults of the event args,
			// and the callback reports that result to the engine.
			TurboDBPasswordNeededEventArgs e = new TurboDBPasswordNeededEventArgs( tableName );
			if (PasswordNeeded != null)
				PasswordNeeded(this, e);
			password = e.Password;
			retry = e.Retry;
		}

		/// <summary>
		/// Gets the connection as an TurboDBConnection (wrapper class) and corresponds to this one (TurboDBConnectionImplementation)
		/// </summary>
		private TurboDBConnection wrapper = null;

		/// <summary>
		/// A value that contains the TurboDBSessions handle.
		/// </summary>
		private	short sessHdl = 0;

		/// <summary>
		/// If True, this database will be opened in exlusive mode.
		/// </summary>
		private	bool exclusive = false;

		/// <summary>
		/// If True, this database will be opened in read-only mode.
		/// </summary>
		private bool readOnly = false;

		/// <summary>
		/// Defines the log level.
		/// </summary>
		private short logLevel = 0;
		
		/// <summary>
		/// Defines the flush mode.
		/// </summary>
		private TurboDBFlushMode flushMode = TurboDBFlushMode.Fast;
		
		/// <summary>
		/// The connection string.
		/// </summary>
		private string dataSource = "";

		/// <summary>
		/// Gets or sets the time to wait while trying to make an connection. This property is available
		/// for future support. Currently the server does not support this setting.
		/// </summary>
		private int connectionTimeout = 15;

		/// <summary>
		/// Contains the connection state.
		/// </summary>
		private ConnectionState state = ConnectionState.Closed;

		/// <summary>
		/// Returns a copy of the current instance.
		/// </summary>
		/// <returns>Returns an Object representing a copy.</returns>
		public object Clone()
		{	return new TurboDBConnectionImpl(this); }

		/// <summary>
		/// Begins a transaction closure.
		/// </summary>
		/// <param name="isolationLevel">The isolation level.</param>
		/// <returns></returns>
		internal TurboDBTransaction BeginDbTransaction( IsolationLevel isolationLevel )
		{	return new TurboDBTransaction( wrapper ); }

		/// <summary>
		/// Changes the connection string.
		/// </summary>
		/// <param name="database">The connection string.</param>
		public void ChangeDatabase( string databaseName )
		{	this.DataSource = databaseName; }

		/// <summary>
		/// Closes the current connection object.
		/// </summary>
		public void Close()
		{
			// The database is closed before the session is deleted, because the handle is no
			// longer valid after the delete. Both calls are made even when sessHdl is already 0.
			ConnectionState originalState = state;
			TurboDBEngine.TdbSessCloseDb( sessHdl );
			TurboDBEngine.TdbSessDelete( sessHdl );
			// Resetting the handle to 0 is what lets Open create a new session later; Open treats
			// any positive handle as already open.
			sessHdl = 0;
			state = ConnectionState.Closed;
			if (originalState != state)
				RaiseStateChange(originalState, state);
		}
		
		/// <summary>
		/// Disposes the object.
		/// </summary>
		public void Dispose()
		{
			// The license is released before the session is closed, so a later LicenseInfo call
			// validates it again.
			if (license != null)
			{
				license.Dispose();
				license = null;
			}
			
			if (state != ConnectionState.Closed)
				Close();
		} // Dispose
		
		/// <summary>
		/// Opens a connection.
		/// </summary>
		public void Open()
		{
			// Guards against leaking a session: a second Open would overwrite sessHdl without
			// deleting the first session.
			if ( sessHdl > 0)
				throw new InvalidOperationException(String.Format("Connection to \"{0}\" is already open", this.DataSource));
			
			// A non-positive handle means the engine could not create a session.
			sessHdl = TurboDBEngine.TdbCreateSession("");
			if (sessHdl <= 0 )
				throw new Exception(String.Format("Cannot create TurboDB connection {0}.", this.DataSource ));
			
			// The open mode is a bit set: 1 read-only, 2 exclusive, 4 fast flush. For example,
			// read-only with Fast flush gives 0x0005, and exclusive with Safe flush gives 0x0002.
			ushort openMode = 0x0000;
			if ( readOnly )
				openMode |= 0x0001;
			if ( exclusive )
				openMode |= 0x0002;
			if (flushMode == TurboDBFlushMode.Fast)
				openMode |= 0x0004;

			// Open the database in the current session
			short ret =  TurboDBEngine.TdbSessOpenDb( sessHdl, Path.GetFullPath(dataSource), "", "", openMode);

			// On failure the session created above is deleted and sessHdl reset to 0, so a later
			// Open can try again.
			if ( ret != 0)
			{
				TurboDBException openError = new TurboDBException(sessHdl, "Opening session", ret);
				TurboDBEngine.TdbSessDelete( sessHdl );
				sessHdl = 0;
				throw openError;
			}
			
			// Apply the default network parameters to the session
			TurboDBEngine.NetParams netParams;
			// The defaults are read and written back unchanged so that the session holds explicit
			// network parameters.
			TurboDBEngine.TdbSessGetDefaultNetParams( sessHdl, out netParams );
			TurboDBEngine.TdbSessSetNetParams( sessHdl, ref netParams );
			
			// Create a delegate out of the TurboDB encryption/password Callbak method.
			this.passwordCallback = new TurboDBEngine.TdbPasswordCallback( this.PasswordCallbackHandler );
			
			// Set the encryption callback method
			TurboDBEngine.TdbSessSetPasswordCallback( sessHdl, this.passwordCallback );
			
			// Set the log level
			TurboDBEngine.TdbSessSetLogLevel( sessHdl, this.logLevel );
			
			// State becomes Open only after every setup step has run; an exception in between
			// leaves it Closed.
			state = ConnectionState.Open;
			RaiseStateChange(ConnectionState.Closed, state);
		}
		
		/// <summary>
		/// Gets the unique integer handle associated with an open session.
		/// </summary>
		public short Handle
		{	get {	return sessHdl;	} }
		
		/// <summary>
		/// Gets and sets the connection string used to establish the initial connection.
		/// </summary>
		public string ConnectionString
		{
			// Only DataSource, Exclusive and ReadOnly round-trip; flush mode, log level and
			// timeout are never part of the string.
			get
			{	return "DataSource=" + dataSource + ";Exclusive=" + exclusive.ToString() + ";ReadOnly=" + readOnly.ToString();}
			set
			{
				// Format is "Key=Value;Key=Value"; empty segments such as a trailing ';' are
				// skipped. Keys are matched without regard to case.
				string[] keyWords = value.Split(';');
				foreach (string keyWord in keyWords)
				{
					if ( keyWord.Length == 0 )
						continue;
					// A segment without '=' gives -1 here, and Substring(0, -1) then throws
					// ArgumentOutOfRangeException.
					int equalIndex = keyWord.IndexOf( '=' );
					string paramName = keyWord.Substring( 0, equalIndex );
					string paramValue = keyWord.Substring( equalIndex + 1, keyWord.Length - equalIndex - 1 );
					// A value that starts with a double quote loses its first and last character,
					// so "\"C:\\db\"" becomes C:\db.
					if ( (paramValue != "") && (paramValue[0] == '"') )
						paramValue = paramValue.Substring( 1, paramValue.Length - 2 );
					// Any value other than "True" (case-insensitive) sets ReadOnly or Exclusive to
					// false, and an unknown key throws FormatException.
					if ( String.Compare( paramName, "DataSource", true ) == 0)
						dataSource = paramValue;
					else if ( String.Compare( paramName, "ReadOnly", true ) == 0)
						readOnly = String.Compare( paramValue, "True", true ) == 0;
					else if ( String.Compare( paramName, "Exclusive", true ) == 0)
						exclusive = String.Compare( paramValue, "True", true ) == 0;
					else
						throw new FormatException( String.Format( "\"{0}\" is not a valid connection string parameter", paramName ) );
				}
			}
		} // End ConnectionString

		/// <summary>
		/// Gets or sets the TurboDB database. This is the same as the DataSource property.
		/// </summary>
		public string DataSource
		{
			get
			{	return dataSource; }
			set
			{	
				// Changing the data source closes an open session, so the next Open uses the new
				// path. Setting the same value leaves the session as it is.
				if ( this.dataSource != value )
				{
					this.dataSource = value;
					if ( this.sessHdl != 0 )
						this.Close();
				}
			}
		} // End DataSource

		/// <summary>
		/// This property is used to set the logginglevel. (0: none - 4: highest)
		/// </summary>
		public short LogLevel
		{
			set
			{	
				this.logLevel = value;
				// A change takes effect at once on an open session; otherwise Open applies it.
				if (this.sessHdl != 0)
					TurboDBEngine.TdbSessSetLogLevel( sessHdl, logLevel);
			}
			get
			{	return this.logLevel; }

		}

		/// <summary>
		/// Gets an information string about the license of the TurboDB connection wrapper.
		/// </summary>
		public string LicenseInfo
		{
			get
			{	try
				{
					// The license may already have been released by Dispose, so it is validated
					// again here.
					if (license == null)
					{
						license = (TurboDBLicense) LicenseManager.Validate(typeof(TurboDBConnectionImpl), this);
					}
					return license.UserName.Trim() + ", " + license.CompanyName.Trim() +
						", " + license.SerialNumber;
				}
				catch (LicenseException le)
				{
					return le.Message;
				}
			}
		}

		/// <summary>
		/// Gets an information string about the database type.
		/// </summary>
		public TurboDBDatabaseType Type
		{
			get
			{
				TurboDBDatabaseType dataSourceType = TurboDBDatabaseType.Directory;
				// The original state is saved so that a connection opened only to answer this
				// query can be closed again.
				ConnectionState originalConnectionState = this.state;

				if (this.State != ConnectionState.Open)
				{
					// Open failures are swallowed; the type then falls back to Directory.
					try 
					{
						this.Open();								
					}
					catch
					{}
				}

				if (this.State == ConnectionState.Open)
				{
					dataSourceType = 
						(TurboDBEngine.TdbSessIsSingleFile(this.sessHdl) > 0 ? 
						TurboDBDatabaseType.SingleFile : TurboDBDatabaseType.Directory);
				}
				
				// Close runs only when this getter opened the connection itself, so a connection
				// the caller already had open stays open.
				if ((originalConnectionState == ConnectionState.Closed)
					&& (this.State != ConnectionState.Closed))
					this.Close();
				
				return dataSourceType;
			}
		}

		/// <summary>
		/// Gets a value indicating wheter the database was opened in exclusive mode.
		/// </summary>
		public bool Exclusive
		{
			get { return this.exclusive; }
			set { this.exclusive = value; }
		}

		/// <summary>
		/// Gets a value indicating whether the database was opened in readonly mode.
		/// </summary>
		public bool ReadOnly
		{
			get { return this.readOnly; }
			set { this.readOnly = value; }
		}
		
		/// <summary>
		/// Gets a string that represents the TurboDB version.
		/// </summary>
		internal string ServerVersion
		{
			get
			{
				// The version number is shown with dots after its first and second digits, so 123
				// becomes "1.2.3". This assumes at least three digits, because Insert(3) needs
				// length 3 once the first dot is in place.
				string version = TurboDBEngine.TdbGetVersion().ToString();
				version = version.Insert(1,".").Insert(3,".");
				return version;
			}
		}

		/// <summary>
		/// Unlike the DataSource setter, this neither compares the value nor closes an open
		/// session.
		/// </summary>
		public void SetDataSource(string dataSource)
		{
			this.dataSource = dataSource;
		}

		/// <summary>
		/// This property is used to retrieve or assing the FlushMode: Fast or Safe. If you use <c>Safe</c>,
		/// the TurboDB data is flushed to disk after a write instead of sitting in memory. This affects
		/// performance, so setting it to fast (the default), will perform better.
		/// </summary>
		public TurboDBFlushMode FlushMode
		{
			get	{	return this.flushMode;	}
			set	{	this.flushMode = value;	}
		}
		
		/// <summary>
		/// Gets or sets the time to wait while trying to make an connection. This property is avaible
		/// for future support. Currently the server does not support this setting.
		/// Note: The connection timeout value can not be a negative number.
		/// </summary>
		[DefaultValue(15),
		Description("Dauer, nach der die Verbindung abgebrochen wird, wenn keine Antwort kommt.")]
		public int ConnectionTimeout
		{
			get { return this.connectionTimeout; }
			set{ this.connectionTimeout = value; }
		}

		public string Database
		{
			get
			{
				string d;
                
				try
				{
					// FileInfo throws on an empty or malformed path; the database name is then
					// returned as an empty string.
					FileInfo fi = new FileInfo(this.dataSource);
					d = fi.Name;
				}
				catch(Exception)
				{
					d = String.Empty;
				}

				return d;

			} // End Database
		}

		/// <summary>
		/// Gets the current state of the connection.
		/// </summary>
		[Browsable(false)]
		public ConnectionState State
		{	get{ return this.state; }	}

		/// <summary>
		/// Checks to see if the wrapper is open and throws an exception if not.
		/// </summary>
		private void CheckOpen()
		{
			// Passes error code 0 because this failure comes from the wrapper, not from the
			// engine.
			if ( State != ConnectionState.Open)
				throw new TurboDBException(sessHdl,"Connection is not open",0);
		}
		
		/// <summary>
		/// Creates a new TurboDB database.
		/// </summary>
		/// <param name="type">The TurboDBDatabaseType of the database to create.</param>
		public void CreateDatabase(TurboDBDatabaseType dbType)
		{

			// Uses its own temporary session in a local handle, so a session that is open in
			// sessHdl is left untouched.
			short createHdl = TurboDBEngine.TdbCreateSession("");
			if (createHdl <= 0 )
				throw new Exception(String.Format("Cannot create TurboDB connection {0}.", this.DataSource ));
			
			short tdbDbType = DatabaseTypeToShort(dbType);
		
			// The temporary session is deleted in every case; a failed create is then reported
			// as an exception.
			short ret = TurboDBEngine.TdbSessCreateDatabase(createHdl,tdbDbType,Path.GetFullPath(dataSource),0,0,"");
			TurboDBException createError = null;
			if ( ret != 0 )
				createError = new TurboDBException(createHdl, "Creating database", ret);
			TurboDBEngine.TdbSessDelete(createHdl);
			if ( createError != null )
				throw createError;
		
		} // End CreateDatabase

		/// <summary>
		/// Compresses a TurboDB database. All tables of the database will be compressed, no violation file will be copied.
		/// </summary>
		public void CompressDatabase()
		{	

			this.CheckOpen();
			int ret = TurboDBEngine.TdbSessCompressDatabase(this.sessHdl);
			if ( ret != 0 )
				throw new TurboDBException(this.sessHdl, "Compressing database", (short) ret);
		}

		/// <summary>
		/// Converts a TurboDBDatabaseType enum into a short. This is used when creating new databases.
		/// </summary>
		/// <param name="dbType">The TurboDBDatabaseType you wish to convert into a short.</param>
		/// <returns>A short representation of the TurboDBDatabaseType param.</returns>
		public static short DatabaseTypeToShort(TurboDBDatabaseType dbType)
		{	
			// These are the engine's numeric codes for the database type; any other value maps to
			// -1.
			switch (dbType)
			{
				case TurboDBDatabaseType.Directory : return 0;
				case TurboDBDatabaseType.SingleFile : return 1;
				default : return -1;
			}
		}

		/// <summary>
		/// Returns the Relation handle of a table, opens the table if it isn't already opened.
		/// </summary>
		/// <param name="rltnName">The name of the table you want to get the handle of.</param>
		/// <returns>An short containing the handle of the relation / table.</returns>
		public short GetRltnHdl(string rltnName)
		{
			// In a directory database, a relative table name is resolved against the data source
			// folder. Reading Type may open and close the connection if it is not open.
			if (this.Type == TurboDBDatabaseType.Directory
				&& ! Path.IsPathRooted(rltnName))
				rltnName = Path.Combine(this.dataSource, rltnName);
			
			// A table already opened in this session is reused before the engine is asked to open
			// it again.
			short relHdl = TurboDBEngine.TdbSessFindRltnHdl(sessHdl, rltnName);
			
			if (relHdl <= 0)
			{
				relHdl = TurboDBEngine.TdbSessOpenRelation(sessHdl, rltnName, null, 0, 0xFEFF);
			}
				
			// A non-positive handle after both attempts is passed on as the engine error code.
			if (relHdl <= 0)
				throw new TurboDBException(sessHdl, String.Format("Opening relation \"{0}\"", rltnName), relHdl);
					
			return relHdl;

		} // End GetRltnHdl

		/// <summary>
		/// This method returns the table names of the current database.
		/// </summary>
		/// <returns>A string array containing the table names.</returns>
		internal string[] GetTableNames()
		{
			// The engine is given one character less than the capacity. A result length that
			// reaches this limit is taken as possible truncation, and the call is repeated with a
			// larger buffer.
			int bufferSize = 1024; // init start buffer size
			StringBuilder builder = new StringBuilder( bufferSize );
			int length = TurboDBEngine.TdbSessGetTableNames( this.sessHdl, builder, bufferSize - 1 );

			if ( length >= bufferSize - 1 ) // hit the limit, might have needed more memory
			{
				bufferSize = length + 1;
				// Setting Length here (and not only the capacity) makes room for length plus 1
				// characters before the second call.
				builder.Length = bufferSize;
				length = TurboDBEngine.TdbSessGetTableNames( this.sessHdl, builder, bufferSize - 1 );
			}

			// If there are no tables, return a empty string
			if (length == 0)
				return new string[0];

			if ( length > 0 ) // the buffer was sufficient for the string bytes
			{
				string theString = builder.ToString();
				// Convert the names list into array a string[]
				string [] tableNames;
				// Names are separated by ';'; a name that contains ';' comes back in double quotes
				// and is unquoted below.
				tableNames = theString.Split(';');
				// Eliminate doublequotes (added from TurboDB by TDbTableNamesList)
				// They were only added, in case the separator (; in this case) was used
				// in the tables name. To prevent from an TurboDB update, we use a managed solution here (same in native API).
				for (int i = tableNames.GetLowerBound(0); i <= tableNames.GetUpperBound(0); i++)
					if ( tableNames[i][0] == '"' )
						tableNames[i] = tableNames[i].Substring(1,tableNames[i].Length-2);

				return tableNames;
			}
			else // negative return value indicates error
				throw new TurboDBException( this.sessHdl, "Retrieving table names", (short) length);
		} // End GetTables

		/// <summary>
		/// Assigns the PasswordNeeded event by the using connection to the inner client connection that
		/// has the session object with the cllback method.
		/// </summary>
		/// <param name="sourceConnection"></param>
		public void StealPasswordEvent( TurboDBConnectionImpl sourceConnection )
		{
			// Adds the handlers of the source connection to this one, so password prompts raised
			// by this inner session reach the outer connection's subscribers.
			PasswordNeeded += sourceConnection.PasswordNeeded;
		} // End StealPasswordEvent
		
		/// <summary>
		/// This routine is called by TurboDB when a password protected table is opened.
		/// </summary>
		private short PasswordCallbackHandler( short sessHdl, string tableName, ref TurboDBEngine.TdbOutPassword password )
		{
			bool usePassword = false;
			string pass;
			RaisePasswordNeeded(tableName, out pass, out usePassword);
			password.Password = pass;
			// Returns 0 when the handler asked to retry with the given password, and 1 otherwise.
			return (short) ( usePassword ? 0 : 1);
		} // End PasswordCallbackHandler

	} // End class TurboDBConnectionImplementation
	#endregion

}
