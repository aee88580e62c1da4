using System;

namespace ZenlaNia.Garvetro
{
	public enum ContactInfoType
	{
		Unknown,
		Desktop,
		SQLServer_SSU,
		SQLServer_AD,
		Cloud
	}

	public enum ProjectRoleType
	{
		Everyone,
		Collaborator,
		Coordinator,
		Administrator
	}

	/// <summary>A user of a project, as named in the created/modified info of its entities ("Desktop:Name" keys).</summary>
	public class ContactInfo
	{
		const char KeySeparator = ':';

		public ContactInfo(string key) : this(key, TypeOfKey(key)) { }

		public ContactInfo(string key, ContactInfoType contactInfoType)
		{
			Key = key ?? string.Empty;
			ContactInfoType = contactInfoType;
			FullName = NameOfKey(Key);
		}

		public string Key { get; }

		public ContactInfoType ContactInfoType { get; }

		public string FullName { get; set; }

		public ProjectRoleType? ProjectRoleType { get; set; }

		public bool InvitationPending { get; set; }

		/// <summary>False when another contact shows the same name.</summary>
		public bool HasUniqueName { get; set; } = true;

		/// <summary>The key of the member's role in a cloud project, as the web API sends it (ChangeProjectRoles answers per role key).</summary>
		public string ProjectRoleKey { get; set; }

		public bool IsCloudContact => ContactInfoType == ContactInfoType.Cloud;

		public bool IsSQLServerADContact => ContactInfoType == ContactInfoType.SQLServer_AD;

		public bool IsSQLServerSSUContact => ContactInfoType == ContactInfoType.SQLServer_SSU;

		public bool IsUnknown => ContactInfoType == ContactInfoType.Unknown;

		/// <summary>Sets <see cref="FullName"/> from the name part of the key.</summary>
		public void BuildFullName() => FullName = NameOfKey(Key);

		/// <summary>The key of a user: "Type:Name".</summary>
		public static string BuildKey(string name, ContactInfoType contactInfoType) => contactInfoType + KeySeparator.ToString() + (name ?? string.Empty);

		static ContactInfoType TypeOfKey(string key)
		{
			var index = key?.IndexOf(KeySeparator) ?? -1;
			if (index > 0 && Enum.TryParse(key.Substring(0, index), out ContactInfoType type)) return type;
			return ContactInfoType.Unknown;
		}

		static string NameOfKey(string key)
		{
			var index = key.IndexOf(KeySeparator);
			return index > 0 && TypeOfKey(key) != ContactInfoType.Unknown ? key.Substring(index + 1) : key;
		}

		public override string ToString() => FullName;
	}
}
