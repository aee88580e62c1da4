using System;
using Xunit;
using ZenlaNia.Garvetro.Settings;

namespace Garvetro.Tests.Settings
{
	/// <summary>The DbServer's alert addresses and the stored online credentials.</summary>
	public class SettingsTests
	{
		[Fact]
		public void AlertAddressesRejectDuplicatesBeforeInvalidOnes()
		{
			var settings = new ConcurrentUsersExceededSettings();
			settings.AddMail("admin@example.org");

			// The duplicate is reported first and with its own exception type; neither failed call
			// adds an address.
			Assert.Throws<InvalidOperationException>(() => settings.AddMail("admin@example.org"));
			Assert.Throws<ArgumentException>(() => settings.AddMail("no address"));
			Assert.Single(settings.MailAddresses);
		}

		[Fact]
		public void OnlineCredentialsAreKeptEncryptedAndGivenBackPlain()
		{
			var credential = new OnlineRequestCredential();
			credential.SetCredentials("user", "secret", "group");

			credential.GetEncryptedCredentials(out string username, out string password, out string group, "account");
			Assert.NotEqual("secret", password);

			var imported = new OnlineRequestCredential();
			imported.SetEncryptedCredentials(username, password, group);
			// ApplyCredentials gives the password first, then the user name, unlike
			// SetCredentials.
			imported.ApplyCredentials(out string plainPassword, out string plainUsername, out string plainGroup);
			Assert.Equal(("user", "secret", "group"), (plainUsername, plainPassword, plainGroup));
		}
	}
}
