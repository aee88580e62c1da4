using System;

namespace ZenlaNia.Garvetro.DataExchange.Export.Nvivo.Models
{
	/// <summary>An entry of a classification's layout: the item it shows, its position and its size (-1 the default).</summary>
	public class CategoryLayoutRow
	{
		public Guid Identifier { get; set; }
		public int Id { get; set; }
		public int OrderId { get; set; }
		public bool Hidden { get; set; }
		public int Size { get; set; }
	}
}
