/*
 * Pairs a filter type with criteria text, and can parse that text as a comma-separated list of
 * GUIDs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenlaNia.Garvetro
{
	public class CloudFilter<T>
	{
		#region Properties

		public T FilterType { get; set; }
		public string Criteria { get; set; }

		#endregion
		internal IEnumerable<Guid> GetGuidIds()
		{
		    IEnumerable<string> result;
			var ids = Criteria.Split(',');

			result = ids.Select(id => new { id, trimmed = id.Trim() })
						.Where(a => !string.IsNullOrEmpty(a.trimmed)) 
						.Select(a => a.trimmed);


			Guid guid = Guid.Empty;
			// Select reads the guid that TryParse just wrote inside Where; this works because LINQ
			// passes each id through both steps before the next one. Ids that fail to parse are
			// dropped.
			return result.Where(id => Guid.TryParse(id, out guid)).Select(id => guid);
		}
	}
}
