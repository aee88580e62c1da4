namespace ZenlaNia.WordProcessing
{
	/// <summary>What <see cref="TaggedTextUtility.ToTaggedText"/> writes as tags besides bold, italic, underline, sub- and superscript.</summary>
	public class TaggedTextConversionSettings
	{
		/// <summary>Whether each run's font family is written as &lt;font face="..."&gt;.</summary>
		public bool TagFontFamily { get; set; } = true;

		/// <summary>Whether each run's font size is written as &lt;font size="..."&gt;.</summary>
		public bool TagFontSize { get; set; } = true;

		/// <summary>Whether a font size is written with its CSS unit ("10pt") rather than as the bare number of points ("10").</summary>
		public bool UseCssStyleTags { get; set; }
	}
}
