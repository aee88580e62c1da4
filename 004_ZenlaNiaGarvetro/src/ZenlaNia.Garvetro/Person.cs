using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using ZenlaNia.Collections;
using ZenlaNia.Garvetro.Metadata;

namespace ZenlaNia.Garvetro
{
	/// <summary>A person or organization (author, editor, ...) of a project.</summary>
	[DataContract]
	public sealed partial class Person : GarvetroKeyedEntity, IComparable, IComparable<Person>, INotifyPropertyChanged<Person>, IResortAfterItemChange<Person>
	{
		internal PersonData _valueData;

		[field: NonSerialized]
		public event PropertyChangedEventHandler<Person> PropertyChanged;

		[field: NonSerialized]
		event EventHandler _entityPropertyChanged;

		#region Constructors

		public Person(Project project) : base(project)
		{
			_valueData = new PersonData();
		}

		/// <summary>An entity with a known id whose values are filled in afterwards (loading; <paramref name="loadData"/> is false there).</summary>
		internal Person(Project project, Guid id, bool loadData) : base(project, id, false)
		{
			_valueData = new PersonData();
		}

		internal Person(Project project, Person template, GarvetroEntityCloneOptions options) : base(project, template.Id, options.CreateNewId)
		{
			_valueData = template._valueData.Clone();
			if (!options.UpdateCreationAndModificationInfo) CloneCreationAndModificationInfo(template);
		}

		#endregion

		#region Properties

		public string LastName
		{
			get => _valueData.LastName;
			set
			{
				value = PersonPropertyDescriptor.LastName.Clean(value);
				if (string.CompareOrdinal(value, _valueData.LastName) == 0) return;
				var oldValue = _valueData.LastName;
				_valueData.LastName = value;
				OnPropertyChanged(PersonPropertyDescriptor.LastName, oldValue);
			}
		}

		public string FirstName
		{
			get => _valueData.FirstName;
			set
			{
				value = PersonPropertyDescriptor.FirstName.Clean(value);
				if (string.CompareOrdinal(value, _valueData.FirstName) == 0) return;
				var oldValue = _valueData.FirstName;
				_valueData.FirstName = value;
				OnPropertyChanged(PersonPropertyDescriptor.FirstName, oldValue);
			}
		}

		public string MiddleName
		{
			get => _valueData.MiddleName;
			set
			{
				value = PersonPropertyDescriptor.MiddleName.Clean(value);
				if (string.CompareOrdinal(value, _valueData.MiddleName) == 0) return;
				var oldValue = _valueData.MiddleName;
				_valueData.MiddleName = value;
				OnPropertyChanged(PersonPropertyDescriptor.MiddleName, oldValue);
			}
		}

		public string Prefix
		{
			get => _valueData.Prefix;
			set
			{
				value = PersonPropertyDescriptor.Prefix.Clean(value);
				if (string.CompareOrdinal(value, _valueData.Prefix) == 0) return;
				var oldValue = _valueData.Prefix;
				_valueData.Prefix = value;
				OnPropertyChanged(PersonPropertyDescriptor.Prefix, oldValue);
			}
		}

		public string Suffix
		{
			get => _valueData.Suffix;
			set
			{
				value = PersonPropertyDescriptor.Suffix.Clean(value);
				if (string.CompareOrdinal(value, _valueData.Suffix) == 0) return;
				var oldValue = _valueData.Suffix;
				_valueData.Suffix = value;
				OnPropertyChanged(PersonPropertyDescriptor.Suffix, oldValue);
			}
		}

		public string Abbreviation
		{
			get => _valueData.Abbreviation;
			set
			{
				value = PersonPropertyDescriptor.Abbreviation.Clean(value);
				if (string.CompareOrdinal(value, _valueData.Abbreviation) == 0) return;
				var oldValue = _valueData.Abbreviation;
				_valueData.Abbreviation = value;
				OnPropertyChanged(PersonPropertyDescriptor.Abbreviation, oldValue);
			}
		}

		public string Notes
		{
			get => _valueData.Notes;
			set
			{
				value = PersonPropertyDescriptor.Notes.Clean(value);
				if (string.CompareOrdinal(value, _valueData.Notes) == 0) return;
				var oldValue = _valueData.Notes;
				_valueData.Notes = value;
				OnPropertyChanged(PersonPropertyDescriptor.Notes, oldValue);
			}
		}

		public override string Key => BuildKey(LastName, FirstName, MiddleName, Prefix, Suffix);

		public override string FullName => BuildFullName(LastName, FirstName, MiddleName, Prefix, Suffix);

		public override bool IsBound => Project != null && Project.Persons.Contains(this);

		#endregion

		public Person(Project project, string lastName) : this(project, lastName, null) { }

		public Person(Project project, string lastName, string firstName) : this(project)
		{
			_valueData.LastName = PersonPropertyDescriptor.LastName.Clean(lastName);
			_valueData.FirstName = PersonPropertyDescriptor.FirstName.Clean(firstName);
		}

		/// <summary>"Last, First Middle Prefix Suffix"; the parts present, white space normalized.</summary>
		internal static string BuildFullName(string lastName, string firstName, string middleName, string prefix, string suffix)
		{
			var given = string.Join(" ", new[] { firstName, middleName, prefix, suffix }.Where(part => !string.IsNullOrEmpty(part)));
			if (string.IsNullOrEmpty(given)) return lastName ?? string.Empty;
			if (string.IsNullOrEmpty(lastName)) return given;
			return lastName + ", " + given;
		}

		/// <summary>The key keeps the name parts apart, so "Mann, Thomas" and "Thomas Mann" (as one last name) differ.</summary>
		internal static string BuildKey(string lastName, string firstName, string middleName, string prefix, string suffix)
		{
			return string.Join("|", lastName ?? string.Empty, firstName ?? string.Empty, middleName ?? string.Empty, prefix ?? string.Empty, suffix ?? string.Empty);
		}


		#region Methods

		public int CompareTo(Person other)
		{
			if (other == null) return -1;
			var result = string.Compare(FullName, other.FullName, StringComparison.CurrentCultureIgnoreCase);
			return result != 0 ? result : Id.CompareTo(other.Id);
		}

		int IComparable.CompareTo(object obj)
		{
			if (obj is Person other) return CompareTo(other);
			return CompareToOtherEntity(obj);
		}

		public object GetValue(PersonPropertyId propertyId) => PersonPropertyDescriptor.GetPropertyDescriptor(propertyId).GetValue(this);

		public void SetValue(PersonPropertyId propertyId, object value) => PersonPropertyDescriptor.GetPropertyDescriptor(propertyId).SetValue(this, value);

		/// <summary>Takes over the values of an edited copy; each changed property is reported.</summary>
		public void ReplaceContentByEditItem(Person editItem, out bool change)
		{
			var changes = PersonPropertyDescriptor.GetChanges(this, editItem).Where(d => !d.IsReadOnly).ToList();
			change = changes.Any();
			foreach (var property in changes) property.SetValue(this, property.GetValue(editItem));
		}

		internal override void ReleaseEvents()
		{
			PropertyChanged = null;
			_entityPropertyChanged = null;
		}

		internal void OnPropertyChanged(PersonPropertyDescriptor property, object oldValue, ICollectionChangedEventArgs collectionChangedTrigger = null, bool track = true)
		{
			var e = new PropertyChangedEventArgs<Person>(property, oldValue, collectionChangedTrigger, null);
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

		bool IResortAfterItemChange<Person>.SuppressResort(PropertyChangedEventArgs<Person> e)
		{
			return e.Property is PersonPropertyDescriptor property && property.PropertyId == PersonPropertyId.EntityLinks;
		}

		#endregion
	}

	/// <summary>The stored values of a <see cref="Person"/>.</summary>
	[Serializable]
	internal sealed class PersonData
	{
		public string LastName = string.Empty;
		public string FirstName = string.Empty;
		public string MiddleName = string.Empty;
		public string Prefix = string.Empty;
		public string Suffix = string.Empty;
		public string Abbreviation = string.Empty;
		public string Notes = string.Empty;
		public bool Protected;

		public PersonData Clone() => (PersonData)MemberwiseClone();
	}
}
