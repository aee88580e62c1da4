using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using ZenlaNia.Collections;
using ZenlaNia.Garvetro.Metadata;

namespace ZenlaNia.Garvetro
{
	/// <summary>A mark (highlight, note) on the document of an electronic location.</summary>
	[DataContract]
	public sealed partial class Annotation : GarvetroEntity, IComparable, IComparable<Annotation>, INotifyPropertyChanged<Annotation>, IResortAfterItemChange<Annotation>
	{
		internal AnnotationData _valueData;

		[field: NonSerialized]
		public event PropertyChangedEventHandler<Annotation> PropertyChanged;

		[field: NonSerialized]
		event EventHandler _entityPropertyChanged;

		#region Constructors

		public Annotation(Project project) : base(project)
		{
			_valueData = new AnnotationData();
		}

		internal Annotation(Project project, Guid id, bool createNewId) : base(project, id, createNewId)
		{
			_valueData = new AnnotationData();
		}

		internal Annotation(Project project, Annotation template, GarvetroEntityCloneOptions options) : base(project, template.Id, options.CreateNewId)
		{
			_valueData = template._valueData.Clone();
			if (!options.UpdateCreationAndModificationInfo) CloneCreationAndModificationInfo(template);
		}

		#endregion

		#region Properties

		public string Notes
		{
			get => _valueData.Notes;
			set
			{
				value = AnnotationPropertyDescriptor.Notes.Clean(value);
				if (string.CompareOrdinal(value, _valueData.Notes) == 0) return;
				var oldValue = _valueData.Notes;
				_valueData.Notes = value;
				OnPropertyChanged(AnnotationPropertyDescriptor.Notes, oldValue);
			}
		}

		public override string FullName => Notes;

		public override bool IsBound => Project != null && Project.AllAnnotations.Contains(this);

		#endregion

		internal Location _location;

		public Annotation(Location location) : this(location.Project)
		{
			_location = location;
		}

		public Location Location => _location;

		public bool Visible
		{
			get => _valueData.Visible;
			set
			{
				if (_valueData.Visible == value) return;
				var oldValue = _valueData.Visible;
				_valueData.Visible = value;
				OnPropertyChanged(AnnotationPropertyDescriptor.Visible, oldValue);
			}
		}


		#region Methods

		public int CompareTo(Annotation other)
		{
			if (other == null) return -1;
			var result = string.Compare(FullName, other.FullName, StringComparison.CurrentCultureIgnoreCase);
			return result != 0 ? result : Id.CompareTo(other.Id);
		}

		int IComparable.CompareTo(object obj)
		{
			if (obj is Annotation other) return CompareTo(other);
			return CompareToOtherEntity(obj);
		}

		public object GetValue(AnnotationPropertyId propertyId) => AnnotationPropertyDescriptor.GetPropertyDescriptor(propertyId).GetValue(this);

		public void SetValue(AnnotationPropertyId propertyId, object value) => AnnotationPropertyDescriptor.GetPropertyDescriptor(propertyId).SetValue(this, value);

		/// <summary>Takes over the values of an edited copy; each changed property is reported.</summary>
		public void ReplaceContentByEditItem(Annotation editItem, out bool change)
		{
			var changes = AnnotationPropertyDescriptor.GetChanges(this, editItem).Where(d => !d.IsReadOnly).ToList();
			change = changes.Any();
			foreach (var property in changes) property.SetValue(this, property.GetValue(editItem));
		}

		internal override void ReleaseEvents()
		{
			PropertyChanged = null;
			_entityPropertyChanged = null;
		}

		internal void OnPropertyChanged(AnnotationPropertyDescriptor property, object oldValue, ICollectionChangedEventArgs collectionChangedTrigger = null, bool track = true)
		{
			var e = new PropertyChangedEventArgs<Annotation>(property, oldValue, collectionChangedTrigger, null);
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

		bool IResortAfterItemChange<Annotation>.SuppressResort(PropertyChangedEventArgs<Annotation> e)
		{
			return e.Property is AnnotationPropertyDescriptor property && property.PropertyId == AnnotationPropertyId.EntityLinks;
		}

		#endregion
	}

	/// <summary>The stored values of a <see cref="Annotation"/>.</summary>
	[Serializable]
	internal sealed class AnnotationData
	{
		public string Notes = string.Empty;
		public bool Visible = true;

		public AnnotationData Clone() => (AnnotationData)MemberwiseClone();
	}
}
