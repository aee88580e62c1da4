namespace ZenlaNia.Garvetro.Persistence
{
	/// <summary>The SQL Server error numbers (SqlException.Number) that a save tells apart.</summary>
	public enum SqlExceptionNumber
	{
		ViolationOfUniqueIndexCannotInsertDuplicateKey = 2601,
		ViolationOfConstraintCannotInsertDuplicateKey = 2627,
		UpdateConflict = 3960
	}
}
