using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using ZenlaNia.Collections;
using ZenlaNia.Garvetro.Metadata;

namespace ZenlaNia.Garvetro
{
	/// <summary>A keyword of a project.</summary>
	[DataContract]
	public sealed partial class Keyword : GarvetroKeyedEntity, IComparable, IComparable<Keyword>, INotifyPropertyChanged<Keyword>, IResortAfterItemChange<Keyword>
	{
		internal KeywordData _valueData;

		[field: NonSerialized]
		public event PropertyChangedEventHandler<Keyword> PropertyChanged;

		[field: NonSerialized]
		event EventHandler _entityPropertyChanged;

		#region Constructors

		public Keyword(Project project) : base(project)
		{
			_valueData = new KeywordData();
		}

		/// <summary>An entity with a known id whose values are filled in afterwards (loading; <paramref name="loadData"/> is false there).</summary>
		internal Keyword(Project project, Guid id, bool loadData) : base(project, id, false)
		{
			_valueData = new KeywordData();
		}

		internal Keyword(Project project, Keyword template, GarvetroEntityCloneOptions options) : base(project, template.Id, options.CreateNewId)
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
				value = KeywordPropertyDescriptor.Name.Clean(value);
				if (string.CompareOrdinal(value, _valueData.Name) == 0) return;
				var oldValue = _valueData.Name;
				_valueData.Name = value;
				OnPropertyChanged(KeywordPropertyDescriptor.Name, oldValue);
			}
		}

		public string Notes
		{
			get => _valueData.Notes;
			set
			{
				value = KeywordPropertyDescriptor.Notes.Clean(value);
				if (string.CompareOrdinal(value, _valueData.Notes) == 0) return;
				var oldValue = _valueData.Notes;
				_valueData.Notes = value;
				OnPropertyChanged(KeywordPropertyDescriptor.Notes, oldValue);
			}
		}

		public override string Key => Name;

		public override string FullName => Name;

		public override bool IsBound => Project != null && Project.Keywords.Contains(this);

		#endregion

		public Keyword(Project project, string name) : this(project)
		{
			_valueData.Name = KeywordPropertyDescriptor.Name.Clean(name);
		}

		/// <summary>The knowledge items that carry this keyword.</summary>
		public IEnumerable<KnowledgeItem> KnowledgeItems => Project == null ? Enumerable.Empty<KnowledgeItem>() : Project.AllKnowledgeItems.Where(item => item.Keywords.Contains(this));

		/// <summary>The knowledge items that carry this keyword in their order there, as the save stores them.</summary>
		internal IEnumerable<KnowledgeItem> _knowledgeItems => KnowledgeItems;


		#region Methods

		public int CompareTo(Keyword other)
		{
			if (other == null) return -1;
			var result = string.Compare(FullName, other.FullName, StringComparison.CurrentCultureIgnoreCase);
			return result != 0 ? result : Id.CompareTo(other.Id);
		}

		int IComparable.CompareTo(object obj)
		{
			if (obj is Keyword other) return CompareTo(other);
			return CompareToOtherEntity(obj);
		}

		public object GetValue(KeywordPropertyId propertyId) => KeywordPropertyDescriptor.GetPropertyDescriptor(propertyId).GetValue(this);

		public void SetValue(KeywordPropertyId propertyId, object value) => KeywordPropertyDescriptor.GetPropertyDescriptor(propertyId).SetValue(this, value);

		/// <summary>Takes over the values of an edited copy; each changed property is reported.</summary>
		public void ReplaceContentByEditItem(Keyword editItem, out bool change)
		{
			var changes = KeywordPropertyDescriptor.GetChanges(this, editItem).Where(d => !d.IsReadOnly).ToList();
			change = changes.Any();
			foreach (var property in changes) property.SetValue(this, property.GetValue(editItem));
		}

		internal override void ReleaseEvents()
		{
			PropertyChanged = null;
			_entityPropertyChanged = null;
		}

		internal void OnPropertyChanged(KeywordPropertyDescriptor property, object oldValue, ICollectionChangedEventArgs collectionChangedTrigger = null, bool track = true)
		{
			var e = new PropertyChangedEventArgs<Keyword>(property, oldValue, collectionChangedTrigger, null);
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

		bool IResortAfterItemChange<Keyword>.SuppressResort(PropertyChangedEventArgs<Keyword> e)
		{
			return e.Property is KeywordPropertyDescriptor property && property.PropertyId == KeywordPropertyId.EntityLinks;
		}

		#endregion
	}

	/// <summary>The stored values of a <see cref="Keyword"/>.</summary>
	[Serializable]
	internal sealed class KeywordData
	{
		public string Name = string.Empty;
		public string Notes = string.Empty;


		public KeywordData Clone() => (KeywordData)MemberwiseClone();
	}
}
