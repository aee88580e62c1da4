using System;
using System.IO;
using Xunit;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Citations;
using ZenlaNia.Garvetro.Metadata;

namespace Garvetro.Tests.Part001
{
	public class TeXPublicationTests
	{
		[Fact]
		public void ManuscriptKeysAreReadWithIncludedFilesAndMatchedToTheProjectsBibTeXKeys()
		{
			var folder = Path.Combine(Path.GetTempPath(), "s001tex-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			// This covers the following: a commented-out \cite is ignored, \citep's optional
			// arguments are skipped, "\%" does not start a comment, \input without an extension
			// pulls in chapter.tex, and the "*" of \nocite is not a key.
			File.WriteAllText(Path.Combine(folder, "thesis.tex"),
				"% \\cite{commented}\n" +
				"As shown \\citep[see][12]{mann1924, fontane1895} and 100\\% sure.\n" +
				"\\input{chapter}\n" +
				"\\bibliography{literature,other}\n");
			File.WriteAllText(Path.Combine(folder, "chapter.tex"), "Again \\cite{mann1924}. \\nocite{kafka1925,*}\n");

			var document = new LaTeXDocument(Path.Combine(folder, "thesis.tex"));

			// Keys appear in order of first use, each only once. Keys of the included file appear
			// at its \input.
			Assert.Equal(new[] { "mann1924", "fontane1895", "kafka1925" }, document.CitationKeys);
			// Only the first \bibliography name is used, with ".bib" added, in the manuscript's
			// folder.
			Assert.Equal(Path.Combine(folder, "literature.bib"), document.BibliographyFileName);

			using (var project = new Project())
			{
				var mann = new Reference(project, ReferenceType.Book) { Title = "Der Zauberberg", BibTeXKey = "mann1924" };
				var fontane = new Reference(project, ReferenceType.Book) { Title = "Effi Briest", BibTeXKey = "fontane1895" };
				var kafka = new Reference(project, ReferenceType.Book) { Title = "Der Process", BibTeXKey = "Kafka1925" };
				project.References.Add(mann);
				project.References.Add(fontane);
				project.References.Add(kafka);

				var matches = BibTeXDocument.AnalyzeBibliography(null, document, project.References);

				Assert.Same(mann, matches["mann1924"]);
				Assert.Same(fontane, matches["fontane1895"]);
				// BibTeX keys are case-sensitive: the manuscript's key stays unresolved.
				Assert.Null(matches["kafka1925"]);
			}
		}
	}
}
