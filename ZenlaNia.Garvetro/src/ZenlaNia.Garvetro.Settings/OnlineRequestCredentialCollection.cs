using System;
using System.Collections.Generic;
using System.Linq;
using ZenlaNia.Garvetro.BackOffice;
using ZenlaNia.Garvetro.DataExchange;
using ZenlaNia.Garvetro.Licensing;

namespace ZenlaNia.Garvetro.Settings
{
	/// <summary>The stored online credentials; one per id.</summary>
	public class OnlineRequestCredentialCollection : List<OnlineRequestCredential>
	{
		public OnlineRequestCredential this[Guid id] => this.FirstOrDefault(i => i.Id == id);

		/// <summary>The credential of the transformer's provider if there is one, else the transformer's own.</summary>
		public OnlineRequestCredential this[Transformer transformer]
		{
			get
			{
				if (transformer == null) return null;
				return (Contains(transformer.Provider) ? this[InformationProvider.GetProviderId(transformer.Provider)] : null) ?? this[transformer.Id];
			}
		}

		public bool Contains(InformationProviderType provider) => provider != InformationProviderType.None && this[InformationProvider.GetProviderId(provider)] != null;

		public bool Contains(Transformer transformer) => transformer != null && this[transformer.Id] != null;

		/// <summary>Adds the credential; one stored under the same id is replaced.</summary>
		public new void Add(OnlineRequestCredential credential)
		{
			RemoveAll(i => i.Id == credential.Id);
			base.Add(credential);
		}

		/// <summary>
		/// Removes the credentials bound to an account key that no account or DbServer licence
		/// carries any longer.
		/// </summary>
		public void Validate()
		{
			RemoveAll(orc => !string.IsNullOrEmpty(orc.AccountKey) && !GarvetroEngine.LicenseManager.Licenses.Any(i => (i is AccountLicense && ((AccountLicense)i).AccountKey == orc.AccountKey) || (i is DbServerLicense && ((DbServerLicense)i).RequestKey == orc.AccountKey)));
		}
	}
}
