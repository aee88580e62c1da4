namespace ZenlaNia.Garvetro
{
	/// <summary>
	/// Represents possible database anomalies
	/// </summary>
	internal class DatabaseAnomalyInfo 
	{
		#region Properties

		/// <summary>
		/// Database query information
		/// Used to determine potential anomalies
		/// </summary>
		public SQLiteProjectInfo DatabaseInfo { get; private set; }	

		#endregion
		
		#region Constructors

		/// <summary>
		/// Holds the database info that later checks use to find anomalies; it stays unchanged
		/// after construction.
		/// </summary>
		internal DatabaseAnomalyInfo(SQLiteProjectInfo databaseInfo)
		{
			DatabaseInfo = databaseInfo;
		}

		#endregion
	}
}
