using System;

namespace ZenlaNia.Garvetro.Licensing
{
	/// <summary>A licence the program found for its user: of the user's account or of the DB server.</summary>
	public abstract class GarvetroLicense
	{
		/// <summary>Gets whether the licence allows its use now.</summary>
		public abstract bool IsValid { get; }
	}

	/// <summary>A licence that comes with the user's Garvetro account.</summary>
	public class AccountLicense : GarvetroLicense
	{
		/// <summary>The key of the account the licence belongs to.</summary>
		public string AccountKey { get; internal set; }

		/// <summary>The licence server has confirmed the licence.</summary>
		public bool IsVerified { get; internal set; }

		public DateTime? ExpiryDate { get; internal set; }

		/// <summary>Confirmed, and not expired.</summary>
		public override bool IsValid => IsVerified && (ExpiryDate == null || ExpiryDate.Value.Date >= DateTime.Today);
	}
}
