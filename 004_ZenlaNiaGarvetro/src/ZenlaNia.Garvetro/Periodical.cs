using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using ZenlaNia.Collections;
using ZenlaNia.Garvetro.Metadata;

namespace ZenlaNia.Garvetro
{
	/// <summary>A journal or newspaper of a project; periodicals with the same name but different ISSN differ.</summary>
	[DataContract]
	public sealed partial class Periodical : GarvetroKeyedEntity, IComparable, IComparable<Periodical>, INotifyPropertyChanged<Periodical>, IResortAfterItemChange<Periodical>
	{
		internal PeriodicalData _valueData;

		[field: NonSerialized]
		public event PropertyChangedEventHandler<Periodical> PropertyChanged;

		[field: NonSerialized]
		event EventHandler _entityPropertyChanged;

		#region Constructors

		public Periodical(Project project) : base(project)
		{
			_valueData = new PeriodicalData();
		}

		/// <summary>An entity with a known id whose values are filled in afterwards (loading; <paramref name="loadData"/> is false there).</summary>
		internal Periodical(Project project, Guid id, bool loadData) : base(project, id, false)
		{
			_valueData = new PeriodicalData();
		}

		internal Periodical(Project project, Periodical template, GarvetroEntityCloneOptions options) : base(project, template.Id, options.CreateNewId)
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
				value = PeriodicalPropertyDescriptor.Name.Clean(value);
				if (string.CompareOrdinal(value, _valueData.Name) == 0) return;
				var oldValue = _valueData.Name;
				_valueData.Name = value;
				OnPropertyChanged(PeriodicalPropertyDescriptor.Name, oldValue);
			}
		}

		public string Issn
		{
			get => _valueData.Issn;
			set
			{
				value = PeriodicalPropertyDescriptor.Issn.Clean(value);
				if (string.CompareOrdinal(value, _valueData.Issn) == 0) return;
				var oldValue = _valueData.Issn;
				_valueData.Issn = value;
				OnPropertyChanged(PeriodicalPropertyDescriptor.Issn, oldValue);
			}
		}

		public string StandardAbbreviation
		{
			get => _valueData.StandardAbbreviation;
			set
			{
				value = PeriodicalPropertyDescriptor.StandardAbbreviation.Clean(value);
				if (string.CompareOrdinal(value, _valueData.StandardAbbreviation) == 0) return;
				var oldValue = _valueData.StandardAbbreviation;
				_valueData.StandardAbbreviation = value;
				OnPropertyChanged(PeriodicalPropertyDescriptor.StandardAbbreviation, oldValue);
			}
		}

		public string UserAbbreviation1
		{
			get => _valueData.UserAbbreviation1;
			set
			{
				value = PeriodicalPropertyDescriptor.UserAbbreviation1.Clean(value);
				if (string.CompareOrdinal(value, _valueData.UserAbbreviation1) == 0) return;
				var oldValue = _valueData.UserAbbreviation1;
				_valueData.UserAbbreviation1 = value;
				OnPropertyChanged(PeriodicalPropertyDescriptor.UserAbbreviation1, oldValue);
			}
		}

		public string UserAbbreviation2
		{
			get => _valueData.UserAbbreviation2;
			set
			{
				value = PeriodicalPropertyDescriptor.UserAbbreviation2.Clean(value);
				if (string.CompareOrdinal(value, _valueData.UserAbbreviation2) == 0) return;
				var oldValue = _valueData.UserAbbreviation2;
				_valueData.UserAbbreviation2 = value;
				OnPropertyChanged(PeriodicalPropertyDescriptor.UserAbbreviation2, oldValue);
			}
		}

		public string Notes
		{
			get => _valueData.Notes;
			set
			{
				value = PeriodicalPropertyDescriptor.Notes.Clean(value);
				if (string.CompareOrdinal(value, _valueData.Notes) == 0) return;
				var oldValue = _valueData.Notes;
				_valueData.Notes = value;
				OnPropertyChanged(PeriodicalPropertyDescriptor.Notes, oldValue);
			}
		}

		public override string Key => string.IsNullOrEmpty(Issn) ? Name : Name + " [" + Issn + "]";

		public override string FullName => Name;

		public override bool IsBound => Project != null && Project.Periodicals.Contains(this);

		#endregion

		public Periodical(Project project, string name) : this(project)
		{
			_valueData.Name = PeriodicalPropertyDescriptor.Name.Clean(name);
		}

		/// <summary>The standard abbreviation, or the name where there is none.</summary>
		public string StandardAbbreviationAuto => string.IsNullOrEmpty(StandardAbbreviation) ? Name : StandardAbbreviation;


		#region Methods

		public int CompareTo(Periodical other)
		{
			if (other == null) return -1;
			var result = string.Compare(FullName, other.FullName, StringComparison.CurrentCultureIgnoreCase);
			return result != 0 ? result : Id.CompareTo(other.Id);
		}

		int IComparable.CompareTo(object obj)
		{
			if (obj is Periodical other) return CompareTo(other);
			return CompareToOtherEntity(obj);
		}

		public object GetValue(PeriodicalPropertyId propertyId) => PeriodicalPropertyDescriptor.GetPropertyDescriptor(propertyId).GetValue(this);

		public void SetValue(PeriodicalPropertyId propertyId, object value) => PeriodicalPropertyDescriptor.GetPropertyDescriptor(propertyId).SetValue(this, value);

		/// <summary>Takes over the values of an edited copy; each changed property is reported.</summary>
		public void ReplaceContentByEditItem(Periodical editItem, out bool change)
		{
			var changes = PeriodicalPropertyDescriptor.GetChanges(this, editItem).Where(d => !d.IsReadOnly).ToList();
			change = changes.Any();
			foreach (var property in changes) property.SetValue(this, property.GetValue(editItem));
		}

		internal override void ReleaseEvents()
		{
			PropertyChanged = null;
			_entityPropertyChanged = null;
		}

		internal void OnPropertyChanged(PeriodicalPropertyDescriptor property, object oldValue, ICollectionChangedEventArgs collectionChangedTrigger = null, bool track = true)
		{
			var e = new PropertyChangedEventArgs<Periodical>(property, oldValue, collectionChangedTrigger, null);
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

		bool IResortAfterItemChange<Periodical>.SuppressResort(PropertyChangedEventArgs<Periodical> e)
		{
			return e.Property is PeriodicalPropertyDescriptor property && property.PropertyId == PeriodicalPropertyId.EntityLinks;
		}

		#endregion
	}

	/// <summary>The stored values of a <see cref="Periodical"/>.</summary>
	[Serializable]
	internal sealed class PeriodicalData
	{
		public string Name = string.Empty;
		public string Issn = string.Empty;
		public string StandardAbbreviation = string.Empty;
		public string UserAbbreviation1 = string.Empty;
		public string UserAbbreviation2 = string.Empty;
		public string Notes = string.Empty;


		public PeriodicalData Clone() => (PeriodicalData)MemberwiseClone();
	}
}
