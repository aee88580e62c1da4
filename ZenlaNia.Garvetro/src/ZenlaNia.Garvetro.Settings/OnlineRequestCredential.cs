using System;

namespace ZenlaNia.Garvetro.Settings
{
	/// <summary>
	/// User name, password and group for an online database, stored for one transformer or for all
	/// transformers of an <see cref="InformationProvider"/> (then <see cref="Id"/> is the provider's id).
	/// The values are kept encrypted (<see cref="CryptographyHelper"/>).
	/// </summary>
	public class OnlineRequestCredential
	{
		/// <summary>Set when the credential belongs to an organisation's account licence.</summary>
		public string AccountKey { get; set; }

		public string DisplayName { get; set; }

		public Guid Id { get; set; }

		public string EncryptedGroup { get; set; }

		public string EncryptedPassword { get; set; }

		public string EncryptedUsername { get; set; }

		/// <summary>Stores plain values; they are encrypted.</summary>
		public void SetCredentials(string username, string password, string group)
		{
			SetEncryptedCredentials(CryptographyHelper.EncryptWithoutPadding(username), CryptographyHelper.EncryptWithoutPadding(password), CryptographyHelper.EncryptWithoutPadding(group));
		}

		/// <summary>Stores values that are already encrypted.</summary>
		public void SetEncryptedCredentials(string username, string password, string group)
		{
			EncryptedUsername = username;
			EncryptedPassword = password;
			EncryptedGroup = group;
		}

		/// <summary>The stored values as they are kept, encrypted, for <paramref name="accountKey"/>'s export.</summary>
		public void GetEncryptedCredentials(out string username, out string password, out string group, string accountKey)
		{
			username = EncryptedUsername;
			password = EncryptedPassword;
			group = EncryptedGroup;
		}

		/// <summary>The plain values.</summary>
		public void ApplyCredentials(out string password, out string username, out string group)
		{
			password = CryptographyHelper.DecryptWithoutPadding(EncryptedPassword);
			username = CryptographyHelper.DecryptWithoutPadding(EncryptedUsername);
			group = CryptographyHelper.DecryptWithoutPadding(EncryptedGroup);
		}
	}
}
