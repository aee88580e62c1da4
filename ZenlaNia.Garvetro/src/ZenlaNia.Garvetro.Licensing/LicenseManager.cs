using System;
using System.Data.Common;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ZenlaNia.ApplicationInsights;

namespace ZenlaNia.Garvetro.Licensing
{
	/// <summary>What collecting licences covers.</summary>
	public enum LicenseCollectionType
	{
		/// <summary>The account's and the DB server's licences (at the engine's start).</summary>
		Batch,
		/// <summary>The licences of the signed-in account.</summary>
		Account,
		/// <summary>The licences of the DB server (after its connection changed).</summary>
		DbServer
	}

	/// <summary>
	/// The licences the user has: those of the signed-in account and those of the DB server, and
	/// what they allow on a DB-server project. Licences are confirmed by the licence service; no such
	/// service is reachable here, so none is confirmed: no licence is found, and a DB-server project
	/// is opened for reading only.
	/// </summary>
	public class LicenseManager
	{
		Task _accountLicenseCollectionTask;

		public LicenseCollection Licenses { get; } = new LicenseCollection();

		/// <summary>The support key the user entered (general settings).</summary>
		public static string SupportKey { get; set; }

		/// <summary>The DB server whose licences are collected.</summary>
		public string DbServerConnectionString { get; set; }

		public Task DbServerLicenseCollectionTask { get; private set; }

		public bool IsAccountLicenseCollectionFinished => _accountLicenseCollectionTask != null && _accountLicenseCollectionTask.IsCompleted;

		/// <summary>Completes when every collection started so far has completed.</summary>
		public Task WhenAllLicenseTasks => Task.WhenAll(new[] { _accountLicenseCollectionTask, DbServerLicenseCollectionTask }.Where(task => task != null));

		public void StartCollectingLicenses(LicenseCollectionType collectionType)
		{
			if (collectionType != LicenseCollectionType.DbServer)
				_accountLicenseCollectionTask = CollectAccountLicensesAsync();

			if (collectionType != LicenseCollectionType.Account && !string.IsNullOrEmpty(DbServerConnectionString))
				DbServerLicenseCollectionTask = CollectDbServerLicensesAsync();
		}

		/// <summary>The account's licences come from the licence service with the signed-in account; none is confirmed here.</summary>
		Task CollectAccountLicensesAsync()
		{
			Licenses.RemoveAllLicensesOfType<AccountLicense>();
			if (!GarvetroAccount.IsLoggedIn) return Task.CompletedTask;

			Telemetry.TrackTrace("Account licences not confirmed: no licence service", SeverityLevel.Warning);
			return Task.CompletedTask;
		}

		/// <summary>The DB server's licences are confirmed by the licence service; none is confirmed here.</summary>
		Task CollectDbServerLicensesAsync()
		{
			Licenses.RemoveAllLicensesOfType<DbServerLicense>();
			Telemetry.TrackTrace("DB server licences not confirmed: no licence service", SeverityLevel.Warning);
			return Task.CompletedTask;
		}

		/// <summary>
		/// What the licences allow on the DB-server project of <paramref name="configuration"/>:
		/// writing with a valid DB-server licence, reading otherwise (unless licences are ignored
		/// for the project).
		/// </summary>
		public Task SetLicensePermissionAsync(DesktopProjectConfiguration configuration, CancellationToken cancellationToken, DbConnection connection)
		{
			cancellationToken.ThrowIfCancellationRequested();
			var permissions = configuration.Permissions;

			if (permissions.IgnoreLicense || Licenses.HasValidLicenseOfType<DbServerLicense>())
				permissions.LicensePermission = LicensePermission.Write;
			else
				permissions.LicensePermission = LicensePermission.Read;

			return Task.CompletedTask;
		}
	}
}
