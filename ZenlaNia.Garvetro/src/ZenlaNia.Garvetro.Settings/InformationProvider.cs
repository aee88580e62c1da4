using System;
using ZenlaNia.Garvetro.BackOffice;

namespace ZenlaNia.Garvetro.Settings
{
	/// <summary>
	/// The vendor behind several transformers. Online credentials of such a vendor are stored once
	/// for all of its transformers, under the vendor's id.
	/// </summary>
	public static class InformationProvider
	{
		/// <summary>A fixed id per vendor: the enum value in the first field, the rest zero.</summary>
		public static Guid GetProviderId(InformationProviderType provider) => new Guid((int)provider, 0, 0, new byte[8]);

		public static string GetProviderDisplayName(InformationProviderType provider) => provider.ToString();
	}
}
