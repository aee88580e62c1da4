// Stand-in for Windows' System.DirectoryServices.AccountManagement (Active Directory accounts; Mono has no such
// assembly). Only the members the program calls. There is no domain here: a context for a domain cannot be
// made (PrincipalServerDownException, as on a machine outside a domain), so no account is ever found.
using System.Collections.Generic;

namespace System.DirectoryServices.AccountManagement
{
	public enum ContextType
	{
		Machine,
		Domain,
		ApplicationDirectory
	}

	public class PrincipalException : SystemException
	{
		public PrincipalException(string message) : base(message) { }
	}

	public class PrincipalServerDownException : PrincipalException
	{
		public PrincipalServerDownException(string message) : base(message) { }
	}

	public class PrincipalContext : IDisposable
	{
		public PrincipalContext(ContextType contextType) : this(contextType, null) { }

		/// <exception cref="PrincipalServerDownException">Always: no directory server can be reached.</exception>
		public PrincipalContext(ContextType contextType, string name)
		{
			throw new PrincipalServerDownException("The server could not be contacted: " + (name ?? contextType.ToString()) + ".");
		}

		public void Dispose() { }
	}

	public abstract class Principal : IDisposable
	{
		public string DisplayName { get; set; }

		public string SamAccountName { get; set; }

		public void Dispose() { }
	}

	public class UserPrincipal : Principal
	{
		public bool? Enabled { get; set; }

		public static UserPrincipal FindByIdentity(PrincipalContext context, string identityValue) => null;
	}

	public class GroupPrincipal : Principal
	{
		public static GroupPrincipal FindByIdentity(PrincipalContext context, string identityValue) => null;

		public IEnumerable<Principal> GetMembers(bool recursive) => new Principal[0];
	}
}
