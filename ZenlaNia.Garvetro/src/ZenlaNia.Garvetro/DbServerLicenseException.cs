using System;

namespace ZenlaNia.Garvetro
{
	public enum DbServerLicenseExceptionCode
	{
		LicensedFromAnotherDbServer
	}

	/// <summary>A DbServer project cannot be opened under the DbServer licence in force.</summary>
	public class DbServerLicenseException : Exception
	{
		public DbServerLicenseException(string message, Exception innerException, DbServerLicenseExceptionCode code)
			: base(message, innerException)
		{
			Code = code;
		}

		public DbServerLicenseExceptionCode Code { get; }
	}
}
