using Azure.Storage.Blobs;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZenlaNia.Garvetro.DataExchange.Export.Nvivo
{
	/// <summary>
	/// Exports a project into an NVivo project database: folders, sources (PDF or text), memos, categories and the
	/// references' metadata. The PDFs are read from the project's blob container.
	/// </summary>
	public interface INvivoExporter
	{
		Task<bool> RunAsync(Project project, BlobContainerClient projectContainer, IEnumerable<KnowledgeItem> knowledgeItems);
	}
}
