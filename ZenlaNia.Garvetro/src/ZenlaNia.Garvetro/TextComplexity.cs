namespace ZenlaNia.Garvetro
{
	/// <summary>How much a knowledge item's RTF text holds beside formatted text (see <see cref="KnowledgeItem.TextComplexity"/>).</summary>
	public enum TextComplexity
	{
		Simple = 0,
		Complex = 1
	}
}
