using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using ZenlaNia.Collections;

namespace ZenlaNia.Garvetro
{
	/// <summary>
	/// The base of every entity of a <see cref="Project"/>: identity, owning project, creation and modification
	/// info, entity links, and the change tracking that marks the project dirty.
	/// </summary>
	[DataContract]
	public abstract partial class GarvetroEntity
	{
		Guid _id;
		[NonSerialized]
		Project _project;
		internal string _createdBy;
		internal DateTime _createdOn;
		internal string _modifiedBy;
		internal DateTime _modifiedOn;

		#region Constructors

		protected GarvetroEntity(Project project) : this(project, Guid.Empty, true) { }

		/// <param name="id">The id to keep, unless <paramref name="createNewId"/> asks for a new one (or it is empty).</param>
		protected GarvetroEntity(Project project, Guid id, bool createNewId)
		{
			_project = project;
			_id = createNewId || id == Guid.Empty ? Guid.NewGuid() : id;
			_createdOn = _modifiedOn = DateTime.Now;
			_createdBy = _modifiedBy = project?.CurrentUserContactKey ?? string.Empty;
		}

		/// <summary>A copy of <paramref name="template"/>: its id unless the options ask for a new one, its creation and modification info unless they renew it.</summary>
		protected GarvetroEntity(Project project, GarvetroEntity template, GarvetroEntityCloneOptions options) : this(project, template.Id, options.CreateNewId)
		{
			if (!options.UpdateCreationAndModificationInfo) CloneCreationAndModificationInfo(template);
		}

		#endregion

		#region Properties

		public Guid Id => _id;

		public Project Project => _project;

		public string CreatedBy { get => _createdBy; internal set => _createdBy = value; }

		public DateTime CreatedOn { get => _createdOn; internal set => _createdOn = value; }

		public string ModifiedBy { get => _modifiedBy; internal set => _modifiedBy = value; }

		public DateTime ModifiedOn { get => _modifiedOn; internal set => _modifiedOn = value; }

		/// <summary>The project member who created the entity (by <see cref="CreatedBy"/> key).</summary>
		public ContactInfo Created => Project?.GetContact(_createdBy);

		/// <summary>The project member who last modified the entity (by <see cref="ModifiedBy"/> key).</summary>
		public ContactInfo Modified => Project?.GetContact(_modifiedBy);

		public virtual string FullName => ToString();

		/// <summary>True while the entity is part of its project (added to the project's collection).</summary>
		public virtual bool IsBound => false;

		/// <summary>While true, property changes are tracked but no PropertyChanged event is raised.</summary>
		internal bool IsPropertyChangeNotificationSuspended { get; set; }

		#endregion

		#region Methods

		/// <summary>Drops all event subscribers (when the entity leaves its project).</summary>
		internal virtual void ReleaseEvents() { }

		internal void SetProject(Project project) => _project = project;

		internal void SetId(Guid id) => _id = id;

		internal void CloneCreationAndModificationInfo(GarvetroEntity template)
		{
			_createdBy = template._createdBy;
			_createdOn = template._createdOn;
			_modifiedBy = template._modifiedBy;
			_modifiedOn = template._modifiedOn;
		}

		/// <summary>Stamps the current user and time as the last modification (bound entities only, unless <paramref name="force"/>).</summary>
		internal void UpdateModificationInfo(bool force)
		{
			if (!force && !IsBound) return;
			_modifiedOn = DateTime.Now;
			_modifiedBy = Project?.CurrentUserContactKey ?? _modifiedBy;
		}

		/// <summary>Records a property change of a bound entity in the project's change map, which makes the project dirty.</summary>
		internal void TrackModification(IPropertyChangedEventArgs e)
		{
			if (!IsBound) return;
			Project?.PersistenceManager?.TrackModified(this, e?.Property);
		}

		#endregion
	}

	/// <summary>An entity that is unique in its project by its <see cref="Key"/> (person, keyword, publisher...).</summary>
	[DataContract]
	public abstract class GarvetroKeyedEntity : GarvetroEntity
	{
		protected GarvetroKeyedEntity(Project project) : base(project) { }

		protected GarvetroKeyedEntity(Project project, Guid id, bool createNewId) : base(project, id, createNewId) { }

		protected GarvetroKeyedEntity(Project project, GarvetroEntity template, GarvetroEntityCloneOptions options) : base(project, template, options) { }

		/// <summary>The identity of the entity's content: entities with equal keys (ignoring case) are the same.</summary>
		public abstract string Key { get; }

		public override string ToString() => FullName;
	}
}
