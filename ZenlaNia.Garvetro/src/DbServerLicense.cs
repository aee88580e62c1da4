using ZenlaNia.Garvetro;
using ZenlaNia.Resources;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace ZenlaNia.Garvetro
{
	/// <summary>
	/// Licence details of a database server, shown as display text via ToString.
	/// </summary>
	public class DbServerLicense : Licensing.GarvetroLicense
	{
		/// <summary>Not expired.</summary>
		public override bool IsValid => ExpiryDate == null || ExpiryDate.Value.Date >= DateTime.Today;

		public bool AllowUnlimitedReaders { get; internal set; }

		public int ConcurrentCount { get; internal set; }

		public string Description { get; internal set; }

		public DateTime? ExpiryDate { get; internal set; }

		public Guid Id { get; internal set; }

		/// <summary>The key under which the server's licence requests its online credentials.</summary>
		public string RequestKey { get; internal set; }

		public string Organization { get; internal set; }

		public int PerSeatCount { get; set; }

		public Version Version { get; internal set; }

		/// <summary>
		/// The server's licence, compiled from its licence rows and confirmed by the licence service. No licence service is
		/// reachable here (see <see cref="Licensing.LicenseManager"/>), so no licence is confirmed: the request is refused.
		/// </summary>
		public static Task<DbServerLicense> GetCompiledLicenseAsync(string connectionString, CancellationToken cancellationToken)
		{
			cancellationToken.ThrowIfCancellationRequested();
			return Task.FromException<DbServerLicense>(new UnauthorizedAccessException("The DB server's licence could not be confirmed: the licence service cannot be reached."));
		}

		public override string ToString()
		{
			// Zero concurrent and zero per-seat licences are described as the free edition,
			// whatever the other properties hold.
			if (ConcurrentCount == 0 && PerSeatCount == 0)
				return Strings.GarvetroFree;
			return StringUtility.FormatSmart(AllowUnlimitedReaders ? Strings.DbServerLicenseWithUnlimitedReaders : Strings.DbServerLicense, Organization, PerSeatCount, ConcurrentCount);
		}
	}
}
