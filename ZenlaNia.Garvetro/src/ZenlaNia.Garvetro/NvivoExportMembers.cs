using System;
using System.Linq;
using Azure.Storage.Blobs.Specialized;

namespace ZenlaNia.Garvetro
{
	// The members of the object model that the NVivo export (DataExchange/Export/Nvivo/NvivoExporter.cs) reads.

	public sealed partial class Reference
	{
		internal string _affiliation;

		/// <summary>The authors' affiliation, as kept in the reference's Affiliation column.</summary>
		public string Affiliation => _affiliation ?? string.Empty;
	}

	public sealed partial class KnowledgeItem
	{
		/// <summary>The id of the PDF annotation that marks the knowledge item (its "PdfKnowledgeItem" link); null for none.</summary>
		public Guid? DataContractAnnotationId => (Project?.EntityLinks.FirstOrDefault(link => link.Source == this && link.Indication == EntityLink.PdfKnowledgeItemIndication && link.Target is Annotation)?.Target as Annotation)?.Id;
	}

	public sealed partial class LinkedResource
	{
		/// <summary>Reads a cloud attachment's attributes (<see cref="Properties"/>) from its blob in the project's container.</summary>
		public void FetchAttributesFromBlob(BlockBlobClient blob)
		{
			Properties.FileName = LinkedResourceUtility.FileNameFromContentDisposition(blob.GetProperties().Value.ContentDisposition);
		}
	}
}
