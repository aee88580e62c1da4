using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using ZenlaNia.Garvetro.Metadata;

namespace ZenlaNia.Garvetro
{
	/// <summary>A keyword of a project.</summary>
	[DataContract]
	public sealed partial class Keyword : GarvetroKeyedEntity<Keyword, KeywordPropertyDescriptor, KeywordPropertyId>
	{
		internal KeywordData _valueData = new KeywordData();

		#region Constructors

		public Keyword(Project project) : base(project) { }

		/// <summary>An entity with a known id whose values are filled in afterwards (loading; <paramref name="loadData"/> is false there).</summary>
		internal Keyword(Project project, Guid id, bool loadData) : base(project, id, false) { }

		internal Keyword(Project project, Keyword template, GarvetroEntityCloneOptions options) : base(project, template, options) => _valueData = template._valueData.Clone();

		#endregion

		#region Properties

		public string Name
		{
			get => _valueData.Name;
			set => Set(ref _valueData.Name, value, KeywordPropertyDescriptor.Name);
		}

		public string Notes
		{
			get => _valueData.Notes;
			set => Set(ref _valueData.Notes, value, KeywordPropertyDescriptor.Notes);
		}

		public override string Key => Name;

		public override string FullName => Name;

		public override bool IsBound => Project != null && Project.Keywords.Contains(this);
		#endregion

		public Keyword(Project project, string name) : this(project)
		{
			_valueData.Name = KeywordPropertyDescriptor.Name.Clean(name);
		}

		/// <summary>The knowledge items that carry this keyword.</summary>
		public IEnumerable<KnowledgeItem> KnowledgeItems => Project == null ? Enumerable.Empty<KnowledgeItem>() : Project.AllKnowledgeItems.Where(item => item.Keywords.Contains(this));

		/// <summary>The knowledge items that carry this keyword in their order there, as the save stores them.</summary>
		internal IEnumerable<KnowledgeItem> _knowledgeItems => KnowledgeItems;
	}

	/// <summary>The stored values of a <see cref="Keyword"/>.</summary>
	[Serializable]
	internal sealed class KeywordData
	{
		public string Name = string.Empty;
		public string Notes = string.Empty;

		public KeywordData Clone() => (KeywordData)MemberwiseClone();
	}
}
