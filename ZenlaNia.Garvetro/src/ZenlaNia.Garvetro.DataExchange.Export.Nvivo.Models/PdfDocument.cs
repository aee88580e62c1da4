using System;

namespace ZenlaNia.Garvetro.DataExchange.Export.Nvivo.Models
{
	/// <summary>
	/// A PDF attachment made ready for the NVivo project by the source service (ISourceService.ProducePdfDocument),
	/// stamped with the location it came from.
	/// </summary>
	public class PdfDocument
	{
		public Guid LocationId { get; set; }
	}
}
