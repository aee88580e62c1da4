using System;
using System.Runtime.Serialization;
using ZenlaNia.Garvetro.Metadata;

namespace ZenlaNia.Garvetro
{
	/// <summary>A publisher of a project.</summary>
	[DataContract]
	public sealed partial class Publisher : GarvetroKeyedEntity<Publisher, PublisherPropertyDescriptor, PublisherPropertyId>
	{
		internal PublisherData _valueData = new PublisherData();

		#region Constructors

		public Publisher(Project project) : base(project) { }

		/// <summary>An entity with a known id whose values are filled in afterwards (loading; <paramref name="loadData"/> is false there).</summary>
		internal Publisher(Project project, Guid id, bool loadData) : base(project, id, false) { }

		/// <summary>
		/// A shallow copy is enough because PublisherData holds only immutable strings.
		/// </summary>
		internal Publisher(Project project, Publisher template, GarvetroEntityCloneOptions options) : base(project, template, options) => _valueData = template._valueData.Clone();

		#endregion

		#region Properties

		public string Name
		{
			get => _valueData.Name;
			set => Set(ref _valueData.Name, value, PublisherPropertyDescriptor.Name);
		}

		public string Notes
		{
			get => _valueData.Notes;
			set => Set(ref _valueData.Notes, value, PublisherPropertyDescriptor.Notes);
		}

		/// <summary>
		/// The key is the name, so publishers with the same name share a key.
		/// </summary>
		public override string Key => Name;

		public override string FullName => Name;

		public override bool IsBound => Project != null && Project.Publishers.Contains(this);
		#endregion

		public Publisher(Project project, string name) : this(project)
		{
			// Set on the field directly, so the constructor raises no change event.
			_valueData.Name = PublisherPropertyDescriptor.Name.Clean(name);
		}
	}

	/// <summary>The stored values of a <see cref="Publisher"/>.</summary>
	[Serializable]
	internal sealed class PublisherData
	{
		public string Name = string.Empty;
		public string Notes = string.Empty;

		public PublisherData Clone() => (PublisherData)MemberwiseClone();
	}
}
