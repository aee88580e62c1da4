using System.DirectoryServices.AccountManagement;

namespace ZenlaNia.Garvetro
{
	/// <summary>
	/// Display names of Windows (Active Directory) accounts, for the members of a DbServer project
	/// (DesktopProjectContactCollection takes it from Environment.ServiceProvider).
	/// </summary>
	public interface IUserPrincipalService
	{
		/// <summary>The display name of a login (DOMAIN\user), looked up in <paramref name="context"/> or, without one, in the domain <paramref name="domainName"/> (null: the machine's domain); null when the directory does not answer or knows no such account.</summary>
		string GetPrincipalDisplayName(string loginName, string domainName = null, PrincipalContext context = null);

		string GetPrincipalDisplayName(UserPrincipal principal);
	}

	/// <summary>Asks the domain's directory through System.DirectoryServices.AccountManagement.</summary>
	public class UserPrincipalService : IUserPrincipalService
	{
		public string GetPrincipalDisplayName(string loginName, string domainName = null, PrincipalContext context = null)
		{
			if (string.IsNullOrEmpty(loginName))
				return null;

			try
			{
				if (context != null)
					return FindDisplayName(context, loginName);

				using (var domainContext = new PrincipalContext(ContextType.Domain, domainName))
					return FindDisplayName(domainContext, loginName);
			}
			catch (PrincipalException)
			{
				// No domain to ask (e.g. a machine outside one): the callers fall back to the login name.
				return null;
			}
		}

		string FindDisplayName(PrincipalContext context, string loginName)
		{
			using (var user = UserPrincipal.FindByIdentity(context, loginName))
				return user == null ? null : GetPrincipalDisplayName(user);
		}

		public string GetPrincipalDisplayName(UserPrincipal principal)
		{
			if (principal == null)
				return null;
			return string.IsNullOrEmpty(principal.DisplayName) ? principal.SamAccountName : principal.DisplayName;
		}
	}
}
