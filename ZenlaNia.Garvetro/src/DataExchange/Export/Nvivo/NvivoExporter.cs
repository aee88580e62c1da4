/*
 * Exports a project's references into a per-project schema. RunAsync drops and recreates that
 * schema, then writes a fixed set of folders, folder properties, categories and attributes. It
 * then runs two phases of work. The first phase, for each reference, starts a metadata write, adds
 * category layout rows and creates a text source when no location matches; all these tasks are
 * awaited together. The second phase walks the references in packs of 20 and, for matched
 * locations with an address, downloads PDF attachments from the blob container and writes a PDF
 * source plus a memo. The generated per-reference id from phase one is reused in phase two through
 * a dictionary built before any awaiting.
 */
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Specialized;
using ZenlaNia.ApplicationInsights;
using ZenlaNia.Garvetro.DataExchange.Export.Nvivo.Models;
using ZenlaNia.Garvetro.DataExchange.Export.Nvivo.Repositories;
using ZenlaNia.Garvetro.DataExchange.Export.Nvivo.Services;
using ZenlaNia.Garvetro.DataExchange.Export.Nvivo.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;


namespace ZenlaNia.Garvetro.DataExchange.Export.Nvivo
{
    /// <summary>
    /// Coordinates the folder, source, schema, category and metadata services; it holds no per-run
    /// state, since every run builds its lists and dictionaries locally inside RunAsync.
    /// </summary>
    public class NvivoExporter : INvivoExporter
    {
        /// <summary>
        /// Injected collaborators that do the actual schema and data writes; the exporter only
        /// decides what is written, where and in which order.
        /// </summary>
        private readonly IFolderService _folderService;
        private readonly ISourceService _sourceService;
        private readonly INvivoSchemaService _nvivoSchemaService;
        private readonly ICategoryService _categoryService;
        private readonly IMetadataService _metadataService;
        private readonly IRepository<ExtendedItem> _extendedItemRepository;
        /// <summary>
        /// Fixed property block written as the extended item of the "Reference" classification
        /// folder created in RunAsync; its content is passed through unchanged.
        /// </summary>
        private const string EXTENDED_REFERENCE_FOLDER_PROPERTIES = "<Properties xmlns=\"http://qsr.com.au/XMLSchema.xsd\"><Property Key=\"EndNoteReferenceType\" Value=\"-1\" /></Properties>";

		public NvivoExporter(IFolderService folderService, ISourceService sourceService,
			ICategoryService categoryService,
			INvivoSchemaService nvivoSchemaService,
			IMetadataService metadataService,
			IRepository<ExtendedItem> extendedItemRepository)
		{
			// Assignments only; the constructor does not check any dependency for null, so a
			// missing service fails at first use in RunAsync.
			_folderService = folderService;
			_sourceService = sourceService;
			_nvivoSchemaService = nvivoSchemaService;
            _categoryService = categoryService;
            _metadataService = metadataService;
            _extendedItemRepository = extendedItemRepository;
        }

        /// <summary>
        /// Runs the whole export for one project and returns true when every phase-one task
        /// completes; phase-two work is awaited pack by pack, and failures inside it are absorbed
        /// per reference.
        /// </summary>
        public async Task<bool> RunAsync(Project project, BlobContainerClient projectContainer, IEnumerable<KnowledgeItem> knowledgeItems)
        {
            // The reference count in the trace enumerates project.References once more before any
            // work starts.
            Telemetry.TrackTrace($"Common {project.Key}: Start NvivoExporter, References: {project.References.Count()}");

            // Dropping before creating gives each run an empty schema, so ids from a previous
            // export cannot collide with the new Guid.NewGuid values below; both calls are awaited
            // because every later write targets this schema.
            await _nvivoSchemaService.DropSchemaAsync(project.Key);
            await _nvivoSchemaService.CreateSchemaAsync(project.Key);

            // Collects started tasks so that independent writes run concurrently and are awaited
            // together at the end of each phase.
            var taskList = new List<Task>();

			// Folders are gathered first and written in one range call rather than one call per
			// folder.
			var folders = new List<Folder>();

			// Root id: 89288984-4637-42A8-8999-FCB8334BDA68
			var rootSourceFolderId = new Guid("89288984-4637-42A8-8999-FCB8334BDA68");

            // Root for  Classification Folders id: F1450EED-D162-4CC9-B45D-6724156F7220
            var rootClassificationFolderId = new Guid("F1450EED-D162-4CC9-B45D-6724156F7220");

			// Folder References: AB7761CA-DF74-4CF1-BAFF-88FFA178A8E6
			var fileReferenceFolderId = new Guid("AB7761CA-DF74-4CF1-BAFF-88FFA178A8E6");
			// Holds the sources created for references, both text and PDF; its parent is the fixed
			// root source folder id above.
			folders.Add(new Folder { Id = fileReferenceFolderId, Name = "References", Description = string.Empty, ParentId = rootSourceFolderId, TypeId = 0 });

            // Folder Garvetro: 42331E9D-E369-4ACA-AC1A-AADC29F7FAEC
            var garvetroFolderId = new Guid("42331E9D-E369-4ACA-AC1A-AADC29F7FAEC");
            // Parent folder handed to CreateAllCategoriesAsync, so the project's categories are
            // written beneath it.
            folders.Add(new Folder { Id = garvetroFolderId, Name = "Garvetro", Description = string.Empty, ParentId = rootClassificationFolderId, TypeId = 0 });

            // Folder Reference Memos: EF83C078-9542-4F47-AADA-9BC43370ABA6
            var rootMemoFolderId = new Guid("873A1261-0A3E-4AAD-BA0B-ED541EB4D56F");
            var referenceMemosFolderId = new Guid("EF83C078-9542-4F47-AADA-9BC43370ABA6");
            // Receives the memos created alongside each PDF source in phase two.
            folders.Add(new Folder { Id = referenceMemosFolderId, Name = "Reference Memos", Description = string.Empty, ParentId = rootMemoFolderId, TypeId = 0 });

            // Folder Reference at Classification: A2C9FE51-DE16-44F4-AE2E-BB3BF74D94B5
            var rootReferenceFileClassificationFolderId = new Guid("72218145-56BB-4FFA-A6D5-348F5D4766F1");
            var referenceFileClassificationFolderId = new Guid("A2C9FE51-DE16-44F4-AE2E-BB3BF74D94B5");
			// Unlike the other three folders this one has TypeId 51; it is the classification
			// folder used for attributes, the category layout and every source's classification.
			folders.Add(new Folder { Id = referenceFileClassificationFolderId, Name = "Reference", Description = string.Empty, ParentId = rootReferenceFileClassificationFolderId, TypeId = 51 });

			// Started, not awaited here; it completes together with the other phase-one tasks at
			// the Task.WhenAll below.
			taskList.Add(_folderService.CreateFolderRangeAsync(folders, project.Key));

            // Add Folder PropertyValues
            // Folder reference at Classification
            var extendedItem = new ExtendedItem { Item_Id = referenceFileClassificationFolderId, Properties = EXTENDED_REFERENCE_FOLDER_PROPERTIES };
            // Attaches the constant property block to the classification folder through Item_Id.
            taskList.Add(_extendedItemRepository.CreateAsync(extendedItem, project.Key));

            //Attributes
            taskList.Add(_categoryService.CreateAllCategoriesAsync(project.AllCategories, garvetroFolderId, project));
            taskList.Add(_metadataService.CreateAllAttributesAsync(referenceFileClassificationFolderId, project.Key));

            // Running counter for layout rows, used as both Id and OrderId. Example: three
            // references where only the first and third match a location give rows 0 (ref 1), 1
            // (ref 1 generated id), 2 (ref 2), 3 (ref 3), 4 (ref 3 generated id).
            int memoId = 0;
            var categoryLayoutRows = new List<CategoryLayoutRow>();
            // One dictionary instance, keyed by attribute id and value, is passed to every
            // metadata call in the loop, so repeated list values across references are looked up
            // in the same map.
            var stringGuidDictionary = new Dictionary<(Guid attributeId, string value), Guid>();
            // Maps each reference id to the id generated for it here; the same id is used for the
            // bottom layout row, the metadata call and, in phase two, the memo.
            var referenceMemoIdDictionary = new Dictionary<Guid, Guid>();

            foreach (Reference reference in project.References)
            {
                // The match decides the path for the reference: no match means a text source now,
                // a match means a second layout row now and a possible PDF source in phase two.
                var matchedLocation = _sourceService.GetLocationMatchWithShortTitle(reference);

                Guid referenceId = Guid.NewGuid();
                // Dictionary.Add throws on a repeated key, so a reference id that appears twice in
                // project.References stops the export here.
                referenceMemoIdDictionary.Add(reference.Id, referenceId);

                // Create rich metadata for each reference
                taskList.Add(AssignListAttributeValueToSourceAsync(reference, project.Key, stringGuidDictionary, referenceId));

                // Prepare CategoryLayout
                CategoryLayoutRow topRow = new CategoryLayoutRow { Identifier = reference.Id, Id = memoId, OrderId = memoId, Hidden = false, Size = -1 };
                // Incremented right after each row so Id and OrderId stay dense and ascending.
                memoId++;
                categoryLayoutRows.Add(topRow);
                if (matchedLocation != null)
                {
                    // The second row is identified by the generated id rather than the reference
                    // id, tying it to the memo created later with that same id.
                    CategoryLayoutRow bottomRow = new CategoryLayoutRow { Identifier = referenceId, Id = memoId, OrderId = memoId, Hidden = false, Size = -1 };
                    memoId++;
                    categoryLayoutRows.Add(bottomRow);
                }
                if (matchedLocation == null)
                {
                    // Unmatched references get a text source immediately and are skipped in phase
                    // two, where only matched locations lead to work.
                    taskList.Add(_sourceService.CreateTextSourceAsync(reference, fileReferenceFolderId, referenceFileClassificationFolderId));
                }
            }

            // Row Orders must be in ascending sequence and correspond to the tree order as they appear.
            var categoryLayout = new CategoryLayout();
            // Columns come from the metadata service, and the rows are the list built in the loop
            // in the order the references were enumerated.
            categoryLayout.ListColumns = _metadataService.CreateCategoryLayoutColumnAttributesAsync();
            categoryLayout.ListRows = categoryLayoutRows;

            // Written against the classification folder, the same folder that holds the
            // attributes.
            taskList.Add(_categoryService.CreateCategoryLayoutAsync(referenceFileClassificationFolderId, categoryLayout, project.Key));

            // Ends phase one; an exception from any of these tasks propagates out of RunAsync
            // before any PDF work begins.
            await Task.WhenAll(taskList);
            // Cleared so the list can be reused for the packs of phase two.
            taskList.Clear();

            // Caps how many PDF source tasks run at once, since each task downloads and holds
            // attachment bytes in memory.
            int numOfTaskEachPack = 20;
            int i = 0;
            List<Reference> references;
            do
            {
                // Packs are taken by Skip and Take over project.References on each pass. Example:
                // 45 references give packs covering items 0 to 19, 20 to 39, 40 to 44, and then an
                // empty pack that ends the loop.
                references = project.References.Skip(i).Take(numOfTaskEachPack).ToList();
                i += numOfTaskEachPack;
                foreach (Reference reference in references)
                {
                    // The match is computed again here rather than stored from phase one, so it
                    // relies on GetLocationMatchWithShortTitle returning the same result for the
                    // same reference.
                    Location matchedLocation = _sourceService.GetLocationMatchWithShortTitle(reference);

                    if (matchedLocation != null)
                    {
                        // Only a matched location with a non-empty address leads to a PDF task;
                        // the address also serves as the blob name in produceAllPdfDocumentAsync.
                        if(!string.IsNullOrEmpty(matchedLocation.Address.UriString))
                        {
                            var annotationWithKnowledgeItems = GetAnnotationsByKnowledgeItems(reference, knowledgeItems, matchedLocation.Annotations);
                            // The lookup cannot miss for a reference seen in phase one, because
                            // that loop added an entry for every reference before adding anything
                            // else.
                            taskList.Add(CreatePdfSourceAsync(reference, projectContainer, matchedLocation, fileReferenceFolderId, referenceMemosFolderId, referenceFileClassificationFolderId, annotationWithKnowledgeItems, knowledgeItems, project.Key, referenceMemoIdDictionary[reference.Id]));
                        }
                    }
                }
                // An empty pack, including the final one, skips the await and only serves to end
                // the loop.
                if (taskList.Any())
                {
                    await Task.WhenAll(taskList);
                    taskList.Clear();
                }

            } while (references != null && references.Any());

            // Phase-two failures do not reach this point as exceptions, because
            // CreatePdfSourceAsync catches and tracks them per reference.
            return true;
        }

        /// <summary>
        /// Formats a location as its reference's short title converted to plain text, the reference
        /// id after "#" in brackets, and the location's full name after "&gt;".
        /// </summary>
        private static string LocationToMessageString(Location location)
        {
            var refTitlePlainText = RtfUtility.HtmlToPlainTextNUglify(location.Reference.ShortTitle, false, false);

            return $"{refTitlePlainText} [#{location.Reference.Id}] > {location.FullName}";
        }

        /// <summary>
        /// Produces PDF documents for every remote attachment of the reference, uses the one
        /// belonging to the matched location as the main PDF source, and hands the rest to the
        /// memo; without that PDF it falls back to a text source.
        /// </summary>
        private async Task CreatePdfSourceAsync(Reference reference, BlobContainerClient projectContainer, Location location, Guid folderId, Guid referenceMemosFolderId, Guid referenceFileClassificationFolderId, List<AnnotationWithKnowledgeItem> annotationWithKnowledgeItems, IEnumerable<KnowledgeItem> knowledgeItems, string projectKey, Guid memoId)
        {
            // The "S" and "E" traces bracket the work for one reference, so a start without an end
            // in telemetry cannot come from a caught exception, which still reaches the end trace.
            Telemetry.TrackTrace($"Common {projectKey}: CreatePdfSourceAsync {reference.Id} S");

            try
            {
                List<PdfDocument> pdfDocuments = await produceAllPdfDocumentAsync(reference, projectContainer, knowledgeItems);

                // If more than one document carries the matched location's id, only the first is
                // used as the source.
                var pdfDocument = pdfDocuments.Where(pdf => pdf.LocationId == location.Id).FirstOrDefault();

                if (pdfDocument != null)
                {
                    // Every other downloaded PDF of the same reference is passed to the memo
                    // instead of becoming its own source.
                    var additionalPdfs = pdfDocuments.Where(pdf => pdf.LocationId != location.Id).ToList();
                    Telemetry.TrackTrace($"Common {projectKey}: CreatePdfSourceAsync {reference.Id} doc");
                    // Source and memo are written concurrently and both must finish before this
                    // reference counts as done.
                    await Task.WhenAll(
                        _sourceService.CreatePdfSourceAsync(pdfDocument, location.Reference, folderId, referenceFileClassificationFolderId, reference.Id),
                        _sourceService.CreateMemoAsync(pdfDocument, additionalPdfs, memoId, reference, referenceMemosFolderId, referenceFileClassificationFolderId)
                    );
                }
                else
                {
                    // Reached when the matched location's blob is missing or is not a PDF, so the
                    // reference still gets a source, as a text source.
                    await _sourceService.CreateTextSourceAsync(reference, folderId, referenceFileClassificationFolderId);
                }
            }
            catch (Exception ex)
            {
                // Catching here keeps one failing reference from faulting the whole pack's
                // Task.WhenAll and stopping the remaining references.
                Telemetry.TrackException(ex);
            }

            // Written after both success and caught failure, since the catch block does not return
            // or rethrow.
            Telemetry.TrackTrace($"Common {projectKey}: CreatePdfSourceAsync {reference.Id} E");
        }

        /// <summary>
        /// Downloads each remote attachment of the reference whose blob exists and whose file name
        /// ends in ".pdf", and turns it into a PdfDocument tagged with its location id.
        /// </summary>
        private async Task<List<PdfDocument>> produceAllPdfDocumentAsync(Reference reference, BlobContainerClient projectContainer, IEnumerable<KnowledgeItem> knowledgeItems)
        {
            // The predicate decides which locations count as remote attachments; other locations
            // are never downloaded.
            List<Location> remoteLocationList = reference.Locations.Where(Predicates.CheckForAttachmentRemote()).ToList();

            var pdfDocuments = new List<PdfDocument>();

            foreach (var location in remoteLocationList)
            {
                // For all remote attachments
                var linkedResourceBlob = projectContainer.GetBlockBlobClient(location.Address.UriString);

                // A missing blob is skipped without a trace, so the reference can end up with
                // fewer documents than attachments.
                if (await linkedResourceBlob.ExistsAsync())
                {
                    // For all attachments that are present
                    location.Address.FetchAttributesFromBlob(linkedResourceBlob);

                    var fileName = location.Address.Properties.FileName;

                    // Built before the extension check, so it is also computed for blobs that turn
                    // out not to be PDFs.
                    var annotationWithKnowledgeItems = GetAnnotationsByKnowledgeItems(location.Reference, knowledgeItems, location.Annotations);

                    // Lowercasing first makes the check case-insensitive: "Report.PDF" gives
                    // ".pdf" and is accepted, while "notes.docx" is skipped.
                    if (Path.GetExtension(fileName.ToLower()) == ".pdf")
                    {
                        byte[] resourceData;

                        using (var ms = new MemoryStream())
                        {
                            await linkedResourceBlob.DownloadToAsync(ms);
                            // DownloadToAsync leaves the stream positioned at its end, so it is
                            // rewound before reading the bytes back.
                            ms.Position = 0;


                            using (var br = new BinaryReader(ms))
                            {
                                // The length is cast to int, so the whole blob is read into one
                                // array of at most int range in size.
                                resourceData = br.ReadBytes((int)br.BaseStream.Length);
                            }
                        }
                        var pdfDocument = _sourceService.ProducePdfDocument(resourceData, annotationWithKnowledgeItems);

                        // The location id is what CreatePdfSourceAsync uses to tell the main PDF
                        // apart from the additional ones.
                        pdfDocument.LocationId = location.Id;

                        pdfDocuments.Add(pdfDocument);
                    }
                }
            }

            return pdfDocuments;
        }

        /// <summary>
        /// Builds one MetaData entry per attribute in ListAttributes.ListAttributeDictionary for
        /// the reference. Each dictionary key selects a case that maps it to a reference field,
        /// often depending on the reference type. All entries are then sent in one call together
        /// with the shared value dictionary and the generated id.
        /// </summary>
        private async Task AssignListAttributeValueToSourceAsync(Reference reference, string projectKey, Dictionary<(Guid attributeId, string value), Guid> listValueAlreadyExisted, Guid memoId)
        {

            List<MetaData> sourceMetaData = new List<MetaData>();

            foreach (var listAttribute in ListAttributes.ListAttributeDictionary)
            {
                // A key that matches no case, or a case that breaks early, leaves this empty
                // string as the written value.
                string value = "";
                switch (listAttribute.Key)
                {
                    // These attributes are always written with an empty value, whatever the
                    // reference holds.
                    case "Secondary Author":
                    case "Tertiary Author":
                    case "Type of Work":
                    case "Subsidiary Author":
                    case "Reprint Edition":
                    case "Reviewed Item":
                    case "Accession Number":
                    case "Label":
                    case "URL":
                    case "File Attachments":
                    case "Figure":
                    case "Caption":
                    case "Database Provider":
                    case "Added to Library":
                        value = "";
                        break;
                    case "ISBN/ISSN":
                        value = reference.Isbn.Value;
                        break;
                    case "Reference Type":
                        // The null-conditional operator yields null rather than an empty string
                        // when ReferenceType is null.
                        value = reference.ReferenceType?.ToString();
                        break;
                    case "Author":
                        // Court decisions take the periodical's name as author. Contributions in
                        // legal commentary leave it empty, because their authors are written under
                        // "Editor" instead.
                        if (reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.CourtDecision)
                        {
                            value = reference.Periodical?.FullName;
                        }
                        else if (reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.ContributionInLegalCommentary)
                        {
                            break;
                        }
                        else
                            value = string.Join("; ", reference.Authors.Where(a => !string.IsNullOrEmpty(a.FullName)).Select(a => a.FullName).ToList());
                        break;
                    case "Year":
                        // Archive material gets no year; for other types a string that
                        // DateTimeInformation.TryParse accepts is reduced to its year number, and
                        // any other string is copied unchanged.
                        if (reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.ArchiveMaterial)
                        {
                            break;
                        }
                        DateTime year;
                        if (DateTimeInformation.TryParse(reference.Year, out year))
                        {
                            value = year.Year.ToString();
                        }
                        else
                            value = reference.Year;
                        break;
                    case "Title":
                        // Each type listed in these conditions leaves the attribute empty, and
                        // every other type gets the mapped field.
                        if(reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.File ||
                            reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.ComputerProgram ||
                            reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.InterviewMaterial ||
                            reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.PersonalCommunication ||
                            reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.CourtDecision ||
                            reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.StatuteOrRegulation ||
                            reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.ContributionInLegalCommentary)
                        {
                            break;
                        }
                        value = reference.Title;
                        break;
                    case "Secondary Title":
                        if(reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.StatuteOrRegulation ||
                            reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.Patent ||
                            reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.Movie)
                        {
                            break;
                        }
                        value = reference.Subtitle;
                        break;
                    case "Place Published":
                        if (reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.ArchiveMaterial ||
                            reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.NewsAgencyReport ||
                            reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.InterviewMaterial ||
                            reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.PersonalCommunication ||
                            reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.PressRelease ||
                            reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.Manuscript ||
                            reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.Lecture)
                        {
                            break;
                        }
                        value = reference.PlaceOfPublication;
                        break;
                    case "Publisher":
                        if(reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.Movie || reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.NewsAgencyReport)
                        {
                            break;
                        }
                        value = string.Join("; ", reference.Publishers.Select(a => a.FullName).ToList());
                        break;
                    case "Volume":
                        // ArchiveMaterial and Contribution are excluded here but still get their
                        // volume written, under "Volume Number" below.
                        if (reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.ArchiveMaterial ||
                            reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.Contribution ||
                            reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.AudioOrVideoDocument ||
                            reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.ContributionInLegalCommentary ||
                            reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.Book ||
                            reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.BookEdited ||
                            reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.CollectedWorks ||
                            reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.ConferenceProceedings ||
                            reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.LegalCommentary ||
                            reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.Patent ||
                            reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.RadioPlay ||
                            reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.Broadcast ||
                            reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.Standard)
                        {
                            break;
                        }
                        value = reference.Volume;
                        break;
                    case "Number of Volumes":
                        if(reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.JournalArticle ||
                            reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.File)
                        {
                            break;
                        }
                        value = reference.NumberOfVolumes;
                        break;
                    case "Number":
                        // Reversed sense compared with the neighbouring cases: only the listed
                        // types get a number, and all others stay empty.
                        if (reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.CourtDecision ||
                            reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.JournalArticle ||
                            reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.SpecialIssue ||
                            reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.StatuteOrRegulation ||
                            reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.InternetDocument)
                        {
                            value = reference.Number;
                        }
                        break;
                    case "Pages":
                        // Uses the page range's formatted text rather than separate start and end
                        // pages.
                        value = reference.PageRange.PrettyString;
                        break;
                    case "Tertiary Title":
                        if (reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.ArchiveMaterial ||
                            reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.CourtDecision ||
                            reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.Patent ||
                            reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.PersonalCommunication ||
                            reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.ComputerProgram ||
                            reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.File)
                        {
                            break;
                        }
                        value = reference.TitleSupplement;
                        break;
                    case "Edition":
                        // Newspaper articles take their edition from Number; maps and standards
                        // stay empty; every other type uses Edition.
                        if(reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.NewspaperArticle)
                        {
                            value = reference.Number;
                            break;
                        }
                        else if(reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.Map ||
                            reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.Standard)
                        {
                            break;
                        }
                        value = reference.Edition;
                        break;
                    case "Date":
                        // InternetDocument is excluded here, but its Date is still written under
                        // "Last Updated".
                        if (reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.File ||
                            reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.Patent ||
                            reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.Thesis ||
                            reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.StatuteOrRegulation ||
                            reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.UnpublishedWork ||
                            reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.CourtDecision ||
                            reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.ArchiveMaterial ||
                            reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.InternetDocument)
                        {
                            break;
                        }
                        value = reference.Date;
                        break;
                    case "Short Title":
                        value = reference.ShortTitle;
                        break;
                    case "DOI":
                        value = reference.Doi;
                        break;
                    case "Original Publication":
                        value = reference.OriginalPublication;
                        break;
                    case "Custom 1":
                        value = reference.CustomField1;
                        break;
                    case "Custom 2":
                        value = reference.CustomField2;
                        break;
                    case "Custom 3":
                        value = reference.CustomField3;
                        break;
                    case "Custom 4":
                        value = reference.CustomField4;
                        break;
                    case "Custom 5":
                        value = reference.CustomField5;
                        break;
                    case "Custom 6":
                        value = reference.CustomField6;
                        break;
                    case "Custom 7":
                        // Conference proceedings take Custom 7 from SpecificField1 instead of
                        // CustomField7.
                        if (reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.ConferenceProceedings)
                        {
                            value = reference.SpecificField1;
                            break;
                        }
                        value = reference.CustomField7;
                        break;
                    case "Keywords":
                        // Keywords, like translators, editors and organizations, are joined with
                        // "; " after dropping empty names.
                        value = string.Join("; ", reference.Keywords.Where(k => !string.IsNullOrEmpty(k.FullName)).Select(a => a.FullName).ToList());
                        break;
                    case "Access Date":
                        value = reference.AccessDate;
                        break;
                    case "Custom 8":
                        value = reference.CustomField8;
                        break;
                    case "Custom 9":
                        value = reference.CustomField9;
                        break;
                    case "Translated Author":
                        value = string.Join("; ", reference.Translators.Where(t => !string.IsNullOrEmpty(t.FullName)).Select(a => a.FullName).ToList());
                        break;
                    case "Translated Title":
                        value = reference.TranslatedTitle;
                        break;
                    case "Name of Database":
                        value = reference.SourceOfBibliographicInformation;
                        break;
                    case "Language":
                        value = reference.Language;
                        break;
                    case "Last Updated":
                        // Only these two types get a value, each from a different date field; all
                        // other types stay empty.
                        if (reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.ContributionInLegalCommentary)
                        {
                            value = reference.Date2;
                        }
                        else if(reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.InternetDocument)
                        {
                            value = reference.Date;
                        }
                        break;
                    case "Author Address":
                        if(reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.PressRelease)
                        {
                            value = reference.SpecificField2;
                        }
                        break;
                    case "In":
                        // Null when the reference has no parent reference.
                        value = reference.ParentReference?.ShortTitle;
                        break;
                    case "Call Number":
                        // Collects the non-empty call numbers of all the reference's locations,
                        // not only the matched one.
                        value = string.Join("; ", reference.Locations.Where(l => !string.IsNullOrEmpty(l.CallNumber)).Select(a => a.CallNumber).ToList());
                        break;
                    case "Section":
                        if (reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.CourtDecision)
                        {
                            value = reference.SpecificField1;
                        }
                        break;
                    case "Conference Name":
                        if(reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.Lecture)
                        {
                            value = reference.SeriesTitle?.FullName;
                        }
                        else if(reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.ConferenceProceedings)
                        {
                            value = reference.SpecificField7;
                        }
                        break;
                    case "Country":
                        if(reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.Movie)
                        {
                            value = reference.SpecificField1;
                        }
                        break;
                    case "Editor":
                        // Contributions in legal commentary write their authors here, matching the
                        // empty "Author" case above; patents stay empty; every other type uses
                        // Editors.
                        if(reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.ContributionInLegalCommentary)
                        {
                            value = string.Join("; ", reference.Authors.Where(e => !string.IsNullOrEmpty(e.FullName)).Select(e => e.FullName).ToList());
                        }
                        else if(reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.Patent)
                        {
                            break;
                        }
                        else
                        {
                            value = string.Join("; ", reference.Editors.Where(e => !string.IsNullOrEmpty(e.FullName)).Select(e => e.FullName).ToList());
                        }
                        break;
                    case "Organization":
                        value = string.Join("; ", reference.Organizations.Where(o => !string.IsNullOrEmpty(o.FullName)).Select(o => o.FullName).ToList());
                        break;
                    case "Volume Number":
                        // Filled only for the two types that the "Volume" case excludes.
                        if(reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.ArchiveMaterial ||
                            reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.Contribution)
                        {
                            value = reference.Volume;
                        }
                        break;
                    case "Affiliation":
                        value = reference.Affiliation;
                        break;
                    case "Page count":
                        value = (string)reference.PageCount;
                        break;
                    case "Periodical":
                        // Court decisions skip this because their periodical is already written as
                        // the author.
                        if(reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.CourtDecision)
                        {
                            break;
                        }
                        value = reference.Periodical?.FullName;
                        break;
                    case "Dates":
                        if(reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.ConferenceProceedings)
                        {
                            value = reference.SpecificField4;
                        }
                        break;
                }

                // An entry is added for every attribute even when its value is empty or null, so
                // each reference gets a full set of rows.
                sourceMetaData.Add(new MetaData
                {
                    SourceId = reference.Id,
                    AttributeId = listAttribute.Value,
                    AttributeValue = value
                });
            }

            // The generated id from RunAsync travels with the metadata and links it to the same id
            // used for the layout row and the memo.
            await _metadataService.AssignListAttributeValueToSourcesAsync(sourceMetaData, projectKey, listValueAlreadyExisted, memoId);
        }
        /// <summary>
        /// Pairs each annotation with the knowledge item of the same reference that points to it,
        /// and adds that item's quotation categories; annotations without such an item are left
        /// out.
        /// </summary>
        private List<AnnotationWithKnowledgeItem> GetAnnotationsByKnowledgeItems(Reference reference, IEnumerable<KnowledgeItem> knowledgeItems, IEnumerable<Annotation> annotations)
        {
            List<AnnotationWithKnowledgeItem> annotationWithKnowledgeItems = new List<AnnotationWithKnowledgeItem>();

            // Only the four listed quotation types are kept; knowledge items of any other type
            // never produce a pair.
            List<KnowledgeItem> referenceKnowledgeItems = knowledgeItems.Where(x => x.Reference.Id == reference.Id && 
                                                                                (x.QuotationType == QuotationType.DirectQuotation ||
                                                                                x.QuotationType == QuotationType.IndirectQuotation ||
                                                                                x.QuotationType == QuotationType.Comment ||
                                                                                x.QuotationType == QuotationType.Summary
                                                                                )).ToList();
            // ToList never returns null, so only the count matters; with no matching items the
            // annotation loop is skipped and an empty list is returned.
            if (referenceKnowledgeItems != null && referenceKnowledgeItems.Count > 0)
            {
                foreach (var annotation in annotations)
                {
                    // When several knowledge items point to the same annotation, only the first
                    // one is used.
                    var knowLedgeItem = referenceKnowledgeItems.Where(x => x.DataContractAnnotationId == annotation.Id).FirstOrDefault();

                    if (knowLedgeItem is not null)
                    {
                        // The categories come from the reference's quotation that has the same id
                        // as the knowledge item.
                        var group = reference.Quotations.Where(x => x.Id == knowLedgeItem.Id).FirstOrDefault();

                        AnnotationWithKnowledgeItem annotationWithKnowledgeItem = new AnnotationWithKnowledgeItem
                        {
                            KnowledgeItemId = knowLedgeItem.Id.ToString(),
                            CoreStatement = knowLedgeItem.CoreStatement,
                            CoreStatementUpdateType = knowLedgeItem.CoreStatementUpdateType,
                            ReferenceId = reference.Id.ToString(),
                            Categories = group.Categories,
                            Annotation = annotation,
                            QuotationType = knowLedgeItem.QuotationType
                        };

                        annotationWithKnowledgeItems.Add(annotationWithKnowledgeItem);
                    }
                }
            }

            // The result keeps the order of the annotations passed in, with at most one entry per
            // annotation.
            return annotationWithKnowledgeItems;
        }
    }
}
