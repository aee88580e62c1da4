using System;
using System.Linq;
using System.Runtime.Serialization;
using ZenlaNia.Collections;
using ZenlaNia.Garvetro.Metadata;

namespace ZenlaNia.Garvetro
{
	/// <summary>A series title of a project.</summary>
	[DataContract]
	public sealed partial class SeriesTitle : GarvetroKeyedEntity<SeriesTitle, SeriesTitlePropertyDescriptor, SeriesTitlePropertyId>
	{
		/// <summary>
		/// The values live in one separate object so that the cloning constructor can copy them in
		/// one step.
		/// </summary>
		internal SeriesTitleData _valueData = new SeriesTitleData();

		#region Constructors

		/// <summary>
		/// Chains with Guid.Empty as the id. The editors collection is built in the chained
		/// constructor.
		/// </summary>
		public SeriesTitle(Project project) : this(project, Guid.Empty, false) { }

		/// <summary>An entity with a known id whose values are filled in afterwards (loading; <paramref name="loadData"/> is false there).</summary>
		internal SeriesTitle(Project project, Guid id, bool loadData) : base(project, id, false)
		{
			// Every change to the editors is reported as a change of the Editors property, with no
			// old value.
			_editors = new ParentedKeyedGarvetroEntityCollection<Person, SeriesTitle>(this, e => OnPropertyChanged(SeriesTitlePropertyDescriptor.Editors, null, e));
		}

		internal SeriesTitle(Project project, SeriesTitle template, GarvetroEntityCloneOptions options) : base(project, template.Id, options.CreateNewId)
		{
			// A shallow copy is enough because every field is a string.
			_valueData = template._valueData.Clone();
			_editors = new ParentedKeyedGarvetroEntityCollection<Person, SeriesTitle>(this, e => OnPropertyChanged(SeriesTitlePropertyDescriptor.Editors, null, e));
			// Each editor is looked up by key in the target project. An existing person is reused;
			// otherwise a clone is added to project.Persons, so cloning never duplicates a person
			// already there.
			_editors.AddRange(template._editors.Select(person => project.Persons.FindKey(person.Key) ?? project.Persons.Add(new Person(project, person, options))));
			// The template's creation and modification info is kept only when the options don't
			// ask for it to be renewed.
			if (!options.UpdateCreationAndModificationInfo) CloneCreationAndModificationInfo(template);
		}
		#endregion

		#region Properties

		public string Name
		{
			get => _valueData.Name;
			set => Set(ref _valueData.Name, value, SeriesTitlePropertyDescriptor.Name);
		}

		public string Notes
		{
			get => _valueData.Notes;
			set => Set(ref _valueData.Notes, value, SeriesTitlePropertyDescriptor.Notes);
		}

		/// <summary>The series title's standard abbreviation (the table's StandardAbbreviation column).</summary>
		public string StandardAbbreviation => _valueData.StandardAbbreviation;

		/// <summary>
		/// The name is the key, so two titles with the same name have the same key.
		/// </summary>
		public override string Key => Name;

		public override string FullName => Name;

		public override bool IsBound => Project != null && Project.SeriesTitles.Contains(this);
		#endregion

		public SeriesTitle(Project project, string name) : this(project)
		{
			// The cleaned name is written straight into the values, so no property change is
			// raised during construction.
			_valueData.Name = SeriesTitlePropertyDescriptor.Name.Clean(name);
		}

		/// <summary>
		/// Every constructor assigns this: the name constructor chains through the project
		/// constructor.
		/// </summary>
		internal ParentedKeyedGarvetroEntityCollection<Person, SeriesTitle> _editors;

		public ParentedKeyedGarvetroEntityCollection<Person, SeriesTitle> Editors => _editors;
	}

	/// <summary>The stored values of a <see cref="SeriesTitle"/>.</summary>
	[Serializable]
	internal sealed class SeriesTitleData
	{
		public string Name = string.Empty;
		public string Notes = string.Empty;
		public string StandardAbbreviation = string.Empty;

		public SeriesTitleData Clone() => (SeriesTitleData)MemberwiseClone();
	}
}
