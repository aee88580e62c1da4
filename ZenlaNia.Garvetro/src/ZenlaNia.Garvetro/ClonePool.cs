using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenlaNia.Garvetro
{
	/// <summary>
	/// One copying run of entities into a project (duplicating references, copying between projects). It remembers
	/// each original's copy, so an entity reached twice (an author of two references) is copied once, and it maps
	/// keyed entities (persons, keywords...) onto the target project's entities with the same key.
	/// </summary>
	public sealed partial class ClonePool
	{
		[ThreadStatic]
		static ClonePool _instance;

		readonly Dictionary<GarvetroEntity, GarvetroEntity> _clones = new Dictionary<GarvetroEntity, GarvetroEntity>();
		readonly Project _project;
		readonly GarvetroEntityCloneOptions _options;
		readonly bool _cloneSubcategories;

		ClonePool() { }

		ClonePool(Project project, GarvetroEntityCloneOption cloneOption)
		{
			_project = project;
			_options = new GarvetroEntityCloneOptions(cloneOption);
		}

		/// <summary>A run that copies categories for <paramref name="newParent"/>, with their subcategories if asked.</summary>
		internal ClonePool(IEnumerable<Category> categories, ICategoryHierarchyParent newParent, bool cloneSubcategories, GarvetroEntityCloneOption cloneOption)
			: this(newParent.Project, cloneOption)
		{
			_cloneSubcategories = cloneSubcategories;
			_instance = this;
		}

		/// <summary>Starts a run that copies <paramref name="originals"/> into the project of <paramref name="newParent"/>.</summary>
		internal static ClonePool Create<T>(IEnumerable<T> originals, Project newParent, GarvetroEntityCloneOption cloneOption) where T : GarvetroEntity
			=> _instance = new ClonePool(newParent, cloneOption);

		internal static ClonePool Create<T>(IEnumerable<T> originals, GarvetroEntity newParent, GarvetroEntityCloneOption cloneOption) where T : GarvetroEntity
			=> _instance = new ClonePool(newParent.Project, cloneOption);

		internal static ClonePool Create(IEnumerable<Category> originals, ICategoryHierarchyParent newParent, GarvetroEntityCloneOption cloneOption)
			=> new ClonePool(originals, newParent, true, cloneOption);

		/// <summary>The copies of the entities for the project this run was started for.</summary>
		internal List<T> GetClones<T>(IEnumerable<T> originals) where T : GarvetroEntity => GetClones(originals, _project, _options);

		/// <summary>The pool of the current copying run (one is started when there is none).</summary>
		public static ClonePool Instance => _instance ?? (_instance = new ClonePool());

		public static bool HasInstance => _instance != null;

		/// <summary>Ends the current copying run; the next copy starts a new one.</summary>
		public static void Reset() => _instance = null;

		/// <summary>True while a whole project is copied (derived values such as short titles are taken as they are).</summary>
		public bool CopyEntireProject { get; set; }

		/// <summary>
		/// The copy of <paramref name="original"/> in <paramref name="project"/>: the one made before in this run, the project's
		/// entity with the same key (keyed entities) or id (<see cref="GarvetroEntityCloneOptions.MatchById"/>), or a new copy.
		/// </summary>
		/// <param name="addToProject">Add a new copy of a keyed entity to the project.</param>
		public GarvetroEntity Clone(GarvetroEntity original, Project project, GarvetroEntityCloneOptions options, bool addToProject)
		{
			if (original == null) return null;
			if (_clones.TryGetValue(original, out var clone)) return clone;

			if (original is GarvetroKeyedEntity keyed)
			{
				clone = project.FindKeyedEntity(keyed);
			}
			else if (options.MatchById && !ReferenceEquals(original.Project, project))
			{
				clone = project.FindId(original.Id) as GarvetroEntity;
				if (clone != null && clone.GetType() != original.GetType()) clone = null;
			}

			if (clone == null)
			{
				clone = CreateClone(original, project, options);
				if (_cloneSubcategories && original is Category category)
				{
					_clones[original] = clone;
					foreach (var subcategory in category.Categories) ((Category)clone).Categories.Add((Category)Clone(subcategory, project, options, false));
				}
				if (addToProject && clone is GarvetroKeyedEntity keyedClone) project.AddKeyedEntity(keyedClone);
			}
			_clones[original] = clone;
			return clone;
		}

		/// <summary>The copies of the entities, in their order.</summary>
		public List<T> GetClones<T>(IEnumerable<T> originals, Project project, GarvetroEntityCloneOptions options) where T : GarvetroEntity
		{
			return originals.Select(original => (T)Clone(original, project, options, true)).ToList();
		}

		static GarvetroEntity CreateClone(GarvetroEntity original, Project project, GarvetroEntityCloneOptions options)
		{
			switch (original)
			{
				case Reference reference: return new Reference(project, reference, options);
				case Person person: return new Person(project, person, options);
				case Keyword keyword: return new Keyword(project, keyword, options);
				case Publisher publisher: return new Publisher(project, publisher, options);
				case Periodical periodical: return new Periodical(project, periodical, options);
				case SeriesTitle seriesTitle: return new SeriesTitle(project, seriesTitle, options);
				case Library library: return new Library(project, library, options);
				case Group group: return new Group(project, group, options);
				case Category category: return new Category(project, category, options);
				case KnowledgeItem knowledgeItem: return new KnowledgeItem(project, knowledgeItem, options);
				case Location location: return new Location(project, location, options);
				case Annotation annotation: return new Annotation(project, annotation, options);
				default: return CreateOtherClone(original, project, options);
			}
		}

		/// <summary>Copies of the entity types not named above (task items, links, import groups).</summary>
		private static partial GarvetroEntity CreateOtherClone(GarvetroEntity original, Project project, GarvetroEntityCloneOptions options);
	}

	public static class GarvetroEntityCloneExtension
	{
		/// <summary>A copy of the entity for <paramref name="project"/>, made in the current copying run (see <see cref="ClonePool"/>).</summary>
		public static T Clone<T>(this T entity, Project project, GarvetroEntityCloneOptions options) where T : GarvetroEntity
		{
			return (T)ClonePool.Instance.Clone(entity, project, options, true);
		}
	}
}
