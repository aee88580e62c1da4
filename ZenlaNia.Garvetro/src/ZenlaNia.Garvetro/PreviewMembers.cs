using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ZenlaNia.Garvetro.Metadata;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using ZenlaNia.Pdf;
using ZenlaNia.Pdf.Analysis;

namespace ZenlaNia.Garvetro
{
	// The members the desktop program's preview pane reads from the entities.
	public sealed partial class Location
	{
		/// <summary>How the location opens in the preview pane (entry page, in the program, outside it); kept in its PreviewBehaviour column.</summary>
		public PreviewBehaviour PreviewBehaviour
		{
			get => _valueData.PreviewBehaviour;
			set => Set(ref _valueData.PreviewBehaviour, value, LocationPropertyDescriptor.PreviewBehaviour);
		}

		/// <summary>The password of the location's PDF, once the PDF view has opened it with one.</summary>
		public string Password { get; private set; }

		/// <summary>Keeps the PDF's password with the location.</summary>
		public Task SetPassword(string password)
		{
			Password = password;
			return Task.CompletedTask;
		}

		/// <summary>
		/// Writes the location's annotations into its PDF file (in the background): annotations of the types asked for already
		/// in the file are deleted first, then each visible annotation of the project becomes a note on the page of its first
		/// quad (replacing the notes of an earlier export). A file whose security denies changes throws <see cref="DocumentPermissionViolationException"/>, a protected
		/// file without its password <see cref="DocumentSecurityException"/>, a location without a local PDF
		/// <see cref="InvalidOperationException"/>, a file that is no PDF <see cref="System.IO.InvalidDataException"/>.
		/// </summary>
		public Task ExportPdfAsync(PdfExportOptions options)
		{
			var path = Address?.Resolve(true)?.GetLocalPathSafe();
			var annotations = Annotations.Where(annotation => annotation.Visible && annotation.Quads.Count != 0).Select(annotation => (annotation.Quads[0].PageIndex, annotation.Notes)).ToList();
			return Task.Run(() => ExportPdf(path, annotations, options ?? new PdfExportOptions()));
		}

		const string ExportedAnnotationTitle = "Garvetro";

		static void ExportPdf(string path, List<(int PageIndex, string Notes)> annotations, PdfExportOptions options)
		{
			if (string.IsNullOrEmpty(path) || !System.IO.File.Exists(path)) throw new InvalidOperationException("The location has no local PDF file.");
			PdfDocument document;
			var passwordRefused = false;
			try
			{
				document = PdfReader.Open(path, PdfDocumentOpenMode.Modify, args =>
				{
					if (options.Password == null || passwordRefused) { passwordRefused = true; args.Abort = true; }
					else { passwordRefused = true; args.Password = options.Password; }
				});
			}
			catch (PdfReaderException exception) when (passwordRefused)
			{
				throw new DocumentSecurityException("The PDF file is protected and the password is missing or wrong.", exception);
			}
			catch (PdfReaderException exception)
			{
				throw new System.IO.InvalidDataException(exception.Message, exception);
			}
			if (document == null) throw new DocumentSecurityException("The PDF file is protected and the password is missing or wrong.", null);

			using (document)
			{
				var security = document.SecuritySettings;
				var denied = (security.PermitModifyDocument ? DocumentPermissions.None : DocumentPermissions.ModifyDocument) | (security.PermitAnnotations ? DocumentPermissions.None : DocumentPermissions.Annotations);
				if (denied != DocumentPermissions.None) throw new DocumentPermissionViolationException(denied);

				var deletedSubtypes = options.DeleteExistingAnnotations ? (options.DeleteExistingAnnotationTypes ?? new AnnotType[0]).Select(type => "/" + type).ToList() : new List<string>();
				foreach (var page in document.Pages)
				{
					var annotationsOfPage = page.Annotations.Cast<PdfSharp.Pdf.Annotations.PdfAnnotation>().ToList();
					foreach (var annotation in annotationsOfPage)
						// The notes of an earlier export are replaced, not doubled.
						if (!options.ExportDocumentAnnotations || deletedSubtypes.Contains(annotation.Elements.GetName("/Subtype"))
							|| (options.ExportGarvetroAnnotations && annotation.Elements.GetString("/T") == ExportedAnnotationTitle)) page.Annotations.Remove(annotation);
				}
				if (options.ExportGarvetroAnnotations)
				{
					foreach (var (pageIndex, notes) in annotations.Where(annotation => annotation.PageIndex >= 1 && annotation.PageIndex <= document.PageCount))
					{
						var page = document.Pages[pageIndex - 1];
						page.Annotations.Add(new PdfSharp.Pdf.Annotations.PdfTextAnnotation { Title = ExportedAnnotationTitle, Contents = notes ?? string.Empty, Rectangle = new PdfRectangle(new PdfSharp.Drawing.XRect(10, page.Height.Point - 30, 20, 20)) });
					}
				}
				if (options.UpdateMetadata) document.Info.ModificationDate = DateTime.Now;
				document.Save(path);
			}
		}

		/// <summary>Removes the location's hidden annotations (highlights replaced by a quotation's own).</summary>
		public void RemoveInvisibleAnnotations()
		{
			foreach (var annotation in Annotations.Where(annotation => !annotation.Visible).ToList())
				Annotations.Remove(annotation);
		}
	}

	public sealed partial class Annotation
	{
		/// <summary>The quads (one a marked line) that the annotation covers in its location's PDF, as the PDF view gives them.</summary>
		public IList<Quad> Quads { get; set; } = new List<Quad>();
	}

	public sealed partial class KnowledgeItem
	{
		/// <summary>The relevance that the PDF view's coloured markers give a highlight (the colour's rank; 0 for none); kept in its Relevance column.</summary>
		public short Relevance
		{
			get => _valueData.Relevance;
			set => Set(ref _valueData.Relevance, value, KnowledgeItemPropertyDescriptor.Relevance);
		}

		/// <summary>The reference field (abstract, table of contents) that the knowledge item mirrors; null for none.</summary>
		public ReferencePropertyId? MirrorsReferencePropertyId => _valueData.MirrorsReferencePropertyId;
	}

	public sealed partial class TaskItem : IHasLinkedResource
	{
		/// <summary>The address of the PDF that the task was made in (the location of its PdfTaskItem annotation); null for none.</summary>
		public LinkedResource Address => (Project?.EntityLinks.FirstOrDefault(link => link.Source == this && link.Indication == "PdfTaskItem")?.Target as Annotation)?.Location?.Address;

		LinkedResource IHasLinkedResource.Address
		{
			get => Address;
			set => throw new NotSupportedException("A task's address is the one of the PDF it was made in.");
		}
	}

	public static class PreviewCollectionExtensions
	{
		/// <summary>Links <paramref name="source"/> to <paramref name="target"/> with the indication (e.g. "PdfKnowledgeItem").</summary>
		public static EntityLink Add(this EntityLinkCollection entityLinks, IGarvetroEntity source, IGarvetroEntity target, string indication)
		{
			var entityLink = new EntityLink(entityLinks.Project) { Source = source, Target = target, Indication = indication };
			entityLinks.Add(entityLink);
			return entityLink;
		}
	}
}
