using System.Collections.Generic;
using ZenlaNia.Garvetro.Metadata;

namespace ZenlaNia.Garvetro.Search
{
	/// <summary>The references that a search found in one field (<see cref="QueryEngine.Search"/>).</summary>
	public class SearchResultGroup
	{
		public SearchResultGroup(ReferencePropertyDescriptor field, IList<Reference> references)
		{
			Field = field;
			References = references;
		}

		public ReferencePropertyDescriptor Field { get; }

		public IList<Reference> References { get; }

		public override string ToString() => $"{Field.PropertyName} ({References.Count})";
	}
}
