namespace ZenlaNia.Garvetro.Shared.Connect.SignalR
{
	/// <summary>
	/// The labels of the cloud hub's messages. Every push arrives through the hub method
	/// <see cref="Send"/> with one of the other names as its label.
	/// </summary>
	public enum SignalREvent
	{
		Send,
		BroadcastSettingChange,
		ConvertToUtc,
		OnlineUsersChanged,
		ProjectDeleted,
		ProjectMemberAdded,
		ProjectMemberInvited,
		ProjectMemberRemoved,
		ProjectRoleChanged,
		ReceivedChatMessage,
		ToggleProjectSaveEnabledDisabled,
		UpdateLocalRepository,
		UpdateProjectUsers
	}
}
