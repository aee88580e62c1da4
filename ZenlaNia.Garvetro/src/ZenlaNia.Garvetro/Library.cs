using System;
using System.Runtime.Serialization;
using ZenlaNia.Garvetro.Metadata;

namespace ZenlaNia.Garvetro
{
	/// <summary>A library where locations of references are held.</summary>
	[DataContract]
	public sealed partial class Library : GarvetroKeyedEntity<Library, LibraryPropertyDescriptor, LibraryPropertyId>
	{
		internal LibraryData _valueData = new LibraryData();

		#region Constructors

		public Library(Project project) : base(project) { }

		/// <summary>An entity with a known id whose values are filled in afterwards (loading; <paramref name="loadData"/> is false there).</summary>
		internal Library(Project project, Guid id, bool loadData) : base(project, id, false) { }

		/// <summary>
		/// The copy gets its own LibraryData. A shallow copy is enough here because every field is
		/// an immutable string.
		/// </summary>
		internal Library(Project project, Library template, GarvetroEntityCloneOptions options) : base(project, template, options) => _valueData = template._valueData.Clone();

		#endregion

		#region Properties

		public string Name
		{
			get => _valueData.Name;
			set => Set(ref _valueData.Name, value, LibraryPropertyDescriptor.Name);
		}

		public string Abbreviation
		{
			get => _valueData.Abbreviation;
			set => Set(ref _valueData.Abbreviation, value, LibraryPropertyDescriptor.Abbreviation);
		}

		public string Notes
		{
			get => _valueData.Notes;
			set => Set(ref _valueData.Notes, value, LibraryPropertyDescriptor.Notes);
		}

		/// <summary>
		/// The key is the name alone, so two libraries with the same name have the same key.
		/// </summary>
		public override string Key => Name;

		public override string FullName => Name;

		/// <summary>
		/// Having a project is not enough: the library is bound only once it is in
		/// Project.Libraries.
		/// </summary>
		public override bool IsBound => Project != null && Project.Libraries.Contains(this);
		#endregion

		public Library(Project project, string name) : this(project)
		{
			// Written to the field directly, so the constructor raises no change event; the name
			// is still cleaned as the setter's path would clean it.
			_valueData.Name = LibraryPropertyDescriptor.Name.Clean(name);
		}
	}

	/// <summary>The stored values of a <see cref="Library"/>.</summary>
	[Serializable]
	internal sealed class LibraryData
	{
		public string Name = string.Empty;
		public string Abbreviation = string.Empty;
		public string Notes = string.Empty;

		public LibraryData Clone() => (LibraryData)MemberwiseClone();
	}
}
