using System;

namespace ZenlaNia.Garvetro.DataExchange.Export.Nvivo.Models
{
	/// <summary>The value of one attribute for one source (a reference).</summary>
	public class MetaData
	{
		public Guid SourceId { get; set; }
		public Guid AttributeId { get; set; }
		public string AttributeValue { get; set; }
	}
}
