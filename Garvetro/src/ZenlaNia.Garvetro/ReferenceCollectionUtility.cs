using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenlaNia.Garvetro
{
	internal static class ReferenceCollectionUtility
	{
		/// <summary>
		/// Whether a reference has the identifier that a picker found on a page: a DOI (it holds a slash; case is ignored) or an
		/// ISBN (hyphens and spaces are ignored).
		/// </summary>
		internal static bool ContainsIdentifier(this IEnumerable<Reference> references, string identifier)
		{
			if (string.IsNullOrWhiteSpace(identifier)) return false;
			identifier = identifier.Trim();
			if (identifier.Contains("/")) return references.Any(reference => string.Equals(reference.Doi, identifier, StringComparison.OrdinalIgnoreCase));
			var isbn = new Isbn(identifier);
			return isbn.Normalized.Length > 0 && references.Any(reference => isbn.Equals(reference.Isbn));
		}
	}
}
