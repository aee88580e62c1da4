namespace ZenlaNia.Garvetro.Composition
{
	/// <summary>
	/// How knowledge items are put together into a text (the Shell's knowledge-item text editor names it). The composer
	/// that reads its settings (CompositionUtility) is not in the build, so no member is called yet.
	/// </summary>
	public class KnowledgeItemComposition
	{
	}
}
