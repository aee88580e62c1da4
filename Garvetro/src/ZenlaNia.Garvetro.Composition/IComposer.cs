using Aspose.Words;
using ZenlaNia.WordProcessing;

namespace ZenlaNia.Garvetro.Composition
{
	/// <summary>
	/// Puts entities of a project (references, knowledge items) together into a text: the Shell's output dialog
	/// (<see cref="ZenlaNia.Garvetro.Shell.ComposerProgressDialog"/>) and its clipboard payload
	/// (<see cref="ZenlaNia.Garvetro.Shell.ComposerDataObject"/>) use it. The references' composer is
	/// <see cref="ReferenceCollectionComposer"/> (004's KnowledgeItemCollectionComposer composes knowledge items for the TeX
	/// editors only).
	/// </summary>
	public interface IComposer
	{
		/// <summary>The name of the type of the entities that the composer puts together, such as "Reference".</summary>
		string CollectedTypeName { get; }

		/// <summary>The composed text in the given format.</summary>
		string Compose(TextFormat textFormat);

		/// <summary>The composed text as a document.</summary>
		Document ComposeDocument();
	}
}
