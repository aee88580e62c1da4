using System.Collections.Generic;

namespace ZenlaNia.Garvetro.DataExchange.Export.Nvivo.Models
{
	/// <summary>The layout of a classification: its columns (the attributes) and its rows (the classified items), in order.</summary>
	public class CategoryLayout
	{
		public List<CategoryLayoutRow> ListColumns { get; set; }
		public List<CategoryLayoutRow> ListRows { get; set; }
	}
}
