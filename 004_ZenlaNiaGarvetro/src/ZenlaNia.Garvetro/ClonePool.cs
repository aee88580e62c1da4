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
	public sealed class ClonePool
	{
		[ThreadStatic]
		static ClonePool _instance;

		readonly Dictionary<GarvetroEntity, GarvetroEntity> _clones = new Dictionary<GarvetroEntity, GarvetroEntity>();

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
				clone = project.FindId(original.Id);
				if (clone != null && clone.GetType() != original.GetType()) clone = null;
			}

			if (clone == null)
			{
				clone = CreateClone(original, project, options);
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
				default: throw new NotSupportedException("Entities of type " + original.GetType().Name + " cannot be copied.");
			}
		}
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
