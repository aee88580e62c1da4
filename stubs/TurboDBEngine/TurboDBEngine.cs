// Plain stand-in for TurboDBEngine, the TurboDB vendor's native database engine (calls into a
// Windows-only native library, with the managed helpers around them), which can't be had.
// It lets the provider's code run: sessions are created, a database folder or file is opened and
// closed, statements are created and take their SQL text and parameters. Every call that needs the
// engine itself (its tables, SQL processor, transactions and key cipher) fails, and the session's
// TdbSessGetLastError reports plainly why. It is not a database: it reads no table and runs no SQL.
// Only the members that the provider calls are here. Compiled into FenviRia.TurboDB (see its csproj),
// because its members take and return the provider's TurboDBType.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace FenviRia.TurboDB
{
	public static class TurboDBEngine
	{
		// Field types. 1, 7, 9, 11, 18 and 19 are the values the provider was written with;
		// the others are this stand-in's own numbers.
		public const short FIELD_STRING = 1, FIELD_SHORT = 2, FIELD_DOUBLE = 3, FIELD_BYTE = 4, FIELD_BOOLEAN = 5,
			FIELD_DATE = 6, FIELD_MEMO = 7, FIELD_BLOB = 8, FIELD_AUTO_INC = 9, FIELD_ALLOW_NULL = 10,
			FIELD_BINARY = 11, FIELD_EXTENDED = 12, FIELD_TIME = 13, FIELD_INT24 = 14, FIELD_TIMESTAMP = 15,
			FIELD_INT64 = 16, FIELD_GUID = 17, FIELD_VARCHAR = 18, FIELD_ROWVERSION = 19;

		// Value types of the record field calls.
		public const int EFLT_CINT = 1, EFLT_CDOUBLE = 2, EFLT_CSTRING = 3, EFLT_CWIDESTRING = 5, EFLT_CLONG = 6;

		// The TurboDBType that each field type stands for, indexed by field type.
		private static readonly TurboDBType[] turboDBTypes = {
			TurboDBType.String, TurboDBType.String, TurboDBType.SmallInt, TurboDBType.Float, TurboDBType.Byte, TurboDBType.Boolean,
			TurboDBType.Date, TurboDBType.Memo, TurboDBType.Enum, TurboDBType.AutoInc, TurboDBType.Link,
			TurboDBType.Blob, TurboDBType.Relation, TurboDBType.Time, TurboDBType.Integer, TurboDBType.DateTime,
			TurboDBType.LargeInt, TurboDBType.Guid, TurboDBType.WideString, TurboDBType.WideMemo };

		// Results of this stand-in: 0 is success, negatives are errors.
		private const short NotFound = -2, InvalidHandle = -3, NoEngine = -100;
		private const string NoEngineText = "needs the TurboDB database engine, which this build does not contain";

		public enum TLicenseType { ltTrialEdition, ltRegisteredUser }

		public struct FieldSpec
		{
			public string Name;
			public short No;
			public short FldType;
			public int Param;
			public int Options;
			public string SelectOrLink;
		}

		public struct NetParams { }

		public struct TdbOutPassword
		{
			public string Password;
		}

		public struct FullTextSearch
		{
			public string IndexTable, RelationList, Expression, ExtendedCharSet, Operators;
			public int Mask;
		}

		public delegate short TdbPasswordCallback(short sessHdl, string tableName, ref TdbOutPassword password);

		private class Session
		{
			public string DatabasePath;
			public bool SingleFile;
			public NetParams NetParams;
			public TdbPasswordCallback PasswordCallback;
			public short LogLevel, LastError;
			public string LastErrorText = "";
		}

		private class Statement
		{
			public short SessHdl;
			public string SqlText = "";
			public readonly Dictionary<string, string> Params = new Dictionary<string, string>();
		}

		private static readonly Dictionary<short, Session> sessions = new Dictionary<short, Session>();
		private static readonly Dictionary<short, Statement> statements = new Dictionary<short, Statement>();
		private static short lastHandle;

		private static short NewHandle()
		{
			do { lastHandle = (short) (lastHandle == short.MaxValue ? 1 : lastHandle + 1); }
			while (sessions.ContainsKey(lastHandle) || statements.ContainsKey(lastHandle));
			return lastHandle;
		}

		private static Session Find(short sessHdl)
		{
			lock (sessions) { return sessions.TryGetValue(sessHdl, out Session s) ? s : null; }
		}

		private static Statement FindStatement(short stmtHdl)
		{
			lock (sessions) { return statements.TryGetValue(stmtHdl, out Statement s) ? s : null; }
		}

		// Runs set on the session or statement of a handle and returns 0; InvalidHandle where the handle names none.
		private static short On<T>(T item, Action<T> set) where T : class
		{
			if (item == null)
				return InvalidHandle;
			set(item);
			return 0;
		}

		// Records the error on the session, so TdbSessGetLastError can report it, and returns it.
		private static short Fail(short sessHdl, short error, string text)
		{
			Session session = Find(sessHdl);
			if (session == null)
				return InvalidHandle;
			session.LastError = error;
			session.LastErrorText = text;
			return error;
		}

		private static short NeedsEngine(short sessHdl, string what)
		{
			return Fail(sessHdl, NoEngine, what + " " + NoEngineText + ".");
		}

		#region Session

		public static int TdbGetVersion()
		{
			// The engine generation the provider's licence keys name ("TN5"), as 5.0.0.
			return 500;
		}

		public static short TdbCreateSession(string name)
		{
			lock (sessions)
			{
				short sessHdl = NewHandle();
				sessions.Add(sessHdl, new Session());
				return sessHdl;
			}
		}

		public static short TdbSessDelete(short sessHdl)
		{
			lock (sessions)
			{
				if (!sessions.Remove(sessHdl))
					return InvalidHandle;
				foreach (KeyValuePair<short, Statement> s in new List<KeyValuePair<short, Statement>>(statements))
					if (s.Value.SessHdl == sessHdl)
						statements.Remove(s.Key);
				return 0;
			}
		}

		public static short TdbSessOpenDb(short sessHdl, string path, string user, string password, ushort openMode)
		{
			Session session = Find(sessHdl);
			if (session == null)
				return InvalidHandle;
			// A directory database is a folder, a single-file database is a file.
			if (!Directory.Exists(path) && !File.Exists(path))
				return Fail(sessHdl, NotFound, String.Format("Database \"{0}\" not found.", path));
			session.DatabasePath = path;
			session.SingleFile = File.Exists(path);
			return 0;
		}

		public static short TdbSessCloseDb(short sessHdl)
		{
			return On(Find(sessHdl), session => session.DatabasePath = null);
		}

		public static short TdbSessIsSingleFile(short sessHdl)
		{
			Session session = Find(sessHdl);
			return session == null ? InvalidHandle : (short) (session.SingleFile ? 1 : 0);
		}

		public static short TdbSessGetDefaultNetParams(short sessHdl, out NetParams netParams)
		{
			netParams = new NetParams();
			return Find(sessHdl) == null ? InvalidHandle : (short) 0;
		}

		public static short TdbSessSetNetParams(short sessHdl, ref NetParams netParams)
		{
			NetParams value = netParams;
			return On(Find(sessHdl), session => session.NetParams = value);
		}

		public static short TdbSessSetPasswordCallback(short sessHdl, TdbPasswordCallback callback)
		{
			return On(Find(sessHdl), session => session.PasswordCallback = callback);
		}

		public static short TdbSessSetLogLevel(short sessHdl, short logLevel)
		{
			return On(Find(sessHdl), session => session.LogLevel = logLevel);
		}

		/// <summary>
		/// Copies the text of the session's last error into message (at most maxLength characters)
		/// and returns its code; reason is 0 because the stand-in has no reason codes.
		/// </summary>
		public static short TdbSessGetLastError(short sessHdl, out short reason, StringBuilder message, int maxLength)
		{
			reason = 0;
			Session session = Find(sessHdl);
			string text = session == null ? String.Format("Session {0} is not open.", sessHdl) : session.LastErrorText;
			message.Length = 0;
			message.Append(text.Length > maxLength ? text.Substring(0, maxLength) : text);
			return session == null ? InvalidHandle : session.LastError;
		}

		public static short TdbSessCreateDatabase(short sessHdl, short dbType, string path, int a, int b, string c)
		{
			return NeedsEngine(sessHdl, "Creating a database");
		}

		public static int TdbSessCompressDatabase(short sessHdl)
		{
			return NeedsEngine(sessHdl, "Compressing a database");
		}

		public static int TdbSessGetTableNames(short sessHdl, StringBuilder names, int maxLength)
		{
			return NeedsEngine(sessHdl, "Listing the tables");
		}

		public static short TdbSessFindRltnHdl(short sessHdl, string tableName)
		{
			// No table is ever open in this stand-in.
			return Find(sessHdl) == null ? InvalidHandle : (short) 0;
		}

		public static short TdbSessOpenRelation(short sessHdl, string tableName, string password, int a, int b)
		{
			return NeedsEngine(sessHdl, String.Format("Opening table \"{0}\"", tableName));
		}

		public static short TdbSessBeginTransaction(short sessHdl) { return NeedsEngine(sessHdl, "A transaction"); }
		public static short TdbSessEndTransaction(short sessHdl) { return NeedsEngine(sessHdl, "A transaction"); }
		public static short TdbSessCancelTransaction(short sessHdl) { return NeedsEngine(sessHdl, "A transaction"); }

		#endregion

		#region Statement

		public static short TdbSessCreateStatement(short sessHdl)
		{
			lock (sessions)
			{
				if (!sessions.ContainsKey(sessHdl))
					return InvalidHandle;
				short stmtHdl = NewHandle();
				statements.Add(stmtHdl, new Statement { SessHdl = sessHdl });
				return stmtHdl;
			}
		}

		public static short TdbStmtSetSQLText(short stmtHdl, string sqlText)
		{
			return On(FindStatement(stmtHdl), statement => statement.SqlText = sqlText);
		}

		public static short TdbStmtAddParam(short stmtHdl, string name, short fieldType)
		{
			return On(FindStatement(stmtHdl), statement => statement.Params[name] = null);
		}

		public static short TdbStmtSetParam(short stmtHdl, string name, string value, int length)
		{
			Statement statement = FindStatement(stmtHdl);
			if (statement == null || !statement.Params.ContainsKey(name))
				return InvalidHandle;
			statement.Params[name] = value;
			return 0;
		}

		public static short TdbStmtPrepare(short stmtHdl)
		{
			Statement statement = FindStatement(stmtHdl);
			return statement == null ? InvalidHandle : NeedsEngine(statement.SessHdl, "Compiling SQL");
		}

		public static int TdbStmtExecute(short stmtHdl, int mode)
		{
			Statement statement = FindStatement(stmtHdl);
			return statement == null ? InvalidHandle : NeedsEngine(statement.SessHdl, "Running SQL");
		}

		public static short TdbStmtCreateResultTableHdl(short stmtHdl)
		{
			Statement statement = FindStatement(stmtHdl);
			return statement == null ? InvalidHandle : NeedsEngine(statement.SessHdl, "A result set");
		}

		public static short TdbStmtUnprepare(short stmtHdl)
		{
			return FindStatement(stmtHdl) == null ? InvalidHandle : (short) 0;
		}

		public static short TdbStmtDelete(short stmtHdl)
		{
			lock (sessions) { return statements.Remove(stmtHdl) ? (short) 0 : InvalidHandle; }
		}

		#endregion

		#region Relations and tables: no relation or table handle is ever given out, so every handle is invalid

		public static short TdbRltnGetIndexNames(short rltnHdl, StringBuilder names, short maxLength) { return InvalidHandle; }
		public static short TdbRltnGetIndexDesc(short rltnHdl, string indexName, StringBuilder desc, short maxLength, bool a, bool b) { return InvalidHandle; }
		public static short TdbRltnFullTextIndexGetIndexNames(short rltnHdl, StringBuilder names, int maxLength) { return InvalidHandle; }
		public static short TdbRltnFullTextIndexGetRelationNames(short rltnHdl, short indexRltnHdl, StringBuilder names, int maxLength) { return InvalidHandle; }

		public static short TdbTableCreate(short rltnHdl, string name) { return InvalidHandle; }
		public static short TdbTableCreateLinkedTable(short masterHdl, short rltnHdl, int recNo, string filter, string name) { return InvalidHandle; }
		public static short TdbTableGetRltnHdl(short tableHdl) { return InvalidHandle; }
		public static short TdbTableDelete(short tableHdl) { return InvalidHandle; }
		public static short TdbTableGetNumFields(short tableHdl) { return InvalidHandle; }
		public static short TdbTableGetFieldSpec(short tableHdl, short fieldNo, out FieldSpec spec) { spec = new FieldSpec(); return InvalidHandle; }
		public static short TdbTableGetBaseField(short tableHdl, short fieldNo, StringBuilder table, int tableLength, StringBuilder column, int columnLength) { return InvalidHandle; }
		public static int TdbTableGetRecordSize(short tableHdl) { return InvalidHandle; }
		public static int TdbTableGetRecord(short tableHdl, byte[] record, int size) { return InvalidHandle; }
		public static int TdbTableSetRecord(short tableHdl, byte[] record, int size) { return InvalidHandle; }
		public static int TdbTableRecordCount(short tableHdl) { return InvalidHandle; }
		public static int TdbTableFirst(short tableHdl) { return InvalidHandle; }
		public static int TdbTableLast(short tableHdl) { return InvalidHandle; }
		public static int TdbTableMoveBy(short tableHdl, int delta) { return InvalidHandle; }
		public static int TdbTableGetRecNo(short tableHdl) { return InvalidHandle; }
		public static int TdbTableSetRecNo(short tableHdl, int recNo) { return InvalidHandle; }
		public static int TdbTableIsSequenced(short tableHdl) { return InvalidHandle; }
		public static int TdbTableAppend(short tableHdl) { return InvalidHandle; }
		public static int TdbTableAppendConfirm(short tableHdl) { return InvalidHandle; }
		public static int TdbTableAppendCancel(short tableHdl) { return InvalidHandle; }
		public static int TdbTableEdit(short tableHdl) { return InvalidHandle; }
		public static int TdbTableEditConfirm(short tableHdl) { return InvalidHandle; }
		public static int TdbTableEditCancel(short tableHdl) { return InvalidHandle; }
		public static int TdbTableDeleteRecord(short tableHdl) { return InvalidHandle; }
		public static int TdbTableSetSqlFilter(short tableHdl, string filter, int a) { return InvalidHandle; }
		public static int TdbTableSetFilter(short tableHdl, string filter, int a) { return InvalidHandle; }
		public static int TdbTableActivateFilter(short tableHdl, int active) { return InvalidHandle; }
		public static int TdbTableMarkFullText(short tableHdl, ref FullTextSearch search, byte groupOp, int a) { return InvalidHandle; }
		public static int TdbTableGotoMark(short tableHdl, int a, int b) { return InvalidHandle; }
		public static int TdbTableSetIndex(short tableHdl, string indexName) { return InvalidHandle; }
		public static int TdbTableGetRecordField(short tableHdl, byte[] record, int size, int fieldNo, int type, out int value, int length, out int blank) { value = 0; blank = 0; return InvalidHandle; }
		public static int TdbTableGetRecordField(short tableHdl, byte[] record, int size, int fieldNo, int type, out long value, int length, out int blank) { value = 0; blank = 0; return InvalidHandle; }
		public static int TdbTableGetRecordField(short tableHdl, byte[] record, int size, int fieldNo, int type, out double value, int length, out int blank) { value = 0; blank = 0; return InvalidHandle; }
		public static int TdbTableGetRecordField(short tableHdl, byte[] record, int size, int fieldNo, int type, StringBuilder value, int length, out int blank) { blank = 0; return InvalidHandle; }
		public static int TdbTableGetRecordFieldW(short tableHdl, byte[] record, int size, int fieldNo, int type, StringBuilder value, int length, out int blank) { blank = 0; return InvalidHandle; }
		public static int TdbTableSetRecordField(short tableHdl, byte[] record, int size, int fieldNo, int type, ref int value, byte isNull) { return InvalidHandle; }
		public static int TdbTableSetRecordField(short tableHdl, byte[] record, int size, int fieldNo, int type, ref long value, byte isNull) { return InvalidHandle; }
		public static int TdbTableSetRecordField(short tableHdl, byte[] record, int size, int fieldNo, int type, ref double value, byte isNull) { return InvalidHandle; }
		public static int TdbTableSetRecordField(short tableHdl, byte[] record, int size, int fieldNo, int type, string value, byte isNull) { return InvalidHandle; }
		public static int TdbTableSetRecordFieldW(short tableHdl, byte[] record, int size, int fieldNo, int type, string value, byte isNull) { return InvalidHandle; }
		public static int TdbTableGetBlob(short tableHdl, byte[] record, short fieldNo, byte[] buffer, int length) { return InvalidHandle; }
		public static int TdbTableGetMemo(short tableHdl, byte[] record, short fieldNo, char[] buffer, int length) { return InvalidHandle; }
		public static int TdbTableGetWideBlob(short tableHdl, byte[] record, short fieldNo, char[] buffer, int length) { return InvalidHandle; }
		public static int TdbTableSetBlob(short tableHdl, short fieldNo, byte[] buffer, int length) { return InvalidHandle; }
		public static int TdbTableSetBlob(short tableHdl, short fieldNo, string buffer, int length) { return InvalidHandle; }
		public static int TdbTableSetWideBlob(short tableHdl, short fieldNo, string buffer, int length) { return InvalidHandle; }
		public static int TdbTableGetLinkInfo1(short tableHdl, short fieldNo, int recordId, StringBuilder text, short length) { return InvalidHandle; }
		public static int TdbTableGetStr(short tableHdl, string fieldName, StringBuilder value, short length) { return InvalidHandle; }
		public static int TdbTableSetStr(short tableHdl, string fieldName, string value) { return InvalidHandle; }
		public static int TdbTableGetEnumValue(short tableHdl, short fieldNo, string value) { return InvalidHandle; }

		#endregion

		#region Managed helpers

		public static string BuildErrorMessage(short sessHdl, string context, short tdbResult)
		{
			StringBuilder text = new StringBuilder(255);
			short reason;
			TdbSessGetLastError(sessHdl, out reason, text, 255);
			return String.Format("{0}: {1} (TurboDB error {2})", context, text.Length > 0 ? text.ToString() : "failed", tdbResult);
		}

		public static string BuildErrorMessage(short sessHdl, short stmtHdl, string context, short tdbResult)
		{
			// Statement errors are kept on their session.
			return BuildErrorMessage(sessHdl, context, tdbResult);
		}

		public static TurboDBType EngineTypeToTurboDBType(short fieldType)
		{
			if (fieldType < FIELD_STRING || fieldType > FIELD_ROWVERSION)
				throw new ArgumentOutOfRangeException("fieldType", fieldType, "Unknown TurboDB field type");
			return turboDBTypes[fieldType];
		}

		public static short TurboDBTypeToEngineType(TurboDBType type)
		{
			return (short) Array.IndexOf(turboDBTypes, type, FIELD_STRING);
		}

		public static Type EngineTypeToCLSType(short fieldType)
		{
			switch (EngineTypeToTurboDBType(fieldType))
			{
				case TurboDBType.SmallInt: return typeof(Int16);
				case TurboDBType.Float: return typeof(Double);
				case TurboDBType.Byte: return typeof(Byte);
				case TurboDBType.Boolean: return typeof(Boolean);
				case TurboDBType.Date: case TurboDBType.Time: case TurboDBType.DateTime: return typeof(DateTime);
				case TurboDBType.AutoInc: case TurboDBType.Integer: return typeof(Int32);
				case TurboDBType.Blob: return typeof(byte[]);
				case TurboDBType.LargeInt: return typeof(Int64);
				case TurboDBType.Guid: return typeof(Guid);
				default: return typeof(String);
			}
		}

		public static string GetTurboDBTypeName(TurboDBType type)
		{
			return type.ToString();
		}

		/// <summary>
		/// The value as the text of an SQL parameter: invariant culture, dates and times in ISO order,
		/// null or DBNull as null.
		/// </summary>
		public static string ObjectToTurboDBString(object value, TurboDBType type)
		{
			if (value == null || Convert.IsDBNull(value))
				return null;
			if (value is DateTime)
			{
				string format = type == TurboDBType.Date ? "yyyy-MM-dd" : type == TurboDBType.Time ? "HH:mm:ss" : "yyyy-MM-dd HH:mm:ss";
				return ((DateTime) value).ToString(format, CultureInfo.InvariantCulture);
			}
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		public static void ObjectToParamString(object value, TurboDBType type, out string paramValue, out int paramLength)
		{
			paramValue = ObjectToTurboDBString(value, type);
			paramLength = paramValue == null ? 0 : paramValue.Length;
		}

		public static void TdbEncrypt(byte[] buffer, int length, int key)
		{
			throw new NotSupportedException("The TurboDB key cipher is part of the engine, which this build does not contain.");
		}

		public static void TdbDecrypt(byte[] buffer, int length, int key)
		{
			throw new NotSupportedException("The TurboDB key cipher is part of the engine, which this build does not contain.");
		}

		#endregion
	}
}
