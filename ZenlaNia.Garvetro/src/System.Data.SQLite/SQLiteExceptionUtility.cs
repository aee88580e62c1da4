namespace System.Data.SQLite
{
	/// <summary>Texts for SQLite result codes.</summary>
	public static class SQLiteExceptionUtility
	{
		/// <summary>The SQLite description of the result code, with the code's name and number.</summary>
		public static string GetExtendedMessage(SQLiteErrorCode errorCode)
		{
			// SQLiteException builds its message from the library's own description of the code.
			var description = new SQLiteException(errorCode, null).Message;
			return $"{description} ({errorCode}, {(int)errorCode})";
		}
	}
}
