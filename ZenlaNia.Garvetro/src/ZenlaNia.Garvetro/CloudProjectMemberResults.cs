namespace ZenlaNia.Garvetro
{
	/// <summary>The web API's answer per contact to RemoveUsersFromProject; only Success removes the member locally.</summary>
	public enum RemoveUserFromProjectResult
	{
		Success,
		Failed
	}

	/// <summary>The web API's answer per project role key to ChangeProjectRoles (traced as it comes).</summary>
	public enum ChangeProjectRoleResult
	{
		Success,
		Failed
	}

	public enum InviteUserToProjectResult
	{
		Success,
		Failed
	}

	/// <summary>The web API's answer per address to InviteUsersToProject and ResendProjectInvitationEMails: the contact and how it went.</summary>
	public class InviteUserToProjectInfo
	{
		public string ContactKey { get; set; }

		public InviteUserToProjectResult Result { get; set; }
	}
}
