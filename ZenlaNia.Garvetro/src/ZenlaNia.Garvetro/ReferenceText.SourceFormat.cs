using ZenlaNia.Garvetro.Metadata;

namespace ZenlaNia.Garvetro
{
	public abstract partial class ReferenceText
	{
		/// <summary>The format the text was last given in: RTF where there is RTF, else plain text.</summary>
		public TextFormat TextSourceTextFormat => string.IsNullOrEmpty(_valueData.TextRtf) ? TextFormat.Text : TextFormat.Rtf;
	}
}
