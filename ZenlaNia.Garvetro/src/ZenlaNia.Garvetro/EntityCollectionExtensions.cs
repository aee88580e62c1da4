using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenlaNia.Garvetro
{
	/// <summary>Short forms of adding to and finding in the entity lists of a reference and the category lists.</summary>
	public static class EntityCollectionExtensions
	{
		/// <summary>Adds a location of the type, with its address (or nothing) and call number.</summary>
		public static Location Add(this ReferenceSubEntityCollection<Location> locations, LocationType locationType, string address, string callNumber)
		{
			return locations.Add(new Location(locations.Parent, locationType, address, callNumber));
		}

		/// <summary>Adds a library location: the library (the project's one of the same name, if there is one) and the call number.</summary>
		public static Location Add(this ReferenceSubEntityCollection<Location> locations, Library library, string callNumber)
		{
			var location = new Location(locations.Parent, LocationType.Library, null, callNumber);
			location.Library = locations.Project.Libraries.Add(library);
			return locations.Add(location);
		}

		/// <summary>True if one of the locations has the full name (address, or library and call number).</summary>
		public static bool Exists(this IEnumerable<Location> locations, string fullName)
		{
			return locations.Any(location => string.Equals(location.FullName, fullName, StringComparison.Ordinal));
		}

		/// <summary>Adds an organization of the name (a person entity with only a last name).</summary>
		public static Person Add(this ParentedKeyedGarvetroEntityCollection<Person, Reference> persons, string name)
		{
			return persons.Add(new Person(persons.Project) { LastName = name });
		}

		/// <summary>Adds the keyword of the name (the project's one, if it has it).</summary>
		public static Keyword Add(this ParentedKeyedGarvetroEntityCollection<Keyword, Reference> keywords, string name)
		{
			return keywords.Add(new Keyword(keywords.Project, name));
		}

		/// <summary>The first category of the name (ignoring case); null if there is none.</summary>
		public static Category FindName(this IEnumerable<Category> categories, string name)
		{
			return categories.FirstOrDefault(category => string.Equals(category.Name, name, StringComparison.OrdinalIgnoreCase));
		}
	}
}
