using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ZenlaNia.Garvetro.DataExchange.Export.Nvivo.Models;

namespace ZenlaNia.Garvetro.DataExchange.Export.Nvivo.Services
{
	/// <summary>Writes a project's references as sources and memos into its NVivo database. Its implementation is the cloud host's.</summary>
	public interface ISourceService
	{
		/// <summary>The location of the reference whose attachment becomes its PDF source, or null when none does.</summary>
		Location GetLocationMatchWithShortTitle(Reference reference);

		Task CreateTextSourceAsync(Reference reference, Guid folderId, Guid classificationFolderId);

		PdfDocument ProducePdfDocument(byte[] data, List<AnnotationWithKnowledgeItem> annotationWithKnowledgeItems);

		Task CreatePdfSourceAsync(PdfDocument pdfDocument, Reference reference, Guid folderId, Guid classificationFolderId, Guid referenceId);

		Task CreateMemoAsync(PdfDocument pdfDocument, List<PdfDocument> additionalPdfs, Guid memoId, Reference reference, Guid memosFolderId, Guid classificationFolderId);
	}
}
