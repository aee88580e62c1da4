using System.Collections.Generic;

namespace ZenlaNia.Garvetro.DataExchange.Export.Nvivo.Models
{
	/// <summary>An annotation of a PDF together with the knowledge item (quotation, comment, summary) that it marks.</summary>
	public class AnnotationWithKnowledgeItem
	{
		public string KnowledgeItemId { get; set; }
		public string CoreStatement { get; set; }
		public UpdateType CoreStatementUpdateType { get; set; }
		public string ReferenceId { get; set; }
		public IEnumerable<Category> Categories { get; set; }
		public Annotation Annotation { get; set; }
		public QuotationType QuotationType { get; set; }
	}
}
