namespace System.Data.SqlClient
{
	/// <summary>T-SQL text helpers.</summary>
	public static class SqlStringExtensions
	{
		/// <summary>
		/// The name as one delimited T-SQL identifier, as QUOTENAME does: "a]b" gives "[a]]b]".
		/// </summary>
		public static string QuoteName(this string name)
		{
			if (name == null) return null;
			return "[" + name.Replace("]", "]]") + "]";
		}
	}
}
