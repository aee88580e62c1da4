using ZenlaNia.Drawing;

namespace ZenlaNia.Garvetro.Citations
{
    /// <summary>
    /// A story range represents a continuous range of a document, such as the main text, the footnotes or the endnotes. 
    /// </summary>
    internal interface IStoryRange
    {
        IFormattableDocument Document { get; }
        IStaticRange Range { get; }
        /// <summary>
        /// Start and end are indexes into this story's Text, not the whole document.
        /// </summary>
        IStaticRange GetRange(int start, int end);
        StoryRangeType StoryRangeType { get; }
        string Text { get; }
    }
}
