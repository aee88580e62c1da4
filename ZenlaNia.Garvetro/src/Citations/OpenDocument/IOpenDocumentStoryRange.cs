/*
 * Exposes a story range's text nodes, finds the node for an XML node, and converts between nodes
 * and text indexes, with a refresh flag.
 */
using System.Xml;
//using ZenlaNia.WordProcessing.Wordprocessing; (nothing of it is used here)

namespace ZenlaNia.Garvetro.Citations.OpenDocument
{
    interface IOpenDocumentStoryRange
    {
        bool NeedsRefresh { get; set; }
        IStoryRange StoryRangeInternal { get; }

        TextNodeCollection Nodes { get; }

        TextNode Find(XmlNode xmlNode);

        int GetTextIndex(TextNode textNode);

        TextNode GetTextNodeAtTextIndex(int index, bool includeLastChar);
    }
}
