namespace ZenlaNia.Garvetro
{
	/// <summary>The page count of a reference as text (e.g. "XII, 345"), as <see cref="Reference.PageCount"/> holds it.</summary>
	public struct PageCount
	{
		readonly string _text;

		PageCount(string text) => _text = text;

		public static explicit operator PageCount(string text) => new PageCount(text);

		public static implicit operator string(PageCount pageCount) => pageCount._text ?? string.Empty;

		public override string ToString() => this;
	}
}
