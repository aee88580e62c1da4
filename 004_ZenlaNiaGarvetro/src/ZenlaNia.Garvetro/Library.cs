using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using ZenlaNia.Collections;
using ZenlaNia.Garvetro.Metadata;

namespace ZenlaNia.Garvetro
{
	/// <summary>A library where locations of references are held.</summary>
	[DataContract]
	public sealed partial class Library : GarvetroKeyedEntity, IComparable, IComparable<Library>, INotifyPropertyChanged<Library>, IResortAfterItemChange<Library>
	{
		internal LibraryData _valueData;

		[field: NonSerialized]
		public event PropertyChangedEventHandler<Library> PropertyChanged;

		[field: NonSerialized]
		event EventHandler _entityPropertyChanged;

		#region Constructors

		public Library(Project project) : base(project)
		{
			_valueData = new LibraryData();
		}

		/// <summary>An entity with a known id whose values are filled in afterwards (loading; <paramref name="loadData"/> is false there).</summary>
		internal Library(Project project, Guid id, bool loadData) : base(project, id, false)
		{
			_valueData = new LibraryData();
		}

		internal Library(Project project, Library template, GarvetroEntityCloneOptions options) : base(project, template.Id, options.CreateNewId)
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
				value = LibraryPropertyDescriptor.Name.Clean(value);
				if (string.CompareOrdinal(value, _valueData.Name) == 0) return;
				var oldValue = _valueData.Name;
				_valueData.Name = value;
				OnPropertyChanged(LibraryPropertyDescriptor.Name, oldValue);
			}
		}

		public string Abbreviation
		{
			get => _valueData.Abbreviation;
			set
			{
				value = LibraryPropertyDescriptor.Abbreviation.Clean(value);
				if (string.CompareOrdinal(value, _valueData.Abbreviation) == 0) return;
				var oldValue = _valueData.Abbreviation;
				_valueData.Abbreviation = value;
				OnPropertyChanged(LibraryPropertyDescriptor.Abbreviation, oldValue);
			}
		}

		public string Notes
		{
			get => _valueData.Notes;
			set
			{
				value = LibraryPropertyDescriptor.Notes.Clean(value);
				if (string.CompareOrdinal(value, _valueData.Notes) == 0) return;
				var oldValue = _valueData.Notes;
				_valueData.Notes = value;
				OnPropertyChanged(LibraryPropertyDescriptor.Notes, oldValue);
			}
		}

		public override string Key => Name;

		public override string FullName => Name;

		public override bool IsBound => Project != null && Project.Libraries.Contains(this);

		#endregion

		public Library(Project project, string name) : this(project)
		{
			_valueData.Name = LibraryPropertyDescriptor.Name.Clean(name);
		}


		#region Methods

		public int CompareTo(Library other)
		{
			if (other == null) return -1;
			var result = string.Compare(FullName, other.FullName, StringComparison.CurrentCultureIgnoreCase);
			return result != 0 ? result : Id.CompareTo(other.Id);
		}

		int IComparable.CompareTo(object obj)
		{
			if (obj is Library other) return CompareTo(other);
			return CompareToOtherEntity(obj);
		}

		public object GetValue(LibraryPropertyId propertyId) => LibraryPropertyDescriptor.GetPropertyDescriptor(propertyId).GetValue(this);

		public void SetValue(LibraryPropertyId propertyId, object value) => LibraryPropertyDescriptor.GetPropertyDescriptor(propertyId).SetValue(this, value);

		/// <summary>Takes over the values of an edited copy; each changed property is reported.</summary>
		public void ReplaceContentByEditItem(Library editItem, out bool change)
		{
			var changes = LibraryPropertyDescriptor.GetChanges(this, editItem).Where(d => !d.IsReadOnly).ToList();
			change = changes.Any();
			foreach (var property in changes) property.SetValue(this, property.GetValue(editItem));
		}

		internal override void ReleaseEvents()
		{
			PropertyChanged = null;
			_entityPropertyChanged = null;
		}

		internal void OnPropertyChanged(LibraryPropertyDescriptor property, object oldValue, ICollectionChangedEventArgs collectionChangedTrigger = null, bool track = true)
		{
			var e = new PropertyChangedEventArgs<Library>(property, oldValue, collectionChangedTrigger, null);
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

		bool IResortAfterItemChange<Library>.SuppressResort(PropertyChangedEventArgs<Library> e)
		{
			return e.Property is LibraryPropertyDescriptor property && property.PropertyId == LibraryPropertyId.EntityLinks;
		}

		#endregion
	}

	/// <summary>The stored values of a <see cref="Library"/>.</summary>
	[Serializable]
	internal sealed class LibraryData
	{
		public string Name = string.Empty;
		public string Abbreviation = string.Empty;
		public string Notes = string.Empty;


		public LibraryData Clone() => (LibraryData)MemberwiseClone();
	}
}
