using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using ZenlaNia.Collections;
using ZenlaNia.Garvetro.Metadata;
using ZenlaNia.Garvetro.Persistence;

namespace ZenlaNia.Garvetro
{
	public abstract partial class GarvetroEntity
	{
		/// <summary>Orders by full name (ignoring case), then by id; null comes first.</summary>
		internal int CompareByFullName(GarvetroEntity other)
		{
			if (other == null) return -1;
			var result = string.Compare(FullName, other.FullName, StringComparison.CurrentCultureIgnoreCase);
			return result != 0 ? result : Id.CompareTo(other.Id);
		}

		/// <summary>Stores <paramref name="value"/> in <paramref name="field"/> unless they are equal (texts ordinally); true if it stored it.</summary>
		internal static bool Change<T>(ref T field, T value, out T oldValue)
		{
			oldValue = field;
			if (EqualityComparer<T>.Default.Equals(field, value)) return false;
			field = value;
			return true;
		}

		/// <summary>Stamps and records a change (unless <paramref name="track"/> is false); false while change events are suspended.</summary>
		internal bool TrackChange(IPropertyChangedEventArgs e, bool track)
		{
			if (track)
			{
				UpdateModificationInfo(false);
				TrackModification(e);
			}
			return !IsPropertyChangeNotificationSuspended;
		}
	}

	/// <summary>
	/// The members that every entity described by its own property descriptors shares (<typeparamref name="TDescriptor"/>,
	/// one per member of <typeparamref name="TId"/>): typed change events, order, values by property id, taking over an
	/// edited copy or another user's values. <see cref="GarvetroKeyedEntity{TEntity, TDescriptor, TId}"/> is its keyed twin (a class
	/// of its own, since keyed entities must derive from <see cref="GarvetroKeyedEntity"/>, which CloneSet and DatabaseTool require
	/// and Category must not); both hand the work to <see cref="GarvetroPropertyDescriptor{TEntity, TId}"/> and GarvetroEntity.
	/// </summary>
	[DataContract]
	public abstract class GarvetroEntity<TEntity, TDescriptor, TId> : GarvetroEntity, IGarvetroEntity<TEntity>
		where TEntity : GarvetroEntity<TEntity, TDescriptor, TId>
		where TDescriptor : GarvetroPropertyDescriptor<TEntity, TId>
		where TId : struct, Enum
	{
		// The descriptors register when their class is first used; the entity's members find them by id.
		static GarvetroEntity() => RuntimeHelpers.RunClassConstructor(typeof(TDescriptor).TypeHandle);

		[field: NonSerialized]
		public event PropertyChangedEventHandler<TEntity> PropertyChanged;

		[field: NonSerialized]
		event EventHandler _entityPropertyChanged;

		protected GarvetroEntity(Project project) : base(project) { }

		protected GarvetroEntity(Project project, Guid id, bool createNewId) : base(project, id, createNewId) { }

		protected GarvetroEntity(Project project, TEntity template, GarvetroEntityCloneOptions options) : base(project, template, options) { }

		event EventHandler IGarvetroEntity.PropertyChanged { add => _entityPropertyChanged += value; remove => _entityPropertyChanged -= value; }

		void IGarvetroEntity.EntityLinkChanged(EntityLink entityLink, CollectionChangedEventArgs<EntityLink> trigger) => OnPropertyChanged((TDescriptor)GarvetroPropertyDescriptor<TEntity, TId>.Get(nameof(EntityLinks)), null, trigger, false);

		public virtual int CompareTo(TEntity other) => CompareByFullName(other);

		int IComparable.CompareTo(object obj) => obj is TEntity other ? CompareTo(other) : CompareToOtherEntity(obj);

		public object GetValue(TId propertyId) => GarvetroPropertyDescriptor<TEntity, TId>.Get(propertyId).GetValue((TEntity)this);

		public void SetValue(TId propertyId, object value) => GarvetroPropertyDescriptor<TEntity, TId>.Get(propertyId).SetValue((TEntity)this, value);

		/// <summary>Takes over the values of an edited copy; each changed property is reported.</summary>
		public void ReplaceContentByEditItem(TEntity editItem, out bool change) => GarvetroPropertyDescriptor<TEntity, TId>.ReplaceContent((TEntity)this, editItem, out change);

		/// <summary>Takes over the values that another user saved (multi-user projects).</summary>
		internal void UpdateMultiUserChanges(IEnumerable<PropertyValuePair<TEntity>> propertyValues) => GarvetroPropertyDescriptor<TEntity, TId>.UpdateMultiUserChanges((TEntity)this, propertyValues);

		/// <summary>Tells for each value of another user whether taking it over would change this entity.</summary>
		internal IEnumerable<(PropertyValuePair<TEntity> Pair, bool Result)> WillUpdateMultiUserChanges(IEnumerable<PropertyValuePair<TEntity>> propertyValues) => GarvetroPropertyDescriptor<TEntity, TId>.WillUpdateMultiUserChanges((TEntity)this, propertyValues);

		internal override void ReleaseEvents()
		{
			PropertyChanged = null;
			_entityPropertyChanged = null;
		}

		/// <summary>Sets a stored value (a text cleaned first) and reports the change.</summary>
		internal void Set<T>(ref T field, T value, TDescriptor property)
		{
			if (typeof(T) == typeof(string)) value = (T)(object)property.Clean((string)(object)value);
			if (Change(ref field, value, out var oldValue)) OnPropertyChanged(property, oldValue);
		}

		internal void OnPropertyChanged(TDescriptor property, object oldValue, ICollectionChangedEventArgs collectionChangedTrigger = null, bool track = true)
		{
			var e = new PropertyChangedEventArgs<TEntity>(property, oldValue, collectionChangedTrigger, null);
			if (!TrackChange(e, track)) return;
			// Raised on the UI thread when the change comes from another thread.
			if (PropertyChanged != null) Environment.SendEvent(d => PropertyChanged?.Invoke((TEntity)this, e));
			if (_entityPropertyChanged != null) Environment.SendEvent(d => _entityPropertyChanged?.Invoke(this, e));
		}

		bool IResortAfterItemChange<TEntity>.SuppressResort(PropertyChangedEventArgs<TEntity> e) => GarvetroPropertyDescriptor<TEntity, TId>.IsEntityLinks(e.Property);
	}

	/// <summary>The members of <see cref="GarvetroEntity{TEntity, TDescriptor, TId}"/> for an entity that is unique in its project by its key.</summary>
	[DataContract]
	public abstract class GarvetroKeyedEntity<TEntity, TDescriptor, TId> : GarvetroKeyedEntity, IGarvetroEntity<TEntity>
		where TEntity : GarvetroKeyedEntity<TEntity, TDescriptor, TId>
		where TDescriptor : GarvetroPropertyDescriptor<TEntity, TId>
		where TId : struct, Enum
	{
		static GarvetroKeyedEntity() => RuntimeHelpers.RunClassConstructor(typeof(TDescriptor).TypeHandle);

		[field: NonSerialized]
		public event PropertyChangedEventHandler<TEntity> PropertyChanged;

		[field: NonSerialized]
		event EventHandler _entityPropertyChanged;

		protected GarvetroKeyedEntity(Project project) : base(project) { }

		protected GarvetroKeyedEntity(Project project, Guid id, bool createNewId) : base(project, id, createNewId) { }

		protected GarvetroKeyedEntity(Project project, TEntity template, GarvetroEntityCloneOptions options) : base(project, template, options) { }

		event EventHandler IGarvetroEntity.PropertyChanged { add => _entityPropertyChanged += value; remove => _entityPropertyChanged -= value; }

		void IGarvetroEntity.EntityLinkChanged(EntityLink entityLink, CollectionChangedEventArgs<EntityLink> trigger) => OnPropertyChanged((TDescriptor)GarvetroPropertyDescriptor<TEntity, TId>.Get(nameof(EntityLinks)), null, trigger, false);

		public virtual int CompareTo(TEntity other) => CompareByFullName(other);

		int IComparable.CompareTo(object obj) => obj is TEntity other ? CompareTo(other) : CompareToOtherEntity(obj);

		public object GetValue(TId propertyId) => GarvetroPropertyDescriptor<TEntity, TId>.Get(propertyId).GetValue((TEntity)this);

		public void SetValue(TId propertyId, object value) => GarvetroPropertyDescriptor<TEntity, TId>.Get(propertyId).SetValue((TEntity)this, value);

		/// <summary>Takes over the values of an edited copy; each changed property is reported.</summary>
		public void ReplaceContentByEditItem(TEntity editItem, out bool change) => GarvetroPropertyDescriptor<TEntity, TId>.ReplaceContent((TEntity)this, editItem, out change);

		/// <summary>Takes over the values that another user saved (multi-user projects).</summary>
		internal void UpdateMultiUserChanges(IEnumerable<PropertyValuePair<TEntity>> propertyValues) => GarvetroPropertyDescriptor<TEntity, TId>.UpdateMultiUserChanges((TEntity)this, propertyValues);

		/// <summary>Tells for each value of another user whether taking it over would change this entity.</summary>
		internal IEnumerable<(PropertyValuePair<TEntity> Pair, bool Result)> WillUpdateMultiUserChanges(IEnumerable<PropertyValuePair<TEntity>> propertyValues) => GarvetroPropertyDescriptor<TEntity, TId>.WillUpdateMultiUserChanges((TEntity)this, propertyValues);

		internal override void ReleaseEvents()
		{
			PropertyChanged = null;
			_entityPropertyChanged = null;
		}

		/// <summary>Sets a stored value (a text cleaned first) and reports the change.</summary>
		internal void Set<T>(ref T field, T value, TDescriptor property)
		{
			if (typeof(T) == typeof(string)) value = (T)(object)property.Clean((string)(object)value);
			if (Change(ref field, value, out var oldValue)) OnPropertyChanged(property, oldValue);
		}

		internal void OnPropertyChanged(TDescriptor property, object oldValue, ICollectionChangedEventArgs collectionChangedTrigger = null, bool track = true)
		{
			var e = new PropertyChangedEventArgs<TEntity>(property, oldValue, collectionChangedTrigger, null);
			if (!TrackChange(e, track)) return;
			if (PropertyChanged != null) Environment.SendEvent(d => PropertyChanged?.Invoke((TEntity)this, e));
			if (_entityPropertyChanged != null) Environment.SendEvent(d => _entityPropertyChanged?.Invoke(this, e));
		}

		bool IResortAfterItemChange<TEntity>.SuppressResort(PropertyChangedEventArgs<TEntity> e) => GarvetroPropertyDescriptor<TEntity, TId>.IsEntityLinks(e.Property);
	}
}
