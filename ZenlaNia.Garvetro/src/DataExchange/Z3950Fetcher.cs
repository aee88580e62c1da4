/*
 * Runs searches against a Z3950 server through native methods. The constructor turns the
 * transformer's layout and online import settings into connection options, and the connection
 * opens lazily on first use. Each FetchAsync compiles Query, runs it on that connection and passes
 * the native result set to a Z3950FetchResultSet. The connection lives until Dispose, Close or the
 * finalizer destroys it.
 */
using System;
using System.Text;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using System.Threading;
using ZenlaNia.ApplicationInsights;

namespace ZenlaNia.Garvetro.DataExchange
{
	public class Z3950Fetcher : Fetcher
	{
		#region Variables

		IntPtr _connection;

		internal Z3950ConnectionOptions _options;

		#endregion

		public Z3950Fetcher(Transformer transformer)
		{
			Transformer = transformer;

			_options = new Z3950ConnectionOptions();
			_options["preferredRecordSyntax"]	= Transformer.RecordLayout.Format.ToString();
			_options["elementSetName"]			= Transformer.OnlineImportSettings.ElementSet.ToString();
			_options["databaseName"]			= Transformer.OnlineImportSettings.DatabaseName;
			_options["timeOut"]					= Transformer.OnlineImportSettings.Timeout.ToString();

			// A blank value or "?" leaves the option unset, so no group, user or password is sent.
			if(Transformer.OnlineImportSettings.Group.Trim().Length > 0 && Transformer.OnlineImportSettings.Group != "?")
				_options["group"] = Transformer.OnlineImportSettings.Group;

			if(Transformer.OnlineImportSettings.Username.Trim().Length > 0 && Transformer.OnlineImportSettings.Username != "?")
				_options["user"] = Transformer.OnlineImportSettings.Username;

			if(Transformer.OnlineImportSettings.Password.Trim().Length > 0 && Transformer.OnlineImportSettings.Password != "?")
				_options["pass"] = Transformer.OnlineImportSettings.Password;
		}

		/// <summary>
		/// Reading this property connects on first access, so the first FetchAsync also opens the
		/// connection.
		/// </summary>
		private IntPtr Connection
		{
			get
			{
				if(_connection == IntPtr.Zero)
					_connection = Connect();

				return _connection;
			}
		}

		internal bool HasCredentials { get; private set; }

		public override string Query
		{
			get { return base.Query; }
			set { base.Query = value.Trim(); }
		}

		public int Timeout
		{
			get { return Convert.ToInt32(this._options["timeOut"]); }
			set { this._options["timeOut"] = value.ToString(); }
		}

		public void SetAuthentification(string user, string pass, string group)
		{
			// HasCredentials is true only when none of the three values is "?". In that case all
			// three options are overwritten, blank values included, unlike the constructor, which
			// skips blanks.
			HasCredentials = (group != "?" && user != "?" && pass != "?");

			if(user == "?" || pass == "?" || group == "?")
				return;

			_options["group"] = group;
			_options["user"]  = user;
			_options["pass"]  = pass;
		}

		public void Close()
		{
			Dispose();
		}

		[HandleProcessCorruptedStateExceptions]
		IntPtr Connect()
		{
			try
			{
				// The handle is stored before the native connect. If connecting throws, Dispose
				// still destroys the handle, and later reads of Connection return it without
				// retrying.
				_connection = _options.CreateConnection();

				if(Environment.Is64BitProcess)
					NativeMethods.ConnectX64(_connection, Transformer.OnlineImportSettings.ServerAddress, Transformer.OnlineImportSettings.Port);
				else NativeMethods.ConnectX86(_connection, Transformer.OnlineImportSettings.ServerAddress, Transformer.OnlineImportSettings.Port);

				return _connection;
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// Zero means success; other codes throw with the transformer name first. For example,
		/// 10005 gives UnauthorizedAccessException, 10000 gives "Connection failed" with the code
		/// in the inner exception, and an unlisted code such as 5 gives a generic Exception that
		/// names it.
		/// </summary>
		void CheckErrorCodeAndThrow(int errorCode)
		{
			if(errorCode == 0)
				return;

			switch(errorCode)
			{
				case 31:	throw new Exception(Transformer.Name + ": Resources exhausted - valid subset of results available (Z3950Error: 31)");
				case 109:	throw new Exception(Transformer.Name + ": Database unavailable");
				case 114:	throw new Exception(Transformer.Name + ": Unsupported Use attribute");
				case 123:	throw new Exception(Transformer.Name + ": Unsupported attribute combination");
				case 236:
				case 10005:
					throw new UnauthorizedAccessException(Transformer.Name + ": Access to specified database denied: Z3950Error: " + errorCode.ToString());
				case 1:
				case 2:
				case 100:
				case 235:
				case 10000:
				case 10004:
				case 10007:
					throw new Exception(Transformer.Name + ": Connection failed", new Exception("Z3950Error: " + errorCode.ToString()));
				default: throw new Exception(Transformer.Name + ": Z3950Error: " + errorCode.ToString());
			}
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			if (base.IsDisposed)
				return;

			// This flag is set before any native call, so a repeated call returns at the check
			// above even if the cleanup below throws.
			IsDisposed = true;

			try
			{
				if(_connection != IntPtr.Zero)
				{
					if(Environment.Is64BitProcess)
						NativeMethods.DestroyConnectionX64(_connection);
					else NativeMethods.DestroyConnectionX86(_connection);
					_connection = IntPtr.Zero;
				}

				// The managed options are disposed only on an explicit Dispose, not from the
				// finalizer, and cleanup errors are logged rather than rethrown.
				if(disposing && _options != null)
					_options.Dispose();

				base.Dispose(disposing);
			}
			catch(Exception e)
			{
				ApplicationInsights.Telemetry.TrackException(e);
			}
		}

		[HandleProcessCorruptedStateExceptions]
		public override Task<IFetchResultSet> FetchAsync(CancellationToken token)
		{
			try
			{
				IntPtr queryPtr;

				if(Environment.Is64BitProcess)
					queryPtr = NativeMethods.GetQueryIntPtrX64();
				else queryPtr = NativeMethods.GetQueryIntPtrX86();

				try
				{

					// The query is compiled in prefix form. An ArgumentException for a malformed
					// query is logged with the query text, and the query handle is destroyed
					// before the exception is rethrown.
					if(Environment.Is64BitProcess)
						NativeMethods.CreateQueryPrefixX64(queryPtr, Query);
					else NativeMethods.CreateQueryPrefixX86(queryPtr, Query);
				}
				catch(ArgumentException e)
				{
					ApplicationInsights.Telemetry.TrackException(e, SeverityLevel.Warning, ExceptionFlow.Rethrow, ("Description", Query));

					if(Environment.Is64BitProcess)
						NativeMethods.DestroyQueryX64(queryPtr);
					else NativeMethods.DestroyQueryX86(queryPtr);

					throw;
				}

				IntPtr	resultSetPtr;

				// Connection is evaluated here, so _connection is already set when the error code
				// is read from it next.
				if(Environment.Is64BitProcess)
					resultSetPtr = NativeMethods.GetResultSetX64(Connection, queryPtr);
				else resultSetPtr = NativeMethods.GetResultSetX86(Connection, queryPtr);

				int		errorCode;

				if(Environment.Is64BitProcess)
					errorCode = NativeMethods.GetErrorCodeX64(_connection);
				else errorCode = NativeMethods.GetErrorCodeX86(_connection);


				// On error the result set is destroyed here, and the query handle is destroyed
				// next whether or not the search succeeded, before CheckErrorCodeAndThrow raises.
				if(errorCode != 0)
				{
					if(Environment.Is64BitProcess)
						NativeMethods.DestroyResultSetX64(resultSetPtr);
					else NativeMethods.DestroyResultSetX86(resultSetPtr);
				}

				if(Environment.Is64BitProcess)
					NativeMethods.DestroyQueryX64(queryPtr);
				else NativeMethods.DestroyQueryX86(queryPtr);

				queryPtr = IntPtr.Zero;

				CheckErrorCodeAndThrow(errorCode);

				// The result set takes ownership of resultSetPtr. RecordLayout.Encoding must parse
				// as an integer, because a non-numeric value raises FormatException. The work runs
				// synchronously, so the returned task is already complete.
				return Task.FromResult((IFetchResultSet)new Z3950FetchResultSet(resultSetPtr, Transformer.RecordLayout.Format, Convert.ToInt32(Transformer.RecordLayout.Encoding), Transformer.SubEncoding));
			}
			catch
			{
				throw;
			}
		}

		~Z3950Fetcher()
		{
			Dispose(false);
		}
	}
}
