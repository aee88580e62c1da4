using System;
using System.Runtime.Serialization;
using ZenlaNia.Garvetro.Metadata;

namespace ZenlaNia.Garvetro
{
	/// <summary>A group (label) that references and knowledge items are put in.</summary>
	[DataContract]
	public sealed partial class Group : GarvetroKeyedEntity<Group, GroupPropertyDescriptor, GroupPropertyId>
	{
		internal GroupData _valueData = new GroupData();

		#region Constructors

		public Group(Project project) : base(project) { }

		/// <summary>An entity with a known id whose values are filled in afterwards (loading; <paramref name="loadData"/> is false there).</summary>
		internal Group(Project project, Guid id, bool loadData) : base(project, id, false) { }

		internal Group(Project project, Group template, GarvetroEntityCloneOptions options) : base(project, template, options) => _valueData = template._valueData.Clone();

		#endregion

		#region Properties

		public string Name
		{
			get => _valueData.Name;
			set => Set(ref _valueData.Name, value, GroupPropertyDescriptor.Name);
		}

		public string Notes
		{
			get => _valueData.Notes;
			set => Set(ref _valueData.Notes, value, GroupPropertyDescriptor.Notes);
		}

		public override string Key => Name;

		public override string FullName => Name;

		public override bool IsBound => Project != null && Project.Groups.Contains(this);
		#endregion

		public Group(Project project, string name) : this(project)
		{
			_valueData.Name = GroupPropertyDescriptor.Name.Clean(name);
		}

		public GroupDisplayType DisplayType
		{
			get => _valueData.DisplayType;
			set => Set(ref _valueData.DisplayType, value, GroupPropertyDescriptor.DisplayType);
		}
	}

	/// <summary>The stored values of a <see cref="Group"/>.</summary>
	[Serializable]
	internal sealed class GroupData
	{
		public string Name = string.Empty;
		public string Notes = string.Empty;
		public GroupDisplayType DisplayType;

		public GroupData Clone() => (GroupData)MemberwiseClone();
	}
}
