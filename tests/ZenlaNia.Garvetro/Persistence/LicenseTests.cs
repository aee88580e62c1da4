using System;
using Xunit;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Licensing;

namespace Garvetro.Tests.Persistence
{
	/// <summary>Which licences count: the licence list the engine checks.</summary>
	public class LicenseTests
	{
		[Fact]
		public void OnlyUnexpiredServerAndConfirmedAccountLicencesAreValid()
		{
			var licenses = new LicenseCollection();
			// An expiry date of yesterday is invalid, and an unverified account licence is
			// invalid.
			licenses.AddInternal(new DbServerLicense { ExpiryDate = DateTime.Today.AddDays(-1) });
			licenses.AddInternal(new AccountLicense { AccountKey = "A", IsVerified = false });
			Assert.False(licenses.AnyValidLicense);

			// An expiry date of today still counts as valid.
			licenses.AddInternal(new DbServerLicense { ExpiryDate = DateTime.Today });
			Assert.True(licenses.HasValidLicenseOfType<DbServerLicense>());
			Assert.False(licenses.HasValidLicenseOfType<AccountLicense>());

			// Removing the server licences leaves only the unverified account licence, so the
			// count is 1 and nothing is valid.
			licenses.RemoveAllLicensesOfType<DbServerLicense>();
			Assert.Equal(1, licenses.Count);
			Assert.False(licenses.AnyValidLicense);
		}
	}
}
