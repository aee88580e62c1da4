using System;

namespace ZenlaNia.Garvetro.Persistence
{
	/// <summary>A step of converting an older project's database failed; the inner exception tells why.</summary>
	public class ProjectDatabaseConversionException : Exception
	{
		public ProjectDatabaseConversionException(string message, Exception innerException) : base(message, innerException) { }
	}
}
