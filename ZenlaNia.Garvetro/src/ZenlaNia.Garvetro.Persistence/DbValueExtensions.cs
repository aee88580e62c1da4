using System;

namespace ZenlaNia.Garvetro.Persistence
{
	/// <summary>Values for command parameters.</summary>
	internal static class DbValueExtensions
	{
		/// <summary>The value for a parameter: DBNull for null (an empty Nullable included).</summary>
		public static object GetDBValue(this object value) => value ?? DBNull.Value;
	}
}
