using System.Linq;

namespace ZenlaNia.Garvetro
{
	/// <summary>
	/// Represents a clone set that is used to clone <see cref="ConceptBase"/> or <see cref="ProjectEntity"/> instances.
	/// </summary>
	internal class CloneSet<T> where T: GarvetroEntity, IGarvetroEntity<T>
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="CloneSet{T}"/> class.
		/// </summary>
		/// <param name="original">The entity to be cloned.</param>
		/// <param name="clone">The clone of the entity.</param>
		public CloneSet(T original, T clone)
		{
			// Original and clone are stored as given; neither is checked for null or for being
			// different objects.
			this.Original = original;
			this.Clone = clone;
		}

		#endregion

		#region Properties

		/// <summary>
		/// The clone of the original.
		/// </summary>
		public T Clone { get; private set; }

		/// <summary>
		/// The original that should be cloned.
		/// </summary>
		public T Original { get; private set; }

		#endregion
	}

	/// <summary>
	/// Represents a category clone set.
	/// </summary>
	internal class CategoryCloneSet : CloneSet<Category>
	{
		#region Constructors

		/// <summary>
		/// Pairs a category with its copy; no behaviour is added beyond the base pair.
		/// </summary>
		public CategoryCloneSet(Category original, Category clone) : base(original, clone)
		{
		}

		#endregion
	}

	/// <summary>
	/// Represents a keyed entity clone set.
	/// </summary>
	/// <typeparam name="T">A class derived from <see cref="GarvetroKeyedEntity"/> that implements <see cref="IGarvetroKeyedEntity{T}"/>.</typeparam>
	internal class KeyedEntityCloneSet<T> : CloneSet<T> where T : GarvetroKeyedEntity, IGarvetroKeyedEntity<T>
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="KeyedEntityCloneSet{T}"/> class.
		/// </summary>
		/// <param name="original">The keyed entity used to create the clone set.</param>
		/// <param name="clone">The clone that will be used to create the clone set.</param>
		public KeyedEntityCloneSet(T original, T clone) : base(original, clone)
		{
		}

		#endregion
	}
}
