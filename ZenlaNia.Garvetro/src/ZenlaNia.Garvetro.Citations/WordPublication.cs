using System.Collections.Generic;
using System.ComponentModel;
using ZenlaNia.Garvetro.WordAddIn.Interop;

namespace ZenlaNia.Garvetro.Citations
{
	/// <summary>
	/// A Word document with the Word add-in's placeholders (fields in content controls), formatted in Word itself.
	/// Its placeholders cite references of <see cref="LookupProject"/> (the user's project); the cited references
	/// are kept in <see cref="Project"/>.
	/// </summary>
	public class WordPublication : Publication
	{
		public WordPublication(GarvetroEngine engine, Project project, Project lookupProject, Microsoft.Office.Interop.Word.Document document)
			: base(engine)
		{
			Project = project;
			LookupProject = lookupProject;
			Document = document;
			Placeholders = new WordPlaceholderCollection(this);
		}

		public Microsoft.Office.Interop.Word.Document Document { get; private set; }

		/// <summary>The project whose references the placeholders are matched to.</summary>
		public Project LookupProject { get; private set; }

		/// <summary>The project that holds the cited references.</summary>
		public Project Project { get; private set; }

		public WordPlaceholderCollection Placeholders { get; private set; }

		/// <summary>
		/// Puts the references into <see cref="Project"/> (those of another project as copies with the same id, one
		/// already there by id is kept) and returns the project's references.
		/// </summary>
		public GarvetroEntityCollection<Reference> AddReferences(IEnumerable<Reference> references)
		{
			foreach (var reference in references)
			{
				if (Project.References.FindId(reference.Id) != null) continue;
				if (reference.Project == Project) Project.References.Add(reference);
				else ClonePool.Instance.Clone(reference, Project, GarvetroEntityCloneOptions.RetainOriginalId, true);
			}
			return Project.References;
		}

		/// <summary>
		/// Replaces every complete placeholder's field result by its citations (Word's RebuildPlaceholders macro).
		/// </summary>
		public override void Format(BackgroundWorker backgroundWorker = null)
		{
			RefreshCitationManagerInternal(backgroundWorker);
			if (backgroundWorker != null && backgroundWorker.CancellationPending) return;
			Placeholders.Emit(Placeholders.PreprareEmit(true, null));
		}

		internal override IEnumerable<CitationDocument> GetCitationDocuments()
		{
			yield return new WordCitationDocument(this);
		}

		sealed class WordCitationDocument : CitationDocument
		{
			readonly WordPublication _publication;

			public WordCitationDocument(WordPublication publication)
			{
				_publication = publication;
			}

			public override DocumentFileFormat FileFormat => DocumentFileFormat.Word;

			public override Publication Publication => _publication;

			internal override IEnumerable<Placeholder> GetPlaceholders() => _publication.Placeholders;
		}
	}
}
