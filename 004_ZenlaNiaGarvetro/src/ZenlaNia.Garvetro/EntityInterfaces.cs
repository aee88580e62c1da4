using System;
using System.Collections.Generic;
using System.Linq;
using ZenlaNia.Collections;
using ZenlaNia.Garvetro.Metadata;

// The entities' parts that need the entity-link types (IGarvetroEntity, EntityLink).
namespace ZenlaNia.Garvetro
{
	public sealed partial class Person : IGarvetroKeyedEntity<Person>, IProjectEntity<Person>, IGarvetroEntity<Person>, IGarvetroEntity
	{
		event EventHandler IGarvetroEntity.PropertyChanged
		{
			add { _entityPropertyChanged += value; }
			remove { _entityPropertyChanged -= value; }
		}

		void IGarvetroEntity.EntityLinkChanged(EntityLink entityLink, CollectionChangedEventArgs<EntityLink> trigger)
		{
			OnPropertyChanged(PersonPropertyDescriptor.EntityLinks, null, trigger, false);
		}

		GarvetroEntityCollection<Person> IProjectEntity<Person>.ProjectCollection => Project.Persons;

		/// <summary>Takes over the values that another user saved (multi-user projects).</summary>
		internal void UpdateMultiUserChanges(IEnumerable<Persistence.PropertyValuePair<Person>> propertyValues)
		{
			foreach (var propertyValue in propertyValues)
			{
				var property = (PersonPropertyDescriptor)propertyValue.Property;
				if (property.CanSetValue) property.SetValue(this, propertyValue.Value);
			}
		}

		/// <summary>Tells for each value of another user whether taking it over would change this entity.</summary>
		internal IEnumerable<(Persistence.PropertyValuePair<Person> Pair, bool Result)> WillUpdateMultiUserChanges(IEnumerable<Persistence.PropertyValuePair<Person>> propertyValues)
		{
			return propertyValues.Select(propertyValue => (propertyValue, ((PersonPropertyDescriptor)propertyValue.Property).CanSetValue && ((PersonPropertyDescriptor)propertyValue.Property).WillUpdate(this, propertyValue.Value))).ToList();
		}

	}

	public sealed partial class Keyword : IGarvetroKeyedEntity<Keyword>, IProjectEntity<Keyword>, IGarvetroEntity<Keyword>, IGarvetroEntity
	{
		event EventHandler IGarvetroEntity.PropertyChanged
		{
			add { _entityPropertyChanged += value; }
			remove { _entityPropertyChanged -= value; }
		}

		void IGarvetroEntity.EntityLinkChanged(EntityLink entityLink, CollectionChangedEventArgs<EntityLink> trigger)
		{
			OnPropertyChanged(KeywordPropertyDescriptor.EntityLinks, null, trigger, false);
		}

		GarvetroEntityCollection<Keyword> IProjectEntity<Keyword>.ProjectCollection => Project.Keywords;

		/// <summary>Takes over the values that another user saved (multi-user projects).</summary>
		internal void UpdateMultiUserChanges(IEnumerable<Persistence.PropertyValuePair<Keyword>> propertyValues)
		{
			foreach (var propertyValue in propertyValues)
			{
				var property = (KeywordPropertyDescriptor)propertyValue.Property;
				if (property.CanSetValue) property.SetValue(this, propertyValue.Value);
				else if (property == KeywordPropertyDescriptor.KnowledgeItems) Project.SetKnowledgeItemsOf(this, propertyValue.Value, item => item._keywords);
			}
		}

		/// <summary>Tells for each value of another user whether taking it over would change this entity.</summary>
		internal IEnumerable<(Persistence.PropertyValuePair<Keyword> Pair, bool Result)> WillUpdateMultiUserChanges(IEnumerable<Persistence.PropertyValuePair<Keyword>> propertyValues)
		{
			return propertyValues.Select(propertyValue => (propertyValue, ((KeywordPropertyDescriptor)propertyValue.Property).CanSetValue && ((KeywordPropertyDescriptor)propertyValue.Property).WillUpdate(this, propertyValue.Value))).ToList();
		}

	}

	public sealed partial class Publisher : IGarvetroKeyedEntity<Publisher>, IProjectEntity<Publisher>, IGarvetroEntity<Publisher>, IGarvetroEntity
	{
		event EventHandler IGarvetroEntity.PropertyChanged
		{
			add { _entityPropertyChanged += value; }
			remove { _entityPropertyChanged -= value; }
		}

		void IGarvetroEntity.EntityLinkChanged(EntityLink entityLink, CollectionChangedEventArgs<EntityLink> trigger)
		{
			OnPropertyChanged(PublisherPropertyDescriptor.EntityLinks, null, trigger, false);
		}

		GarvetroEntityCollection<Publisher> IProjectEntity<Publisher>.ProjectCollection => Project.Publishers;

		/// <summary>Takes over the values that another user saved (multi-user projects).</summary>
		internal void UpdateMultiUserChanges(IEnumerable<Persistence.PropertyValuePair<Publisher>> propertyValues)
		{
			foreach (var propertyValue in propertyValues)
			{
				var property = (PublisherPropertyDescriptor)propertyValue.Property;
				if (property.CanSetValue) property.SetValue(this, propertyValue.Value);
			}
		}

		/// <summary>Tells for each value of another user whether taking it over would change this entity.</summary>
		internal IEnumerable<(Persistence.PropertyValuePair<Publisher> Pair, bool Result)> WillUpdateMultiUserChanges(IEnumerable<Persistence.PropertyValuePair<Publisher>> propertyValues)
		{
			return propertyValues.Select(propertyValue => (propertyValue, ((PublisherPropertyDescriptor)propertyValue.Property).CanSetValue && ((PublisherPropertyDescriptor)propertyValue.Property).WillUpdate(this, propertyValue.Value))).ToList();
		}

	}

	public sealed partial class Periodical : IGarvetroKeyedEntity<Periodical>, IProjectEntity<Periodical>, IGarvetroEntity<Periodical>, IGarvetroEntity
	{
		event EventHandler IGarvetroEntity.PropertyChanged
		{
			add { _entityPropertyChanged += value; }
			remove { _entityPropertyChanged -= value; }
		}

		void IGarvetroEntity.EntityLinkChanged(EntityLink entityLink, CollectionChangedEventArgs<EntityLink> trigger)
		{
			OnPropertyChanged(PeriodicalPropertyDescriptor.EntityLinks, null, trigger, false);
		}

		GarvetroEntityCollection<Periodical> IProjectEntity<Periodical>.ProjectCollection => Project.Periodicals;

		/// <summary>Takes over the values that another user saved (multi-user projects).</summary>
		internal void UpdateMultiUserChanges(IEnumerable<Persistence.PropertyValuePair<Periodical>> propertyValues)
		{
			foreach (var propertyValue in propertyValues)
			{
				var property = (PeriodicalPropertyDescriptor)propertyValue.Property;
				if (property.CanSetValue) property.SetValue(this, propertyValue.Value);
			}
		}

		/// <summary>Tells for each value of another user whether taking it over would change this entity.</summary>
		internal IEnumerable<(Persistence.PropertyValuePair<Periodical> Pair, bool Result)> WillUpdateMultiUserChanges(IEnumerable<Persistence.PropertyValuePair<Periodical>> propertyValues)
		{
			return propertyValues.Select(propertyValue => (propertyValue, ((PeriodicalPropertyDescriptor)propertyValue.Property).CanSetValue && ((PeriodicalPropertyDescriptor)propertyValue.Property).WillUpdate(this, propertyValue.Value))).ToList();
		}

	}

	public sealed partial class SeriesTitle : IGarvetroKeyedEntity<SeriesTitle>, IProjectEntity<SeriesTitle>, IGarvetroEntity<SeriesTitle>, IGarvetroEntity
	{
		event EventHandler IGarvetroEntity.PropertyChanged
		{
			add { _entityPropertyChanged += value; }
			remove { _entityPropertyChanged -= value; }
		}

		void IGarvetroEntity.EntityLinkChanged(EntityLink entityLink, CollectionChangedEventArgs<EntityLink> trigger)
		{
			OnPropertyChanged(SeriesTitlePropertyDescriptor.EntityLinks, null, trigger, false);
		}

		GarvetroEntityCollection<SeriesTitle> IProjectEntity<SeriesTitle>.ProjectCollection => Project.SeriesTitles;

		/// <summary>Takes over the values that another user saved (multi-user projects).</summary>
		internal void UpdateMultiUserChanges(IEnumerable<Persistence.PropertyValuePair<SeriesTitle>> propertyValues)
		{
			foreach (var propertyValue in propertyValues)
			{
				var property = (SeriesTitlePropertyDescriptor)propertyValue.Property;
				if (property.CanSetValue) property.SetValue(this, propertyValue.Value);
			}
		}

		/// <summary>Tells for each value of another user whether taking it over would change this entity.</summary>
		internal IEnumerable<(Persistence.PropertyValuePair<SeriesTitle> Pair, bool Result)> WillUpdateMultiUserChanges(IEnumerable<Persistence.PropertyValuePair<SeriesTitle>> propertyValues)
		{
			return propertyValues.Select(propertyValue => (propertyValue, ((SeriesTitlePropertyDescriptor)propertyValue.Property).CanSetValue && ((SeriesTitlePropertyDescriptor)propertyValue.Property).WillUpdate(this, propertyValue.Value))).ToList();
		}

	}

	public sealed partial class Library : IGarvetroKeyedEntity<Library>, IProjectEntity<Library>, IGarvetroEntity<Library>, IGarvetroEntity
	{
		event EventHandler IGarvetroEntity.PropertyChanged
		{
			add { _entityPropertyChanged += value; }
			remove { _entityPropertyChanged -= value; }
		}

		void IGarvetroEntity.EntityLinkChanged(EntityLink entityLink, CollectionChangedEventArgs<EntityLink> trigger)
		{
			OnPropertyChanged(LibraryPropertyDescriptor.EntityLinks, null, trigger, false);
		}

		GarvetroEntityCollection<Library> IProjectEntity<Library>.ProjectCollection => Project.Libraries;

		/// <summary>Takes over the values that another user saved (multi-user projects).</summary>
		internal void UpdateMultiUserChanges(IEnumerable<Persistence.PropertyValuePair<Library>> propertyValues)
		{
			foreach (var propertyValue in propertyValues)
			{
				var property = (LibraryPropertyDescriptor)propertyValue.Property;
				if (property.CanSetValue) property.SetValue(this, propertyValue.Value);
			}
		}

		/// <summary>Tells for each value of another user whether taking it over would change this entity.</summary>
		internal IEnumerable<(Persistence.PropertyValuePair<Library> Pair, bool Result)> WillUpdateMultiUserChanges(IEnumerable<Persistence.PropertyValuePair<Library>> propertyValues)
		{
			return propertyValues.Select(propertyValue => (propertyValue, ((LibraryPropertyDescriptor)propertyValue.Property).CanSetValue && ((LibraryPropertyDescriptor)propertyValue.Property).WillUpdate(this, propertyValue.Value))).ToList();
		}

	}

	public sealed partial class Group : IGarvetroKeyedEntity<Group>, IProjectEntity<Group>, IGarvetroEntity<Group>, IGarvetroEntity
	{
		event EventHandler IGarvetroEntity.PropertyChanged
		{
			add { _entityPropertyChanged += value; }
			remove { _entityPropertyChanged -= value; }
		}

		void IGarvetroEntity.EntityLinkChanged(EntityLink entityLink, CollectionChangedEventArgs<EntityLink> trigger)
		{
			OnPropertyChanged(GroupPropertyDescriptor.EntityLinks, null, trigger, false);
		}

		GarvetroEntityCollection<Group> IProjectEntity<Group>.ProjectCollection => Project.Groups;

		/// <summary>Takes over the values that another user saved (multi-user projects).</summary>
		internal void UpdateMultiUserChanges(IEnumerable<Persistence.PropertyValuePair<Group>> propertyValues)
		{
			foreach (var propertyValue in propertyValues)
			{
				var property = (GroupPropertyDescriptor)propertyValue.Property;
				if (property.CanSetValue) property.SetValue(this, propertyValue.Value);
			}
		}

		/// <summary>Tells for each value of another user whether taking it over would change this entity.</summary>
		internal IEnumerable<(Persistence.PropertyValuePair<Group> Pair, bool Result)> WillUpdateMultiUserChanges(IEnumerable<Persistence.PropertyValuePair<Group>> propertyValues)
		{
			return propertyValues.Select(propertyValue => (propertyValue, ((GroupPropertyDescriptor)propertyValue.Property).CanSetValue && ((GroupPropertyDescriptor)propertyValue.Property).WillUpdate(this, propertyValue.Value))).ToList();
		}

	}

	public sealed partial class Category : IProjectEntity<Category>, IGarvetroEntity<Category>, IGarvetroEntity
	{
		event EventHandler IGarvetroEntity.PropertyChanged
		{
			add { _entityPropertyChanged += value; }
			remove { _entityPropertyChanged -= value; }
		}

		void IGarvetroEntity.EntityLinkChanged(EntityLink entityLink, CollectionChangedEventArgs<EntityLink> trigger)
		{
			OnPropertyChanged(CategoryPropertyDescriptor.EntityLinks, null, trigger, false);
		}

		GarvetroEntityCollection<Category> IProjectEntity<Category>.ProjectCollection => Project.AllCategories;

		/// <summary>Takes over the values that another user saved (multi-user projects).</summary>
		internal void UpdateMultiUserChanges(IEnumerable<Persistence.PropertyValuePair<Category>> propertyValues)
		{
			foreach (var propertyValue in propertyValues)
			{
				var property = (CategoryPropertyDescriptor)propertyValue.Property;
				if (property.CanSetValue) property.SetValue(this, propertyValue.Value);
				else if (property == CategoryPropertyDescriptor.KnowledgeItems) Project.SetKnowledgeItemsOf(this, propertyValue.Value, item => item._categories);
			}
		}

		/// <summary>Tells for each value of another user whether taking it over would change this entity.</summary>
		internal IEnumerable<(Persistence.PropertyValuePair<Category> Pair, bool Result)> WillUpdateMultiUserChanges(IEnumerable<Persistence.PropertyValuePair<Category>> propertyValues)
		{
			return propertyValues.Select(propertyValue => (propertyValue, ((CategoryPropertyDescriptor)propertyValue.Property).CanSetValue && ((CategoryPropertyDescriptor)propertyValue.Property).WillUpdate(this, propertyValue.Value))).ToList();
		}

	}

	public sealed partial class KnowledgeItem : IProjectEntity<KnowledgeItem>, IGarvetroEntity<KnowledgeItem>, IGarvetroEntity, IReferenceSubEntity<KnowledgeItem>, IReferenceSubEntity, ICategorizable, IGroupable, IDetachable
	{
		event EventHandler IGarvetroEntity.PropertyChanged
		{
			add { _entityPropertyChanged += value; }
			remove { _entityPropertyChanged -= value; }
		}

		void IGarvetroEntity.EntityLinkChanged(EntityLink entityLink, CollectionChangedEventArgs<EntityLink> trigger)
		{
			OnPropertyChanged(KnowledgeItemPropertyDescriptor.EntityLinks, null, trigger, false);
		}

		GarvetroEntityCollection<KnowledgeItem> IProjectEntity<KnowledgeItem>.ProjectCollection => Project.AllKnowledgeItems;

		/// <summary>Takes over the values that another user saved (multi-user projects).</summary>
		internal void UpdateMultiUserChanges(IEnumerable<Persistence.PropertyValuePair<KnowledgeItem>> propertyValues)
		{
			foreach (var propertyValue in propertyValues)
			{
				var property = (KnowledgeItemPropertyDescriptor)propertyValue.Property;
				if (property.CanSetValue) property.SetValue(this, propertyValue.Value);
			}
		}

		/// <summary>Tells for each value of another user whether taking it over would change this entity.</summary>
		internal IEnumerable<(Persistence.PropertyValuePair<KnowledgeItem> Pair, bool Result)> WillUpdateMultiUserChanges(IEnumerable<Persistence.PropertyValuePair<KnowledgeItem>> propertyValues)
		{
			return propertyValues.Select(propertyValue => (propertyValue, ((KnowledgeItemPropertyDescriptor)propertyValue.Property).CanSetValue && ((KnowledgeItemPropertyDescriptor)propertyValue.Property).WillUpdate(this, propertyValue.Value))).ToList();
		}

		int IReferenceSubEntity.Index => _reference == null ? -1 : _reference.Quotations.IndexOf(this);

		GarvetroEntityCollection<KnowledgeItem> IReferenceSubEntity<KnowledgeItem>.ReferenceSubCollection => _reference?.Quotations;

		[field: NonSerialized]
		public event EventHandler CategoriesChanged;

		IGarvetroPropertyDescriptor ICategorizable.Property => KnowledgeItemPropertyDescriptor.Categories;

		NotificationCollection<Group> IGroupable.Groups => _groups;

		IGarvetroPropertyDescriptor IGroupable.Property => KnowledgeItemPropertyDescriptor.Groups;

		bool IDetachable.IsDetached() => _reference != null && !_reference.IsBound;

	}

	public sealed partial class Location : IProjectEntity<Location>, IGarvetroEntity<Location>, IGarvetroEntity, IReferenceSubEntity<Location>, IReferenceSubEntity, IDetachable
	{
		event EventHandler IGarvetroEntity.PropertyChanged
		{
			add { _entityPropertyChanged += value; }
			remove { _entityPropertyChanged -= value; }
		}

		void IGarvetroEntity.EntityLinkChanged(EntityLink entityLink, CollectionChangedEventArgs<EntityLink> trigger)
		{
			OnPropertyChanged(LocationPropertyDescriptor.EntityLinks, null, trigger, false);
		}

		GarvetroEntityCollection<Location> IProjectEntity<Location>.ProjectCollection => Project.AllLocations;

		/// <summary>Takes over the values that another user saved (multi-user projects).</summary>
		internal void UpdateMultiUserChanges(IEnumerable<Persistence.PropertyValuePair<Location>> propertyValues)
		{
			foreach (var propertyValue in propertyValues)
			{
				var property = (LocationPropertyDescriptor)propertyValue.Property;
				if (property.CanSetValue) property.SetValue(this, propertyValue.Value);
			}
		}

		/// <summary>Tells for each value of another user whether taking it over would change this entity.</summary>
		internal IEnumerable<(Persistence.PropertyValuePair<Location> Pair, bool Result)> WillUpdateMultiUserChanges(IEnumerable<Persistence.PropertyValuePair<Location>> propertyValues)
		{
			return propertyValues.Select(propertyValue => (propertyValue, ((LocationPropertyDescriptor)propertyValue.Property).CanSetValue && ((LocationPropertyDescriptor)propertyValue.Property).WillUpdate(this, propertyValue.Value))).ToList();
		}

		int IReferenceSubEntity.Index => _reference == null ? -1 : _reference.Locations.IndexOf(this);

		GarvetroEntityCollection<Location> IReferenceSubEntity<Location>.ReferenceSubCollection => _reference?.Locations;

		bool IDetachable.IsDetached() => _reference != null && !_reference.IsBound;

	}

	public sealed partial class Annotation : IProjectEntity<Annotation>, IGarvetroEntity<Annotation>, IGarvetroEntity
	{
		event EventHandler IGarvetroEntity.PropertyChanged
		{
			add { _entityPropertyChanged += value; }
			remove { _entityPropertyChanged -= value; }
		}

		void IGarvetroEntity.EntityLinkChanged(EntityLink entityLink, CollectionChangedEventArgs<EntityLink> trigger)
		{
			OnPropertyChanged(AnnotationPropertyDescriptor.EntityLinks, null, trigger, false);
		}

		GarvetroEntityCollection<Annotation> IProjectEntity<Annotation>.ProjectCollection => Project.AllAnnotations;

		/// <summary>Takes over the values that another user saved (multi-user projects).</summary>
		internal void UpdateMultiUserChanges(IEnumerable<Persistence.PropertyValuePair<Annotation>> propertyValues)
		{
			foreach (var propertyValue in propertyValues)
			{
				var property = (AnnotationPropertyDescriptor)propertyValue.Property;
				if (property.CanSetValue) property.SetValue(this, propertyValue.Value);
			}
		}

		/// <summary>Tells for each value of another user whether taking it over would change this entity.</summary>
		internal IEnumerable<(Persistence.PropertyValuePair<Annotation> Pair, bool Result)> WillUpdateMultiUserChanges(IEnumerable<Persistence.PropertyValuePair<Annotation>> propertyValues)
		{
			return propertyValues.Select(propertyValue => (propertyValue, ((AnnotationPropertyDescriptor)propertyValue.Property).CanSetValue && ((AnnotationPropertyDescriptor)propertyValue.Property).WillUpdate(this, propertyValue.Value))).ToList();
		}

	}
}
