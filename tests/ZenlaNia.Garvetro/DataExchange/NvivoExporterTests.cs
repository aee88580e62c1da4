using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Azure.Storage.Blobs;
using Xunit;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.DataExchange.Export.Nvivo;
using ZenlaNia.Garvetro.DataExchange.Export.Nvivo.Models;
using ZenlaNia.Garvetro.DataExchange.Export.Nvivo.Repositories;
using ZenlaNia.Garvetro.DataExchange.Export.Nvivo.Services;
using ZenlaNia.Garvetro.DataExchange.Export.Nvivo.Utils;

namespace Garvetro.Tests.DataExchange
{
	/// <summary>
	/// The cloud web job's part is played here. It hands the exporter its NVivo database services (in memory,
	/// recording what they are given) and the project's blob container (a LocalServer on this machine).
	/// </summary>
	public class NvivoExporterTests
	{
		[Fact]
		public async Task ExportHandsFoldersSourcesCategoriesAndMetadataToTheServices()
		{
			var pdf = Encoding.ASCII.GetBytes("%PDF-1.4 paper");
			// Only the paper blob exists. Any other path answers 404 with the BlobNotFound error
			// code, so the lost attachment's download fails.
			using (var blobs = new LocalServer(context =>
			{
				var response = context.Response;
				if (context.Request.Url.AbsolutePath != "/account/project/paper-blob")
				{
					response.StatusCode = 404;
					response.AddHeader("x-ms-error-code", "BlobNotFound");
					return;
				}
				// Headers the blob client reads from a download answer.
				response.AddHeader("Content-Disposition", "attachment; filename=\"Paper.PDF\"");
				response.AddHeader("x-ms-blob-type", "BlockBlob");
				response.AddHeader("ETag", "\"1\"");
				response.AddHeader("Last-Modified", DateTime.UtcNow.ToString("R"));
				response.ContentType = "application/pdf";
				response.ContentLength64 = pdf.Length;
				// A HEAD request gets the headers and length only, and the body goes with GET
				// alone.
				if (context.Request.HttpMethod == "GET") response.OutputStream.Write(pdf, 0, pdf.Length);
			}))
			using (var project = new Project())
			{
				var theory = new Category(project, "Theory");
				project.Categories.Add(theory);

				var article = new Reference(project, ReferenceType.JournalArticle) { Title = "Waves", Year = "2019-05-01" };
				project.References.Add(article);
				article.Authors.Add(new Person(project, "Mann", "Thomas"));
				article.Authors.Add(new Person(project, "Fischer"));
				article.Keywords.Add(new Keyword(project, "Novel"));
				article.Keywords.Add(new Keyword(project, "History"));

				var book = new Reference(project, ReferenceType.Book) { Title = "Paper" };
				project.References.Add(book);
				var paper = RemoteAttachment(book, "paper-blob");
				var marked = new Annotation(paper);
				var idea = new Annotation(paper);
				paper.Annotations.Add(marked);
				paper.Annotations.Add(idea);
				var quotation = new KnowledgeItem(book, QuotationType.DirectQuotation) { CoreStatement = "Claim" };
				var thought = new KnowledgeItem(book, QuotationType.Idea);
				book.Quotations.Add(quotation);
				book.Quotations.Add(thought);
				quotation.Categories.Add(theory);
				// These links tie each knowledge item to the annotation that marks it in the PDF.
				project.EntityLinks.Add(quotation, marked, EntityLink.PdfKnowledgeItemIndication);
				project.EntityLinks.Add(thought, idea, EntityLink.PdfKnowledgeItemIndication);

				// Its attachment's blob is gone: the reference becomes a text source after all.
				var lost = new Reference(project, ReferenceType.Book) { Title = "Zettel" };
				project.References.Add(lost);
				RemoteAttachment(lost, "lost-blob");

				var host = new Host();
				// One Host plays all six services, so every call lands in the same lists.
				var exporter = new NvivoExporter(host, host, host, host, host, host);
				// The container is "/account/project" on the local server, so the paper blob is
				// asked for at "/account/project/paper-blob".
				var container = new BlobContainerClient(new Uri(blobs.Address + "/account/project"));
				Assert.True(await exporter.RunAsync(project, container, project.AllKnowledgeItems.ToList()));

				// The project's schema is dropped before it is created, both keyed by the
				// project's key.
				Assert.Equal(new[] { "drop " + project.Key, "create " + project.Key }, host.Schema);
				var folders = host.Folders.ToDictionary(folder => folder.Name);
				// The folder names are unique here, so the ToDictionary above does not throw.
				Assert.Equal(new[] { "References", "Garvetro", "Reference Memos", "Reference" }, host.Folders.Select(folder => folder.Name));
				var sourcesFolder = folders["References"].Id;
				var classification = folders["Reference"].Id;
				Assert.Equal(51, folders["Reference"].TypeId);
				Assert.Equal(classification, host.ExtendedItems.Single().Item_Id);
				Assert.Contains("EndNoteReferenceType", host.ExtendedItems.Single().Properties);
				// Categories are created under the Garvetro folder.
				Assert.Equal(folders["Garvetro"].Id, host.CategoriesParent);
				Assert.Equal(new[] { theory }, host.Categories);

				// Every reference gets a layout row (in the project's order); one whose attachment matched gets a second one, its memo's.
				var memoOf = host.MetadataMemoIds;
				Assert.Equal(new[] { article.Id, book.Id, memoOf[book.Id], lost.Id, memoOf[lost.Id] }, host.Layout.ListRows.Select(row => row.Identifier));
				// OrderId counts from 0 across all rows, the memo rows included.
				Assert.Equal(new[] { 0, 1, 2, 3, 4 }, host.Layout.ListRows.Select(row => row.OrderId));
				Assert.Equal(classification, host.LayoutClassification);

				// One value for each attribute of each reference, in the NVivo (EndNote) form.
				var values = host.Metadata.Where(value => value.SourceId == article.Id).ToDictionary(value => value.AttributeId, value => value.AttributeValue);
				// ToDictionary throws on a repeated attribute, so this also proves that each
				// attribute has one value.
				Assert.Equal(ListAttributes.ListAttributeDictionary.Count, values.Count);
				string Value(string attribute) => values[ListAttributes.ListAttributeDictionary[attribute]];
				// Authors appear as "Last, First" joined by "; ", and an author without a first
				// name is the last name alone.
				Assert.Equal("Mann, Thomas; Fischer", Value("Author"));
				Assert.Equal("Novel; History", Value("Keywords"));
				// Only the year of "2019-05-01" is kept.
				Assert.Equal("2019", Value("Year"));
				Assert.Equal("Waves", Value("Title"));
				Assert.Equal("JournalArticle", Value("Reference Type"));

				// The unmatched reference and the one whose blob is gone are text sources; the PDF carries the
				// quotation's annotation (not the idea's) and goes to its memo under the memo id of its layout row.
				Assert.Equal(new[] { (article.Id, sourcesFolder, classification), (lost.Id, sourcesFolder, classification) }, host.TextSources.OrderBy(source => source.Item1 == lost.Id));
				var source = host.PdfSources.Single();
				// The PDF source is the attachment's location id, filed under the book, in the
				// sources folder and the classification.
				Assert.Equal((paper.Id, book.Id, sourcesFolder, classification, book.Id), (source.Document.LocationId, source.Reference.Id, source.FolderId, source.ClassificationId, source.ReferenceId));
				Assert.Equal(pdf, source.Document.Data);
				var annotation = source.Document.Annotations.Single();
				Assert.Equal((quotation.Id.ToString(), book.Id.ToString(), marked, QuotationType.DirectQuotation, "Claim"), (annotation.KnowledgeItemId, annotation.ReferenceId, annotation.Annotation, annotation.QuotationType, annotation.CoreStatement));
				Assert.Equal(new[] { theory }, annotation.Categories);
				var memo = host.Memos.Single();
				// The book has one attachment, so the memo gets no additional PDFs.
				Assert.Equal((source.Document, 0, memoOf[book.Id], folders["Reference Memos"].Id), (memo.Document, memo.AdditionalPdfs.Count, memo.MemoId, memo.FolderId));
			}
		}

		/// <summary>
		/// An electronic-address location marked as a remote attachment, whose address is the
		/// blob's name in the container.
		/// </summary>
		static Location RemoteAttachment(Reference reference, string blobName)
		{
			var location = new Location(reference, LocationType.ElectronicAddress, blobName, string.Empty);
			location.Address.LinkedResourceType = LinkedResourceType.AttachmentRemote;
			reference.Locations.Add(location);
			return location;
		}

		/// <summary>A PDF as the host's source service prepares it: its bytes and the annotations to mark in it.</summary>
		sealed class HostPdf : PdfDocument
		{
			public byte[] Data;
			public List<AnnotationWithKnowledgeItem> Annotations;
		}

		/// <summary>The host's services over an NVivo database, here lists of what they were given.</summary>
		sealed class Host : INvivoSchemaService, IFolderService, ISourceService, ICategoryService, IMetadataService, IRepository<ExtendedItem>
		{
			public readonly List<string> Schema = new List<string>();
			public readonly List<Folder> Folders = new List<Folder>();
			public readonly List<ExtendedItem> ExtendedItems = new List<ExtendedItem>();
			public List<Category> Categories;
			public Guid CategoriesParent, LayoutClassification;
			public CategoryLayout Layout;
			public readonly List<MetaData> Metadata = new List<MetaData>();
			/// <summary>
			/// Each call stores one source's values, and the first row's SourceId keys the memo id.
			/// An empty list would throw.
			/// </summary>
			public readonly Dictionary<Guid, Guid> MetadataMemoIds = new Dictionary<Guid, Guid>();
			public readonly List<(Guid, Guid, Guid)> TextSources = new List<(Guid, Guid, Guid)>();
			public readonly List<(HostPdf Document, Reference Reference, Guid FolderId, Guid ClassificationId, Guid ReferenceId)> PdfSources = new List<(HostPdf, Reference, Guid, Guid, Guid)>();
			public readonly List<(PdfDocument Document, List<PdfDocument> AdditionalPdfs, Guid MemoId, Guid FolderId)> Memos = new List<(PdfDocument, List<PdfDocument>, Guid, Guid)>();

			public Task DropSchemaAsync(string projectKey) => Record(() => Schema.Add("drop " + projectKey));
			public Task CreateSchemaAsync(string projectKey) => Record(() => Schema.Add("create " + projectKey));
			public Task CreateFolderRangeAsync(IEnumerable<Folder> folders, string projectKey) => Record(() => Folders.AddRange(folders));
			public Task CreateAsync(ExtendedItem item, string projectKey) => Record(() => ExtendedItems.Add(item));
			public Task CreateAllCategoriesAsync(IEnumerable<Category> categories, Guid parentFolderId, Project project) => Record(() => { Categories = categories.ToList(); CategoriesParent = parentFolderId; });
			public Task CreateCategoryLayoutAsync(Guid classificationFolderId, CategoryLayout categoryLayout, string projectKey) => Record(() => { Layout = categoryLayout; LayoutClassification = classificationFolderId; });
			public Task CreateAllAttributesAsync(Guid classificationFolderId, string projectKey) => Task.CompletedTask;
			/// <summary>
			/// One layout column for each list attribute, whose id and order are both its position.
			/// </summary>
			public List<CategoryLayoutRow> CreateCategoryLayoutColumnAttributesAsync() => ListAttributes.ListAttributeDictionary.Select((attribute, i) => new CategoryLayoutRow { Identifier = attribute.Value, Id = i, OrderId = i, Size = -1 }).ToList();
			public Task AssignListAttributeValueToSourcesAsync(List<MetaData> sourceMetaData, string projectKey, Dictionary<(Guid attributeId, string value), Guid> listValueAlreadyExisted, Guid memoId) =>
				Record(() => { Metadata.AddRange(sourceMetaData); MetadataMemoIds[sourceMetaData[0].SourceId] = memoId; });

			/// <summary>
			/// The first remote attachment counts as the match, whatever its short title.
			/// </summary>
			public Location GetLocationMatchWithShortTitle(Reference reference) => reference.Locations.FirstOrDefault(Predicates.CheckForAttachmentRemote());
			public Task CreateTextSourceAsync(Reference reference, Guid folderId, Guid classificationFolderId) => Record(() => TextSources.Add((reference.Id, folderId, classificationFolderId)));
			public PdfDocument ProducePdfDocument(byte[] data, List<AnnotationWithKnowledgeItem> annotationWithKnowledgeItems) => new HostPdf { Data = data, Annotations = annotationWithKnowledgeItems };
			public Task CreatePdfSourceAsync(PdfDocument pdfDocument, Reference reference, Guid folderId, Guid classificationFolderId, Guid referenceId) => Record(() => PdfSources.Add(((HostPdf)pdfDocument, reference, folderId, classificationFolderId, referenceId)));
			public Task CreateMemoAsync(PdfDocument pdfDocument, List<PdfDocument> additionalPdfs, Guid memoId, Reference reference, Guid memosFolderId, Guid classificationFolderId) => Record(() => Memos.Add((pdfDocument, additionalPdfs, memoId, memosFolderId)));

			/// <summary>
			/// Every record is made under the host's lock, so calls from parallel tasks cannot
			/// corrupt the lists.
			/// </summary>
			Task Record(Action action)
			{
				lock (this) action();
				return Task.CompletedTask;
			}
		}
	}
}
