using System;
using System.Linq;
using System.Runtime.Serialization;
using ZenlaNia.Garvetro.Metadata;

namespace ZenlaNia.Garvetro
{
	/// <summary>A person or organization (author, editor, ...) of a project.</summary>
	[DataContract]
	public sealed partial class Person : GarvetroKeyedEntity<Person, PersonPropertyDescriptor, PersonPropertyId>
	{
		internal PersonData _valueData = new PersonData();

		#region Constructors

		public Person(Project project) : base(project) { }

		/// <summary>An entity with a known id whose values are filled in afterwards (loading; <paramref name="loadData"/> is false there).</summary>
		internal Person(Project project, Guid id, bool loadData) : base(project, id, false) { }

		/// <summary>
		/// A shallow copy is enough because PersonData holds only strings and a bool.
		/// </summary>
		internal Person(Project project, Person template, GarvetroEntityCloneOptions options) : base(project, template, options) => _valueData = template._valueData.Clone();

		#endregion

		#region Properties

		public string LastName
		{
			get => _valueData.LastName;
			set => Set(ref _valueData.LastName, value, PersonPropertyDescriptor.LastName);
		}

		public string FirstName
		{
			get => _valueData.FirstName;
			set => Set(ref _valueData.FirstName, value, PersonPropertyDescriptor.FirstName);
		}

		public string MiddleName
		{
			get => _valueData.MiddleName;
			set => Set(ref _valueData.MiddleName, value, PersonPropertyDescriptor.MiddleName);
		}

		public string Prefix
		{
			get => _valueData.Prefix;
			set => Set(ref _valueData.Prefix, value, PersonPropertyDescriptor.Prefix);
		}

		public string Suffix
		{
			get => _valueData.Suffix;
			set => Set(ref _valueData.Suffix, value, PersonPropertyDescriptor.Suffix);
		}

		public string Abbreviation
		{
			get => _valueData.Abbreviation;
			set => Set(ref _valueData.Abbreviation, value, PersonPropertyDescriptor.Abbreviation);
		}

		public string Notes
		{
			get => _valueData.Notes;
			set => Set(ref _valueData.Notes, value, PersonPropertyDescriptor.Notes);
		}

		/// <summary>
		/// The key keeps every part and its position, while FullName drops empty parts. Two persons
		/// can therefore show the same full name under different keys.
		/// </summary>
		public override string Key => BuildKey(LastName, FirstName, MiddleName, Prefix, Suffix);

		public override string FullName => BuildFullName(LastName, FirstName, MiddleName, Prefix, Suffix);

		public override bool IsBound => Project != null && Project.Persons.Contains(this);
		#endregion

		public Person(Project project, string lastName) : this(project, lastName, null) { }

		public Person(Project project, string lastName, string firstName) : this(project)
		{
			_valueData.LastName = PersonPropertyDescriptor.LastName.Clean(lastName);
			// Set on the fields directly, so the constructor raises no change event.
			_valueData.FirstName = PersonPropertyDescriptor.FirstName.Clean(firstName);
		}

		/// <summary>"Last, First Middle Prefix Suffix"; the parts present, white space normalized.</summary>
		internal static string BuildFullName(string lastName, string firstName, string middleName, string prefix, string suffix)
		{
			// Empty or null parts are skipped, so there are no double spaces. Example: ("Mann",
			// "Thomas", "", null, "") → given part "Thomas".
			var given = string.Join(" ", new[] { firstName, middleName, prefix, suffix }.Where(part => !string.IsNullOrEmpty(part)));
			// With no given part the result is the last name alone, or "" when that is null.
			if (string.IsNullOrEmpty(given)) return lastName ?? string.Empty;
			if (string.IsNullOrEmpty(lastName)) return given;
			// Example: ("Mann", "Thomas", ...) → "Mann, Thomas"; ("", "Thomas", ...) → "Thomas".
			return lastName + ", " + given;
		}

		/// <summary>The key keeps the name parts apart, so "Mann, Thomas" and "Thomas Mann" (as one last name) differ.</summary>
		internal static string BuildKey(string lastName, string firstName, string middleName, string prefix, string suffix)
		{
			// Example: ("Mann", "Thomas", null, null, null) → "Mann|Thomas|||", while the last
			// name "Thomas Mann" alone → "Thomas Mann||||". A null part and an empty part give the
			// same key.
			return string.Join("|", lastName ?? string.Empty, firstName ?? string.Empty, middleName ?? string.Empty, prefix ?? string.Empty, suffix ?? string.Empty);
		}
	}

	/// <summary>The stored values of a <see cref="Person"/>.</summary>
	[Serializable]
	internal sealed class PersonData
	{
		public string LastName = string.Empty;
		public string FirstName = string.Empty;
		public string MiddleName = string.Empty;
		public string Prefix = string.Empty;
		public string Suffix = string.Empty;
		public string Abbreviation = string.Empty;
		public string Notes = string.Empty;
		public bool Protected;

		public PersonData Clone() => (PersonData)MemberwiseClone();
	}
}
