using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using ZenlaNia.Collections;
using ZenlaNia.Garvetro.Metadata;

namespace ZenlaNia.Garvetro
{
	/// <summary>A publisher of a project.</summary>
	[DataContract]
	public sealed partial class Publisher : GarvetroKeyedEntity, IComparable, IComparable<Publisher>, INotifyPropertyChanged<Publisher>, IResortAfterItemChange<Publisher>
	{
		internal PublisherData _valueData;

		[field: NonSerialized]
		public event PropertyChangedEventHandler<Publisher> PropertyChanged;

		[field: NonSerialized]
		event EventHandler _entityPropertyChanged;

		#region Constructors

		public Publisher(Project project) : base(project)
		{
			_valueData = new PublisherData();
		}

		/// <summary>An entity with a known id whose values are filled in afterwards (loading; <paramref name="loadData"/> is false there).</summary>
		internal Publisher(Project project, Guid id, bool loadData) : base(project, id, false)
		{
			_valueData = new PublisherData();
		}

		internal Publisher(Project project, Publisher template, GarvetroEntityCloneOptions options) : base(project, template.Id, options.CreateNewId)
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
				value = PublisherPropertyDescriptor.Name.Clean(value);
				if (string.CompareOrdinal(value, _valueData.Name) == 0) return;
				var oldValue = _valueData.Name;
				_valueData.Name = value;
				OnPropertyChanged(PublisherPropertyDescriptor.Name, oldValue);
			}
		}

		public string Notes
		{
			get => _valueData.Notes;
			set
			{
				value = PublisherPropertyDescriptor.Notes.Clean(value);
				if (string.CompareOrdinal(value, _valueData.Notes) == 0) return;
				var oldValue = _valueData.Notes;
				_valueData.Notes = value;
				OnPropertyChanged(PublisherPropertyDescriptor.Notes, oldValue);
			}
		}

		public override string Key => Name;

		public override string FullName => Name;

		public override bool IsBound => Project != null && Project.Publishers.Contains(this);

		#endregion

		public Publisher(Project project, string name) : this(project)
		{
			_valueData.Name = PublisherPropertyDescriptor.Name.Clean(name);
		}


		#region Methods

		public int CompareTo(Publisher other)
		{
			if (other == null) return -1;
			var result = string.Compare(FullName, other.FullName, StringComparison.CurrentCultureIgnoreCase);
			return result != 0 ? result : Id.CompareTo(other.Id);
		}

		int IComparable.CompareTo(object obj)
		{
			if (obj is Publisher other) return CompareTo(other);
			return CompareToOtherEntity(obj);
		}

		public object GetValue(PublisherPropertyId propertyId) => PublisherPropertyDescriptor.GetPropertyDescriptor(propertyId).GetValue(this);

		public void SetValue(PublisherPropertyId propertyId, object value) => PublisherPropertyDescriptor.GetPropertyDescriptor(propertyId).SetValue(this, value);

		/// <summary>Takes over the values of an edited copy; each changed property is reported.</summary>
		public void ReplaceContentByEditItem(Publisher editItem, out bool change)
		{
			var changes = PublisherPropertyDescriptor.GetChanges(this, editItem).Where(d => !d.IsReadOnly).ToList();
			change = changes.Any();
			foreach (var property in changes) property.SetValue(this, property.GetValue(editItem));
		}

		internal override void ReleaseEvents()
		{
			PropertyChanged = null;
			_entityPropertyChanged = null;
		}

		internal void OnPropertyChanged(PublisherPropertyDescriptor property, object oldValue, ICollectionChangedEventArgs collectionChangedTrigger = null, bool track = true)
		{
			var e = new PropertyChangedEventArgs<Publisher>(property, oldValue, collectionChangedTrigger, null);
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

		bool IResortAfterItemChange<Publisher>.SuppressResort(PropertyChangedEventArgs<Publisher> e)
		{
			return e.Property is PublisherPropertyDescriptor property && property.PropertyId == PublisherPropertyId.EntityLinks;
		}

		#endregion
	}

	/// <summary>The stored values of a <see cref="Publisher"/>.</summary>
	[Serializable]
	internal sealed class PublisherData
	{
		public string Name = string.Empty;
		public string Notes = string.Empty;


		public PublisherData Clone() => (PublisherData)MemberwiseClone();
	}
}
