using System;

namespace ZenlaNia.Garvetro.DataExchange.Export.Nvivo.Models
{
	/// <summary>The extended properties (an XML properties document) of an item of the NVivo project.</summary>
	public class ExtendedItem
	{
		public Guid Item_Id { get; set; }
		public string Properties { get; set; }
	}
}
