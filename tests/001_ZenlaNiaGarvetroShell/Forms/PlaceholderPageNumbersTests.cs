using Xunit;
using ZenlaNia.Garvetro;

namespace Garvetro.Tests.Part001
{
	public class PlaceholderPageNumbersTests
	{
		[Theory]
		[InlineData("xii-xiv", true, NumeralSystem.Arabic, "12-14")]
		[InlineData("12f.", false, NumeralSystem.Arabic, null)]
		public void PageNumbersAreWrittenAgainInTheChosenNumeralSystemAndOtherTextIsLeft(string text, bool isNumber, NumeralSystem target, string expected)
		{
			var parser = new PageRangeParser();
			parser.Split(text);

			Assert.Equal(isNumber, parser.IsNumber);
			if (isNumber)
				Assert.Equal(expected, PageRangeParser.Join(parser.StartPage, parser.EndPage, target));
		}
	}
}
