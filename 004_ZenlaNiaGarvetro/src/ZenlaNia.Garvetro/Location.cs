using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using ZenlaNia.Collections;
using ZenlaNia.Garvetro.Metadata;

namespace ZenlaNia.Garvetro
{
	/// <summary>Where a reference can be found: a library (with call number) or an electronic address.</summary>
	[DataContract]
	public sealed partial class Location : GarvetroEntity, IHasLinkedResource, IComparable, IComparable<Location>, INotifyPropertyChanged<Location>, IResortAfterItemChange<Location>
	{
		internal LocationData _valueData;

		[field: NonSerialized]
		public event PropertyChangedEventHandler<Location> PropertyChanged;

		[field: NonSerialized]
		event EventHandler _entityPropertyChanged;

		#region Constructors

		public Location(Project project) : base(project)
		{
			_valueData = new LocationData();
			_annotations = new LocationAnnotationCollection(this);
		}

		internal Location(Project project, Guid id, bool createNewId) : base(project, id, createNewId)
		{
			_valueData = new LocationData();
			_annotations = new LocationAnnotationCollection(this);
		}

		internal Location(Project project, Location template, GarvetroEntityCloneOptions options) : base(project, template.Id, options.CreateNewId)
		{
			_valueData = template._valueData.Clone();
			_valueData.Address = template._valueData.Address?.CloneFor(options.LinkedResourceCloneOption);
			_annotations = new LocationAnnotationCollection(this);
			_library = template._library == null ? null : (Library)ClonePool.Instance.Clone(template._library, project, options, true);
			if (!options.UpdateCreationAndModificationInfo) CloneCreationAndModificationInfo(template);
		}

		#endregion

		#region Properties

		public string CallNumber
		{
			get => _valueData.CallNumber;
			set
			{
				value = LocationPropertyDescriptor.CallNumber.Clean(value);
				if (string.CompareOrdinal(value, _valueData.CallNumber) == 0) return;
				var oldValue = _valueData.CallNumber;
				_valueData.CallNumber = value;
				OnPropertyChanged(LocationPropertyDescriptor.CallNumber, oldValue);
			}
		}

		public string Notes
		{
			get => _valueData.Notes;
			set
			{
				value = LocationPropertyDescriptor.Notes.Clean(value);
				if (string.CompareOrdinal(value, _valueData.Notes) == 0) return;
				var oldValue = _valueData.Notes;
				_valueData.Notes = value;
				OnPropertyChanged(LocationPropertyDescriptor.Notes, oldValue);
			}
		}

		public override string FullName => LinkedResource.IsNullOrEmpty(Address) ? (Library == null ? CallNumber : (Library.FullName + " " + CallNumber).Trim()) : Address.ToString();

		public override bool IsBound => Project != null && Project.AllLocations.Contains(this);

		#endregion

		internal Reference _reference;
		internal Library _library;
		internal LocationAnnotationCollection _annotations;

		/// <summary>A location of <paramref name="reference"/> (added to it when added to its <see cref="Reference.Locations"/>).</summary>
		public Location(Reference reference, LocationType locationType, string address, string callNumber) : this(reference.Project)
		{
			_reference = reference;
			_valueData.LocationType = locationType;
			_valueData.Address = address;
			_valueData.CallNumber = LocationPropertyDescriptor.CallNumber.Clean(callNumber);
		}

		public Reference Reference => _reference;

		public LocationAnnotationCollection Annotations => _annotations;

		public LocationType LocationType
		{
			get => _valueData.LocationType;
			set
			{
				if (_valueData.LocationType == value) return;
				var oldValue = _valueData.LocationType;
				_valueData.LocationType = value;
				OnPropertyChanged(LocationPropertyDescriptor.LocationType, oldValue);
			}
		}

		/// <summary>The file or web address of an electronic location.</summary>
		public LinkedResource Address
		{
			get => LinkedResource.WithParent(_valueData.Address, this);
			set
			{
				if (_valueData.Address == value) return;
				var oldValue = _valueData.Address;
				_valueData.Address = value;
				OnPropertyChanged(LocationPropertyDescriptor.Address, oldValue);
			}
		}

		public Library Library
		{
			get => _library;
			set
			{
				if (ReferenceEquals(_library, value)) return;
				if (value != null && !ReferenceEquals(value.Project, Project)) throw new ArgumentException("The library belongs to another project.", nameof(value));
				if (value != null && !value.IsBound) Project.AddKeyedEntity(value);
				var oldValue = _library;
				_library = value;
				OnPropertyChanged(LocationPropertyDescriptor.Library, oldValue);
			}
		}


		#region Methods

		public int CompareTo(Location other)
		{
			if (other == null) return -1;
			var result = string.Compare(FullName, other.FullName, StringComparison.CurrentCultureIgnoreCase);
			return result != 0 ? result : Id.CompareTo(other.Id);
		}

		int IComparable.CompareTo(object obj)
		{
			if (obj is Location other) return CompareTo(other);
			return CompareToOtherEntity(obj);
		}

		public object GetValue(LocationPropertyId propertyId) => LocationPropertyDescriptor.GetPropertyDescriptor(propertyId).GetValue(this);

		public void SetValue(LocationPropertyId propertyId, object value) => LocationPropertyDescriptor.GetPropertyDescriptor(propertyId).SetValue(this, value);

		/// <summary>Takes over the values of an edited copy; each changed property is reported.</summary>
		public void ReplaceContentByEditItem(Location editItem, out bool change)
		{
			var changes = LocationPropertyDescriptor.GetChanges(this, editItem).Where(d => !d.IsReadOnly).ToList();
			change = changes.Any();
			foreach (var property in changes) property.SetValue(this, property.GetValue(editItem));
		}

		internal override void ReleaseEvents()
		{
			PropertyChanged = null;
			_entityPropertyChanged = null;
		}

		internal void OnPropertyChanged(LocationPropertyDescriptor property, object oldValue, ICollectionChangedEventArgs collectionChangedTrigger = null, bool track = true)
		{
			var e = new PropertyChangedEventArgs<Location>(property, oldValue, collectionChangedTrigger, null);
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

		bool IResortAfterItemChange<Location>.SuppressResort(PropertyChangedEventArgs<Location> e)
		{
			return e.Property is LocationPropertyDescriptor property && property.PropertyId == LocationPropertyId.EntityLinks;
		}

		#endregion
	}

	/// <summary>The stored values of a <see cref="Location"/>.</summary>
	[Serializable]
	internal sealed class LocationData
	{
		public string CallNumber = string.Empty;
		public string Notes = string.Empty;
		public LocationType LocationType;
		public LinkedResource Address;

		public LocationData Clone() => (LocationData)MemberwiseClone();
	}
}
