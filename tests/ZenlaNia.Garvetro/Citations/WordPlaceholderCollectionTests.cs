using System;
using System.Linq;
using Microsoft.Office.Interop.Word;
using Xunit;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Citations;
using ZenlaNia.Garvetro.WordAddIn.Interop;
using ZenlaNia.Helpers;
using Reference = ZenlaNia.Garvetro.Reference;

namespace Garvetro.Tests.Citations
{
	[Collection(nameof(Engine.SQLiteAlone))]
	public class WordPlaceholderCollectionTests
	{
		/// <summary>
		/// Placeholder fields read from a Word document: a code "ADDIN GarvetroPlaceholder{base64 JSON}" gives a placeholder whose
		/// entry cites the project's reference by id, or, for a copy of a reference of another project, by its PubMed id; a
		/// code without that form gives an empty placeholder, not none; and the
		/// placeholders end in document order, whatever order Word handed the fields in.
		/// </summary>
		[Fact]
		public void LoadReadsFieldCodesMatchesReferencesAndOrdersByPosition()
		{
			using (var engineProject = EngineProject.Start())
			{
				var project = engineProject.Project;
				var miller = project.References.Add(new Reference(project, ReferenceType.Book) { Title = "Apples" });
				var smith = project.References.Add(new Reference(project, ReferenceType.Book) { Title = "Bananas" });
				var jones = project.References.Add(new Reference(project, ReferenceType.Book) { Title = "Cherries", PubMedId = "4711" });
				var publication = new WordPublication(engineProject.Engine, project, project, null);

				WordField Field(int start, string code, string tag) => new WordField(new FakeField(start, code)) { Tag = tag };
				string Code(Reference reference) => "ADDIN GarvetroPlaceholder{" + ("{\"Entries\":[{\"ReferenceId\":\"" + reference.Id + "\",\"NoPar\":true}]}").EncodeToBase64() + "}";

				// A copy of a reference from another project (unknown id) is matched by its PubMed id.
				var copied = "{\"Entries\":[{\"ReferenceId\":\"" + Guid.NewGuid() + "\",\"Reference\":{\"Id\":\"" + Guid.NewGuid() + "\",\"Title\":\"Cherries\",\"PubMedId\":\"4711\"}}]}";
				var loaded = publication.Placeholders.Load(new[] { Field(50, Code(miller), "a"), Field(10, Code(smith), "b"), Field(30, "ADDIN something else", "c"), Field(40, "ADDIN GarvetroPlaceholder{" + copied.EncodeToBase64() + "}", "d") }).ToList();

				Assert.Equal(4, loaded.Count);
				Assert.Equal(new[] { "b", "c", "d", "a" }, publication.Placeholders.Select(placeholder => placeholder.Tag));
				Assert.Same(jones, publication.Placeholders.FindTag("d").Entries.Single().Reference);
				var first = publication.Placeholders[0].Entries.Single();
				Assert.Same(smith, first.Reference);
				Assert.True(first.NoPar);
				Assert.False(first.IsDirty);
				Assert.Same(miller, publication.Placeholders.FindTag("a").Entries.Single().Reference);
				Assert.Empty(publication.Placeholders.FindTag("c").Entries);
			}
		}

		/// <summary>A field as Word hands it over: its code and its result's place in the main text.</summary>
		sealed class FakeField : Field
		{
			public FakeField(int start, string code)
			{
				Code = new FakeRange { Text = code };
				Result = new FakeRange { Start = start };
			}

			public Range Code { get; }
			public Range Result { get; }
			public void Delete() => throw new NotSupportedException();
		}

		sealed class FakeRange : Range
		{
			public int Start { get; set; }
			public int End => Start;
			public string Text { get; set; }
			public WdStoryType StoryType => WdStoryType.wdMainTextStory;
			public ContentControl ParentContentControl => null;
			public Footnotes Footnotes => null;
			public void SetRange(int start, int end) => throw new NotSupportedException();
			public void Collapse(object direction) => throw new NotSupportedException();
			public void InsertAfter(string text) => throw new NotSupportedException();
		}
	}
}
