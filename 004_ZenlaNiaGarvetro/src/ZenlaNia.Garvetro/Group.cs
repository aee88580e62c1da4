using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using ZenlaNia.Collections;
using ZenlaNia.Garvetro.Metadata;

namespace ZenlaNia.Garvetro
{
	/// <summary>A group (label) that references and knowledge items are put in.</summary>
	[DataContract]
	public sealed partial class Group : GarvetroKeyedEntity, IComparable, IComparable<Group>, INotifyPropertyChanged<Group>, IResortAfterItemChange<Group>
	{
		internal GroupData _valueData;

		[field: NonSerialized]
		public event PropertyChangedEventHandler<Group> PropertyChanged;

		[field: NonSerialized]
		event EventHandler _entityPropertyChanged;

		#region Constructors

		public Group(Project project) : base(project)
		{
			_valueData = new GroupData();
		}

		/// <summary>An entity with a known id whose values are filled in afterwards (loading; <paramref name="loadData"/> is false there).</summary>
		internal Group(Project project, Guid id, bool loadData) : base(project, id, false)
		{
			_valueData = new GroupData();
		}

		internal Group(Project project, Group template, GarvetroEntityCloneOptions options) : base(project, template.Id, options.CreateNewId)
		{
			_valueData = template._valueData.Clone();
			if (!options.UpdateCreationAndModificationInfo) CloneCreationAndModificationInfo(template);
		}

		#endregion

		#region Properties

		public string Name
		{
			get => _valueData.Name;
			set
			{
				value = GroupPropertyDescriptor.Name.Clean(value);
				if (string.CompareOrdinal(value, _valueData.Name) == 0) return;
				var oldValue = _valueData.Name;
				_valueData.Name = value;
				OnPropertyChanged(GroupPropertyDescriptor.Name, oldValue);
			}
		}

		public string Notes
		{
			get => _valueData.Notes;
			set
			{
				value = GroupPropertyDescriptor.Notes.Clean(value);
				if (string.CompareOrdinal(value, _valueData.Notes) == 0) return;
				var oldValue = _valueData.Notes;
				_valueData.Notes = value;
				OnPropertyChanged(GroupPropertyDescriptor.Notes, oldValue);
			}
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
			set
			{
				if (_valueData.DisplayType == value) return;
				var oldValue = _valueData.DisplayType;
				_valueData.DisplayType = value;
				OnPropertyChanged(GroupPropertyDescriptor.DisplayType, oldValue);
			}
		}


		#region Methods

		public int CompareTo(Group other)
		{
			if (other == null) return -1;
			var result = string.Compare(FullName, other.FullName, StringComparison.CurrentCultureIgnoreCase);
			return result != 0 ? result : Id.CompareTo(other.Id);
		}

		int IComparable.CompareTo(object obj)
		{
			if (obj is Group other) return CompareTo(other);
			return CompareToOtherEntity(obj);
		}

		public object GetValue(GroupPropertyId propertyId) => GroupPropertyDescriptor.GetPropertyDescriptor(propertyId).GetValue(this);

		public void SetValue(GroupPropertyId propertyId, object value) => GroupPropertyDescriptor.GetPropertyDescriptor(propertyId).SetValue(this, value);

		/// <summary>Takes over the values of an edited copy; each changed property is reported.</summary>
		public void ReplaceContentByEditItem(Group editItem, out bool change)
		{
			var changes = GroupPropertyDescriptor.GetChanges(this, editItem).Where(d => !d.IsReadOnly).ToList();
			change = changes.Any();
			foreach (var property in changes) property.SetValue(this, property.GetValue(editItem));
		}

		internal override void ReleaseEvents()
		{
			PropertyChanged = null;
			_entityPropertyChanged = null;
		}

		internal void OnPropertyChanged(GroupPropertyDescriptor property, object oldValue, ICollectionChangedEventArgs collectionChangedTrigger = null, bool track = true)
		{
			var e = new PropertyChangedEventArgs<Group>(property, oldValue, collectionChangedTrigger, null);
			if (track)
			{
				UpdateModificationInfo(false);
				TrackModification(e);
			}
			if (IsPropertyChangeNotificationSuspended) return;
			// Raised on the UI thread when the change comes from another thread (as the other entities do).
			if (PropertyChanged != null) Environment.SendEvent(d => PropertyChanged?.Invoke(this, e));
			if (_entityPropertyChanged != null) Environment.SendEvent(d => _entityPropertyChanged?.Invoke(this, e));
		}

		bool IResortAfterItemChange<Group>.SuppressResort(PropertyChangedEventArgs<Group> e)
		{
			return e.Property is GroupPropertyDescriptor property && property.PropertyId == GroupPropertyId.EntityLinks;
		}

		#endregion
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
