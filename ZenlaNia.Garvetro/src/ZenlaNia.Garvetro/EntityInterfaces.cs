using System;
using System.Collections.Generic;
using System.Linq;
using ZenlaNia.Collections;
using ZenlaNia.Garvetro.Metadata;

// The entities' parts that need the entity-link types (IGarvetroEntity, EntityLink).
namespace ZenlaNia.Garvetro
{
	public sealed partial class Person : IGarvetroKeyedEntity<Person>, IProjectEntity<Person>
	{
		/// <summary>
		/// Each keyed entity type resolves to its own collection on the project.
		/// </summary>
		GarvetroEntityCollection<Person> IProjectEntity<Person>.ProjectCollection => Project.Persons;
	}

	public sealed partial class Keyword : IGarvetroKeyedEntity<Keyword>, IProjectEntity<Keyword>
	{
		GarvetroEntityCollection<Keyword> IProjectEntity<Keyword>.ProjectCollection => Project.Keywords;
	}

	public sealed partial class Publisher : IGarvetroKeyedEntity<Publisher>, IProjectEntity<Publisher>
	{
		GarvetroEntityCollection<Publisher> IProjectEntity<Publisher>.ProjectCollection => Project.Publishers;
	}

	public sealed partial class Periodical : IGarvetroKeyedEntity<Periodical>, IProjectEntity<Periodical>
	{
		GarvetroEntityCollection<Periodical> IProjectEntity<Periodical>.ProjectCollection => Project.Periodicals;
	}

	public sealed partial class SeriesTitle : IGarvetroKeyedEntity<SeriesTitle>, IProjectEntity<SeriesTitle>
	{
		GarvetroEntityCollection<SeriesTitle> IProjectEntity<SeriesTitle>.ProjectCollection => Project.SeriesTitles;
	}

	public sealed partial class Library : IGarvetroKeyedEntity<Library>, IProjectEntity<Library>
	{
		GarvetroEntityCollection<Library> IProjectEntity<Library>.ProjectCollection => Project.Libraries;
	}

	public sealed partial class Group : IGarvetroKeyedEntity<Group>, IProjectEntity<Group>
	{
		GarvetroEntityCollection<Group> IProjectEntity<Group>.ProjectCollection => Project.Groups;
	}

	public sealed partial class Category : IProjectEntity<Category>
	{
		/// <summary>
		/// Unlike the types above, Category is not a keyed entity. It resolves to AllCategories.
		/// </summary>
		GarvetroEntityCollection<Category> IProjectEntity<Category>.ProjectCollection => Project.AllCategories;
	}

	public sealed partial class KnowledgeItem : IProjectEntity<KnowledgeItem>, IReferenceSubEntity<KnowledgeItem>, IReferenceSubEntity, ICategorizable, IGroupable, IDetachable
	{
		GarvetroEntityCollection<KnowledgeItem> IProjectEntity<KnowledgeItem>.ProjectCollection => Project.AllKnowledgeItems;

		/// <summary>
		/// The index is -1 when the item belongs to no reference. Otherwise it is its position in
		/// that reference's Quotations.
		/// </summary>
		int IReferenceSubEntity.Index => _reference == null ? -1 : _reference.Quotations.IndexOf(this);

		/// <summary>
		/// Null when the item has no reference.
		/// </summary>
		GarvetroEntityCollection<KnowledgeItem> IReferenceSubEntity<KnowledgeItem>.ReferenceSubCollection => _reference?.Quotations;

		/// <summary>
		/// Keeps the event's handlers out of serialization.
		/// </summary>
		[field: NonSerialized]
		public event EventHandler CategoriesChanged;

		IGarvetroPropertyDescriptor ICategorizable.Property => KnowledgeItemPropertyDescriptor.Categories;

		NotificationCollection<Group> IGroupable.Groups => _groups;

		IGarvetroPropertyDescriptor IGroupable.Property => KnowledgeItemPropertyDescriptor.Groups;

		/// <summary>
		/// Detached means the item still points to a reference that is no longer bound. An item
		/// without a reference is never detached.
		/// </summary>
		bool IDetachable.IsDetached() => _reference != null && !_reference.IsBound;
	}

	public sealed partial class Location : IProjectEntity<Location>, IReferenceSubEntity<Location>, IReferenceSubEntity, IDetachable
	{
		GarvetroEntityCollection<Location> IProjectEntity<Location>.ProjectCollection => Project.AllLocations;

		/// <summary>
		/// The index is -1 without a reference. Otherwise it is the position in that reference's
		/// Locations.
		/// </summary>
		int IReferenceSubEntity.Index => _reference == null ? -1 : _reference.Locations.IndexOf(this);

		GarvetroEntityCollection<Location> IReferenceSubEntity<Location>.ReferenceSubCollection => _reference?.Locations;

		/// <summary>
		/// Same rule as for knowledge items: detached only while the reference is set but unbound.
		/// </summary>
		bool IDetachable.IsDetached() => _reference != null && !_reference.IsBound;
	}

	public sealed partial class Annotation : IProjectEntity<Annotation>
	{
		GarvetroEntityCollection<Annotation> IProjectEntity<Annotation>.ProjectCollection => Project.AllAnnotations;
	}
}
