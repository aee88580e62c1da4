using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ZenlaNia.Garvetro.Persistence;

namespace ZenlaNia.Garvetro
{
	/// <summary>
	/// A project: all references, knowledge items, persons, keywords, categories... of one database, with the
	/// change tracking that tells what is to be saved. <c>new Project()</c> makes a volatile project (memory only).
	/// </summary>
	public sealed partial class Project : ICategoryHierarchyParent, IDisposable
	{
		#region Fields

		readonly PersistenceManager _persistenceManager;
		readonly CategoryHierarchyCollection _categories;
		bool _isDisposed;

		#endregion

		#region Constructors

		/// <summary>A volatile project: it lives in memory only (imports, conversions, tests).</summary>
		public Project() : this(ProjectType.Volatile) { }

		Project(ProjectType projectType)
		{
			ProjectType = projectType;
			Key = Guid.NewGuid().ToString();
			Name = string.Empty;
			_persistenceManager = new PersistenceManager(this);

			References = new ProjectEntityCollection<Reference>(this);
			AllKnowledgeItems = new ProjectEntityCollection<KnowledgeItem>(this);
			AllLocations = new ProjectEntityCollection<Location>(this);
			AllAnnotations = new ProjectEntityCollection<Annotation>(this);
			Persons = new KeyedProjectEntityCollection<Person>(this);
			Keywords = new KeyedProjectEntityCollection<Keyword>(this);
			Publishers = new KeyedProjectEntityCollection<Publisher>(this);
			Periodicals = new KeyedProjectEntityCollection<Periodical>(this);
			SeriesTitles = new KeyedProjectEntityCollection<SeriesTitle>(this);
			Libraries = new KeyedProjectEntityCollection<Library>(this);
			Groups = new KeyedProjectEntityCollection<Group>(this);
			_categories = new CategoryHierarchyCollection(this);
			AllKnowledgeItemsFiltered = new ZenlaNia.Collections.NotificationCollection<KnowledgeItem>(false, false, false, false);
			AllKnowledgeItems.CollectionChanged += AllKnowledgeItems_CollectionChanged;
			BibTeXKeyAssistant = new BibTeXKeyAssistant(this);
			CitationKeyAssistant = new CitationKeyAssistant(this);
		}

		#endregion

		#region Properties

		public string Name { get; set; }

		/// <summary>Identifies the project (its database) among all projects; the loader sets the stored one.</summary>
		public string Key { get; internal set; }

		public ProjectType ProjectType { get; }

		public PersistenceManager PersistenceManager => _persistenceManager;

		/// <summary>True while there are changes that are not saved.</summary>
		public bool IsDirty => _persistenceManager != null && _persistenceManager.HasChanges;

		public bool IsDisposed => _isDisposed;

		/// <summary>True while the project is being saved.</summary>
		public bool IsSaving { get; private set; }

		/// <summary>True when the last save failed (the changes are still unsaved).</summary>
		public bool IsSaveFaulted { get; private set; }

		/// <summary>The save task that ran last (<see cref="SaveProjectBackgroundTask"/>); its error information tells why a save failed.</summary>
		public SaveProjectBackgroundTask SaveTask { get; internal set; }

		/// <summary>The key (see <see cref="ContactInfo.BuildKey"/>) of the user working with the project.</summary>
		public string CurrentUserContactKey
		{
			get => _currentUserContactKey ?? (_currentUserContactKey = ResolveCurrentUserContactKey());
			internal set => _currentUserContactKey = value;
		}

		string _currentUserContactKey;

		public ProjectEntityCollection<Reference> References { get; }

		/// <summary>All knowledge items, of references and of the project itself.</summary>
		public ProjectEntityCollection<KnowledgeItem> AllKnowledgeItems { get; }

		/// <summary>The locations of all references.</summary>
		public ProjectEntityCollection<Location> AllLocations { get; }

		/// <summary>The annotations of all locations.</summary>
		public ProjectEntityCollection<Annotation> AllAnnotations { get; }

		/// <summary>The knowledge items that the user works with: all but those that mirror a text of their reference (abstract...).</summary>
		public ZenlaNia.Collections.NotificationCollection<KnowledgeItem> AllKnowledgeItemsFiltered { get; }

		public KeyedProjectEntityCollection<Person> Persons { get; }

		public KeyedProjectEntityCollection<Keyword> Keywords { get; }

		public KeyedProjectEntityCollection<Publisher> Publishers { get; }

		public KeyedProjectEntityCollection<Periodical> Periodicals { get; }

		public KeyedProjectEntityCollection<SeriesTitle> SeriesTitles { get; }

		public KeyedProjectEntityCollection<Library> Libraries { get; }

		public KeyedProjectEntityCollection<Group> Groups { get; }

		public BibTeXKeyAssistant BibTeXKeyAssistant { get; }

		public CitationKeyAssistant CitationKeyAssistant { get; }

		/// <summary>The top-level categories.</summary>
		public CategoryHierarchyCollection Categories => _categories;

		/// <summary>All categories of the hierarchy, parents before their subcategories.</summary>
		public IEnumerable<Category> AllCategoriesInHierarchy => Descendants(_categories);

		string ICategoryHierarchyParent.Classification => string.Empty;

		bool ICategoryHierarchyParent.IsBound => true;

		ICategoryHierarchyParent ICategoryHierarchyParent.Parent => null;

		Project ICategoryHierarchyParent.Project => this;

		#endregion

		#region Events

		public event EventHandler Disposed;

		#endregion

		#region Methods


		public Task SaveAsync() => SaveAsync(CancellationToken.None);

		/// <summary>
		/// As <see cref="SaveAsync(CancellationToken)"/>. For a cloud project the options can ask for the multi-user update
		/// (<see cref="DesktopDatabaseSaveOptions.ForceMultiUserUpdate"/>): first the changes that others saved since the
		/// project's changeset are fetched and taken over (<see cref="DesktopCloudMultiUserManager"/>, which reports and
		/// swallows a failure to reach the cloud), then the save goes on.
		/// </summary>
		public async Task SaveAsync(SaveOptions options, CancellationToken cancellationToken)
		{
			if (ProjectType == ProjectType.DesktopCloud && options is DesktopDatabaseSaveOptions databaseSaveOptions && databaseSaveOptions.ForceMultiUserUpdate)
				await new DesktopCloudMultiUserManager(this).ExecuteAsync(cancellationToken);
			await SaveAsync(cancellationToken);
		}

		/// <summary>Writes the unsaved changes into the project's database (nothing to do for a volatile project).</summary>
		public async Task SaveAsync(CancellationToken cancellationToken)
		{
			if (_isDisposed) throw new ObjectDisposedException(nameof(Project));
			IsSaving = true;
			try
			{
				await _persistenceManager.SaveAsync(cancellationToken);
				IsSaveFaulted = false;
			}
			catch
			{
				IsSaveFaulted = true;
				throw;
			}
			finally
			{
				IsSaving = false;
			}
		}

		/// <summary>Closes the project: it is disposed and so leaves the engine's project list.</summary>
		public void Close() => Dispose();

		public void Dispose()
		{
			if (_isDisposed) return;
			_isDisposed = true;
			foreach (var reference in References) reference.ReleaseEvents();
			Disposed?.Invoke(this, EventArgs.Empty);
			Disposed = null;
		}

		/// <summary>The addresses held by entities of the given types (Location, KnowledgeItem: their addresses; Reference: their covers).</summary>
		public IEnumerable<LinkedResource> GetLinkedResources(params Type[] entityTypes)
		{
			var types = new HashSet<Type>(entityTypes);
			var resources = Enumerable.Empty<LinkedResource>();
			if (types.Contains(typeof(Location))) resources = resources.Concat(AllLocations.Select(location => location.Address));
			if (types.Contains(typeof(KnowledgeItem))) resources = resources.Concat(AllKnowledgeItems.Select(item => item.Address));
			if (types.Contains(typeof(Reference))) resources = resources.Concat(References.Select(reference => reference.CoverPath));
			return resources.Where(resource => !LinkedResource.IsNullOrEmpty(resource)).ToList();
		}

		void AllKnowledgeItems_CollectionChanged(object sender, ZenlaNia.Collections.CollectionChangedEventArgs<KnowledgeItem> e)
		{
			switch (e.ChangeType)
			{
				case ZenlaNia.Collections.CollectionChangeType.Add:
					AllKnowledgeItemsFiltered.AddRange(e.Records.Select(record => record.Item).Where(item => item._valueData.MirrorsReferencePropertyId == null));
					break;
				case ZenlaNia.Collections.CollectionChangeType.Remove:
				case ZenlaNia.Collections.CollectionChangeType.CollectionCleared:
					AllKnowledgeItemsFiltered.RemoveRange(e.Records.Select(record => record.Item));
					break;
				case ZenlaNia.Collections.CollectionChangeType.Refresh:
					AllKnowledgeItemsFiltered.InitializeBulk(AllKnowledgeItems.Where(item => item._valueData.MirrorsReferencePropertyId == null));
					break;
			}
		}

		/// <summary>Adds a keyed entity to its project collection (when it is first used by another entity).</summary>
		internal void AddKeyedEntity(GarvetroKeyedEntity entity)
		{
			switch (entity)
			{
				case Person person: Persons.Add(person); break;
				case Keyword keyword: Keywords.Add(keyword); break;
				case Publisher publisher: Publishers.Add(publisher); break;
				case Periodical periodical: Periodicals.Add(periodical); break;
				case SeriesTitle seriesTitle: SeriesTitles.Add(seriesTitle); break;
				case Library library: Libraries.Add(library); break;
				case Group group: Groups.Add(group); break;
			}
		}

		/// <summary>The project's entity with the same type and key as <paramref name="entity"/>; null if none.</summary>
		internal GarvetroKeyedEntity FindKeyedEntity(GarvetroKeyedEntity entity)
		{
			switch (entity)
			{
				case Person person: return Persons.FindKey(person.Key);
				case Keyword keyword: return Keywords.FindKey(keyword.Key);
				case Publisher publisher: return Publishers.FindKey(publisher.Key);
				case Periodical periodical: return Periodicals.FindKey(periodical.Key);
				case SeriesTitle seriesTitle: return SeriesTitles.FindKey(seriesTitle.Key);
				case Library library: return Libraries.FindKey(library.Key);
				case Group group: return Groups.FindKey(group.Key);
				default: return null;
			}
		}

		/// <summary>An entity joined its project collection: its sub-entities join theirs.</summary>
		internal void OnEntityAdded(GarvetroEntity entity)
		{
			switch (entity)
			{
				case Reference reference:
					reference.AssignSequenceNumber();
					AllKnowledgeItems.AddRange(reference.Quotations.Where(item => !AllKnowledgeItems.Contains(item)).ToList());
					AllLocations.AddRange(reference.Locations.Where(location => !AllLocations.Contains(location)).ToList());
					break;
				case Location location:
					AllAnnotations.AddRange(location.Annotations.Where(annotation => !AllAnnotations.Contains(annotation)).ToList());
					break;
			}
		}

		/// <summary>An entity left its project collection: nothing may point to it any more.</summary>
		internal void OnEntityRemoved(GarvetroEntity entity)
		{
			switch (entity)
			{
				case Person person:
					foreach (var reference in References.ToList())
						foreach (var role in (PersonRole[])Enum.GetValues(typeof(PersonRole)))
							reference.GetPersonsInternal(role).Remove(person);
					foreach (var seriesTitle in SeriesTitles.ToList()) seriesTitle._editors.Remove(person);
					break;
				case Keyword keyword:
					foreach (var reference in References.ToList()) reference._keywords.Remove(keyword);
					foreach (var item in AllKnowledgeItems.ToList()) item._keywords.Remove(keyword);
					break;
				case Group group:
					foreach (var reference in References.ToList()) reference._groups.Remove(group);
					foreach (var item in AllKnowledgeItems.ToList()) item._groups.Remove(group);
					break;
				case Publisher publisher:
					foreach (var reference in References.ToList()) reference._publishers.Remove(publisher);
					break;
				case Periodical periodical:
					foreach (var reference in References.Where(reference => ReferenceEquals(reference.Periodical, periodical)).ToList()) reference.Periodical = null;
					break;
				case SeriesTitle seriesTitle:
					foreach (var reference in References.Where(reference => ReferenceEquals(reference.SeriesTitle, seriesTitle)).ToList()) reference.SeriesTitle = null;
					break;
				case Reference removedReference:
					foreach (var child in References.Where(reference => ReferenceEquals(reference.ParentReference, removedReference)).ToList()) child.ParentReference = null;
					AllKnowledgeItems.RemoveRange(AllKnowledgeItems.Where(item => ReferenceEquals(item.Reference, removedReference)).ToList());
					AllLocations.RemoveRange(AllLocations.Where(location => ReferenceEquals(location.Reference, removedReference)).ToList());
					AllTaskItems.RemoveRange(AllTaskItems.Where(task => ReferenceEquals(task.Reference, removedReference)).ToList());
					break;
				case Location removedLocation:
					AllAnnotations.RemoveRange(AllAnnotations.Where(annotation => ReferenceEquals(annotation.Location, removedLocation)).ToList());
					break;
				case Library library:
					foreach (var location in AllLocations.Where(location => ReferenceEquals(location.Library, library)).ToList()) location.Library = null;
					break;
			}
			RemoveEntityLinksOf(entity);
			entity.ReleaseEvents();
		}

		/// <summary>Removes the links in which a removed entity is the source or the target (once links are in the build).</summary>
		partial void RemoveEntityLinksOf(GarvetroEntity entity);

		static IEnumerable<Category> Descendants(IEnumerable<Category> categories)
		{
			foreach (var category in categories)
			{
				yield return category;
				foreach (var child in Descendants(category.Categories)) yield return child;
			}
		}

		public override string ToString() => Name;

		#endregion
	}
}
