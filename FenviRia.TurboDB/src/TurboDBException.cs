/*
 * Carries engine failures as exceptions. The session-based constructors build the message from the
 * session, the context and the result code, then query the session's last error while
 * constructing.
 */
using System;
using System.Text;

namespace FenviRia.TurboDB
{
	/// <summary>
	///	The exception that is thrown when TurboDB  returns a
	///	warning or error.
	/// </summary>
	public class TurboDBException : System.ApplicationException
	{
		/// <summary>
		/// ErrorCode holds the engine result passed in, and ReasonCode the code from the session's
		/// last error; both stay 0 for the message-only and parameterless constructors.
		/// </summary>
		private short errorCode;
		private short reasonCode;
	
		public TurboDBException() : base() {
		}

		public TurboDBException(string message) : base(message) {
			errorCode = 0;
		}
		
		public TurboDBException(short sessHdl, string context, short tdbResult) : base( TurboDBEngine.BuildErrorMessage( sessHdl, context, tdbResult ) ) {
			errorCode = tdbResult;
			StringBuilder reasonMessage = new StringBuilder(255);
			TurboDBEngine.TdbSessGetLastError(sessHdl, out reasonCode, reasonMessage, 255);
		}

		public TurboDBException(short sessHdl, short stmtHdl, string context, short tdbResult) : base(TurboDBEngine.BuildErrorMessage(sessHdl, stmtHdl, context, tdbResult)) {
			errorCode = tdbResult;
			StringBuilder reasonMessage = new StringBuilder(255);
			TurboDBEngine.TdbSessGetLastError(sessHdl, out reasonCode, reasonMessage, 255);
		}


		public TurboDBException(short sessHdl, string context, short tdbResult, Exception inner) : base( TurboDBEngine.BuildErrorMessage( sessHdl, context, tdbResult ), inner ) {
			errorCode = tdbResult;
			StringBuilder reasonMessage = new StringBuilder(255);
			TurboDBEngine.TdbSessGetLastError(sessHdl, out reasonCode, reasonMessage, 255);
		}

		public short ErrorCode {
			get {
				return errorCode;
			}
		}

		public short ReasonCode {
			get {
				return reasonCode;
			}
		}
	}

	public class TurboDBSQLError : TurboDBException
	{
		public TurboDBSQLError() : base() {
		}
	}
}
