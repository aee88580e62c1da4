using System;

namespace ZenlaNia.Garvetro
{
	public enum ProjectMemberChangedType
	{
		Invited,
		Joined,
		ProjectRoleChanged,
		Removed
	}

	/// <summary>DesktopProjectContactCollection.ProjectMembersChanged: which member changed and how.</summary>
	public class ProjectMemberChangedEvent : EventArgs
	{
		public ProjectMemberChangedEvent(ContactInfo contact, ProjectMemberChangedType changedType)
		{
			// The contact is taken as given; the constructor does not check it for null.
			Contact = contact;
			ChangedType = changedType;
		}

		public ContactInfo Contact { get; }

		public ProjectMemberChangedType ChangedType { get; }
	}
}
