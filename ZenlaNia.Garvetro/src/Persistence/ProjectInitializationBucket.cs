/*
 * A plain data holder with no logic of its own: two boolean flags plus a set of sequences of
 * (Guid, Guid, int) tuples, one sequence per kind of pairing named by each property. Whatever
 * fills and reads the class decides what the Guids and the int mean and what the flags trigger.
 */
using System;
using System.Collections.Generic;

namespace ZenlaNia.Garvetro.Persistence
{
	/// <summary>
	/// The class has no access modifier, so it is internal and visible only inside its assembly.
	/// </summary>
	class ProjectInitializationBucket
	{
		public bool NeedsReordering { get; set; }
		public bool NeedsReorderingOfCategoryAndKeywordKnowledgeItems { get; set; }
		/// <summary>
		/// Every tuple property has the same shape and none is initialized, so each stays null
		/// until a caller assigns it.
		/// </summary>
		public IEnumerable<Tuple<Guid, Guid, int>> CategoryCategoryTuples { get; set; }
		public IEnumerable<Tuple<Guid, Guid, int>> ImportGroupReferenceTuples { get; set; }
		public IEnumerable<Tuple<Guid, Guid, int>> KnowledgeItemCategoryTuples { get; set; }
		public IEnumerable<Tuple<Guid, Guid, int>> KnowledgeItemGroupTuples { get; set; }
		public IEnumerable<Tuple<Guid, Guid, int>> KnowledgeItemKeywordTuples { get; set; }
		public IEnumerable<Tuple<Guid, Guid, int>> ReferenceAuthorTuples { get; set; }
		public IEnumerable<Tuple<Guid, Guid, int>> ReferenceCategoryTuples { get; set; }
		public IEnumerable<Tuple<Guid, Guid, int>> ReferenceCollaboratorTuples { get; set; }
		public IEnumerable<Tuple<Guid, Guid, int>> ReferenceEditorTuples { get; set; }
		public IEnumerable<Tuple<Guid, Guid, int>> ReferenceGroupTuples { get; set; }
		public IEnumerable<Tuple<Guid, Guid, int>> ReferenceKeywordTuples { get; set; }
		public IEnumerable<Tuple<Guid, Guid, int>> ReferenceOrganizationTuples { get; set; }
		public IEnumerable<Tuple<Guid, Guid, int>> ReferenceOthersInvolvedTuples { get; set; }
		public IEnumerable<Tuple<Guid, Guid, int>> ReferencePublisherTuples { get; set; }
		public IEnumerable<Tuple<Guid, Guid, int>> ReferenceReferenceTuples { get; set; }
		public IEnumerable<Tuple<Guid, Guid, int>> SeriesTitleEditorTuples { get; set; }
	}
}
