using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using ZenlaNia.Collections;
using ZenlaNia.Garvetro.Metadata;

namespace ZenlaNia.Garvetro
{
	/// <summary>A series title of a project.</summary>
	[DataContract]
	public sealed partial class SeriesTitle : GarvetroKeyedEntity, IComparable, IComparable<SeriesTitle>, INotifyPropertyChanged<SeriesTitle>, IResortAfterItemChange<SeriesTitle>
	{
		internal SeriesTitleData _valueData;

		[field: NonSerialized]
		public event PropertyChangedEventHandler<SeriesTitle> PropertyChanged;

		[field: NonSerialized]
		event EventHandler _entityPropertyChanged;

		#region Constructors

		public SeriesTitle(Project project) : base(project)
		{
			_valueData = new SeriesTitleData();
			_editors = new ParentedKeyedGarvetroEntityCollection<Person, SeriesTitle>(this, e => OnPropertyChanged(SeriesTitlePropertyDescriptor.Editors, null, e));
		}

		/// <summary>An entity with a known id whose values are filled in afterwards (loading; <paramref name="loadData"/> is false there).</summary>
		internal SeriesTitle(Project project, Guid id, bool loadData) : base(project, id, false)
		{
			_valueData = new SeriesTitleData();
			_editors = new ParentedKeyedGarvetroEntityCollection<Person, SeriesTitle>(this, e => OnPropertyChanged(SeriesTitlePropertyDescriptor.Editors, null, e));
		}

		internal SeriesTitle(Project project, SeriesTitle template, GarvetroEntityCloneOptions options) : base(project, template.Id, options.CreateNewId)
		{
			_valueData = template._valueData.Clone();
			_editors = new ParentedKeyedGarvetroEntityCollection<Person, SeriesTitle>(this, e => OnPropertyChanged(SeriesTitlePropertyDescriptor.Editors, null, e));
			_editors.AddRange(template._editors.Select(person => project.Persons.FindKey(person.Key) ?? project.Persons.Add(new Person(project, person, options))));
			if (!options.UpdateCreationAndModificationInfo) CloneCreationAndModificationInfo(template);
		}

		#endregion

		#region Properties

		public string Name
		{
			get => _valueData.Name;
			set
			{
				value = SeriesTitlePropertyDescriptor.Name.Clean(value);
				if (string.CompareOrdinal(value, _valueData.Name) == 0) return;
				var oldValue = _valueData.Name;
				_valueData.Name = value;
				OnPropertyChanged(SeriesTitlePropertyDescriptor.Name, oldValue);
			}
		}

		public string Notes
		{
			get => _valueData.Notes;
			set
			{
				value = SeriesTitlePropertyDescriptor.Notes.Clean(value);
				if (string.CompareOrdinal(value, _valueData.Notes) == 0) return;
				var oldValue = _valueData.Notes;
				_valueData.Notes = value;
				OnPropertyChanged(SeriesTitlePropertyDescriptor.Notes, oldValue);
			}
		}

		/// <summary>The series title's standard abbreviation (the table's StandardAbbreviation column).</summary>
		public string StandardAbbreviation => _valueData.StandardAbbreviation;

		public override string Key => Name;

		public override string FullName => Name;

		public override bool IsBound => Project != null && Project.SeriesTitles.Contains(this);

		#endregion

		public SeriesTitle(Project project, string name) : this(project)
		{
			_valueData.Name = SeriesTitlePropertyDescriptor.Name.Clean(name);
		}

		internal ParentedKeyedGarvetroEntityCollection<Person, SeriesTitle> _editors;

		public ParentedKeyedGarvetroEntityCollection<Person, SeriesTitle> Editors => _editors;


		#region Methods

		public int CompareTo(SeriesTitle other)
		{
			if (other == null) return -1;
			var result = string.Compare(FullName, other.FullName, StringComparison.CurrentCultureIgnoreCase);
			return result != 0 ? result : Id.CompareTo(other.Id);
		}

		int IComparable.CompareTo(object obj)
		{
			if (obj is SeriesTitle other) return CompareTo(other);
			return CompareToOtherEntity(obj);
		}

		public object GetValue(SeriesTitlePropertyId propertyId) => SeriesTitlePropertyDescriptor.GetPropertyDescriptor(propertyId).GetValue(this);

		public void SetValue(SeriesTitlePropertyId propertyId, object value) => SeriesTitlePropertyDescriptor.GetPropertyDescriptor(propertyId).SetValue(this, value);

		/// <summary>Takes over the values of an edited copy; each changed property is reported.</summary>
		public void ReplaceContentByEditItem(SeriesTitle editItem, out bool change)
		{
			var changes = SeriesTitlePropertyDescriptor.GetChanges(this, editItem).Where(d => !d.IsReadOnly).ToList();
			change = changes.Any();
			foreach (var property in changes) property.SetValue(this, property.GetValue(editItem));
		}

		internal override void ReleaseEvents()
		{
			PropertyChanged = null;
			_entityPropertyChanged = null;
		}

		internal void OnPropertyChanged(SeriesTitlePropertyDescriptor property, object oldValue, ICollectionChangedEventArgs collectionChangedTrigger = null, bool track = true)
		{
			var e = new PropertyChangedEventArgs<SeriesTitle>(property, oldValue, collectionChangedTrigger, null);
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

		bool IResortAfterItemChange<SeriesTitle>.SuppressResort(PropertyChangedEventArgs<SeriesTitle> e)
		{
			return e.Property is SeriesTitlePropertyDescriptor property && property.PropertyId == SeriesTitlePropertyId.EntityLinks;
		}

		#endregion
	}

	/// <summary>The stored values of a <see cref="SeriesTitle"/>.</summary>
	[Serializable]
	internal sealed class SeriesTitleData
	{
		public string Name = string.Empty;
		public string Notes = string.Empty;
		public string StandardAbbreviation = string.Empty;

		public SeriesTitleData Clone() => (SeriesTitleData)MemberwiseClone();
	}
}
