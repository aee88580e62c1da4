using System;
using Xunit;
using ZenlaNia.WordProcessing;

namespace Garvetro.Tests.General
{
	// A reference's title is stored as plain text plus tagged text; both come from one parse of the tags.
	public class TaggedTextTests
	{
		[Fact]
		public void TitleTagsAreParsedStrippedAndWrittenWithoutFonts()
		{
			var title = "The <i>E. coli</i> H<sub>2</sub>O <font face=\"Times\" size=\"12pt\"><B>a < b</b></font></u>";
			var settings = new TaggedTextConversionSettings { TagFontFamily = false, TagFontSize = false, UseCssStyleTags = true };
			var document = title.TaggedTextToDocument();

			Assert.True(title.HasTags());
			Assert.False("a < b".HasTags());
			Assert.Equal("The E. coli H2O a < b", title.TaggedTextToPlainText());
			Assert.Equal(title.TaggedTextToPlainText(), document.DocumentToPlainText());
			Assert.Equal("The <i>E. coli</i> H<sub>2</sub>O <b>a < b</b>", document.ToTaggedText(settings));
			Assert.False(title.IsHtml());
			Assert.True("<p>The <i>title</i></p>".IsHtml());
		}
	}
}
