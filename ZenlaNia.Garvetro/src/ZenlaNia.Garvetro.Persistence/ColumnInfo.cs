namespace ZenlaNia.Garvetro.Persistence
{
	/// <summary>One row of SQLite's PRAGMA table_info: a column of a table.</summary>
	internal class ColumnInfo
	{
		public int cid;
		public string name;
		public string type;
		public int notnull;
		public string dflt_value;
		public int pk;
	}
}
