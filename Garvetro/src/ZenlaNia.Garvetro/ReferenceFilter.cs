using System.Collections.Generic;
using System.Linq;

namespace ZenlaNia.Garvetro
{
	/// <summary>What a reference filter was made from.</summary>
	public enum ReferenceFilterTypeInternal
	{
		/// <summary>The references cited in a publication (format publication, TeX publication).</summary>
		CitedReferences,
		/// <summary>The references a saved search finds (search form, Select).</summary>
		SavedSearch
	}

	/// <summary>
	/// A filter of the project window's reference list: the references it holds, or with <see cref="Invert"/> all the others.
	/// </summary>
	public class ReferenceFilter
	{
		readonly HashSet<Reference> _references;

		public ReferenceFilter(IEnumerable<Reference> references, ReferenceFilterTypeInternal filterType)
		{
			_references = new HashSet<Reference>(references ?? Enumerable.Empty<Reference>());
			FilterType = filterType;
		}

		public ReferenceFilterTypeInternal FilterType { get; }

		/// <summary>The filter lets through the references it does not hold.</summary>
		public bool Invert { get; set; }

		/// <summary>Whether the filter lets the reference through.</summary>
		public bool Matches(Reference reference) => _references.Contains(reference) != Invert;
	}

	/// <summary>The filters of the project window's reference list: a reference is listed when every filter lets it through.</summary>
	public class ReferenceFilterSet
	{
		public ZenlaNia.Collections.NotificationCollection<ReferenceFilter> Filters { get; } = new ZenlaNia.Collections.NotificationCollection<ReferenceFilter>();

		public bool HasFilter => Filters.Count > 0;

		public IEnumerable<Reference> Apply(IEnumerable<Reference> references) => references.Where(reference => Filters.All(filter => filter.Matches(reference)));
	}
}
