/*
 * Groups the filter lists for each category of a cloud project. It can also expand a filter whose
 * criteria hold several semicolon-separated values into one filter per value.
 */
using System.Collections.Generic;
using System.Linq;

namespace ZenlaNia.Garvetro
{
	public class CloudProjectFilterOptions
	{
		#region Properties

		/// <summary>
		/// These lists start out null, and nothing in this class creates them.
		/// </summary>
		public List<CloudFilter<CloudAnnotationFilterType>> AnnotationFilter { get; set; }

		public List<CloudFilter<CloudCategoryFilterType>> CategoryFilter { get; set; }

		public List<CloudFilter<CloudKeywordFilterType>> KeywordFilter { get; set; }

		public List<CloudFilter<CloudKnowledgeItemFilterType>> KnowledgeItemFilter { get; set; }

		public List<CloudFilter<CloudLibraryFilterType>> LibraryFilter { get; set; }

		public List<CloudFilter<CloudLocationFilterType>> LocationFilter { get; set; }

		public List<CloudFilter<CloudPeriodicalFilterType>> PeriodicalFilter { get; set; }

		public List<CloudFilter<CloudPersonFilterType>> PersonFilter { get; set; }

		public List<CloudFilter<CloudPublisherFilterType>> PublisherFilter { get; set; }

		public List<CloudFilter<CloudReferenceFilterType>> ReferenceFilter { get; set; }

		public List<CloudFilter<CloudSeriesTitleFilterType>> SeriesTitleFilter { get; set; }

		public List<CloudFilter<CloudTaskItemFilterType>> TaskItemFilter { get; set; }

		#endregion

		/// <summary>
		/// Makes one filter per semicolon piece, keeping the FilterType and trimming each piece.
		/// Empty pieces stay, so Criteria "a; b;" gives "a", "b" and "". A null list or a null
		/// Criteria throws.
		/// </summary>
		internal static IEnumerable<CloudFilter<T>> SplitBySemicolon<T>(List<CloudFilter<T>> input)
		{
			return input.SelectMany(filter => filter.Criteria.Split(';'), (filter, split) => new { filter, split })
						.Select(a => new { a, trimmed = a.split.Trim() })
						.Select(a => new CloudFilter<T> { FilterType = a.a.filter.FilterType, Criteria = a.trimmed });
		}
	}
}
