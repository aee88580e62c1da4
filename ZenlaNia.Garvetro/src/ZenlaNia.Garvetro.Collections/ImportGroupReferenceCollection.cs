using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenlaNia.Garvetro.Collections
{
	/// <summary>The references that came into the project with one import.</summary>
	[Serializable]
	public sealed class ImportGroupReferenceCollection : ParentedGarvetroEntityCollection<Reference, ImportGroup>
	{
		internal ImportGroupReferenceCollection(ImportGroup importGroup)
			: base(importGroup, null) { }

		/// <summary>Copies of the references for <paramref name="project"/>, made in the current copying run.</summary>
		internal List<Reference> CloneCollection(Project project, GarvetroEntityCloneOptions options)
		{
			return this.Select(reference => (Reference)ClonePool.Instance.Clone(reference, project, options, false)).ToList();
		}
	}
}
