using System;
using ZenlaNia.Collections;
using ZenlaNia.Garvetro.Metadata;

// The entities' parts that need the entity-link types (IGarvetroEntity, EntityLink); see EntityModel.Interim.cs.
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

	}
}
