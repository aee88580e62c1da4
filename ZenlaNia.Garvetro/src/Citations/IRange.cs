/*
 * Describes a span of a story by settable start and end indices, with its text, body-text index
 * and enclosing-delimiter checks, plus Emit overloads for text, font styles or builders.
 */
using ZenlaNia.Drawing;

namespace ZenlaNia.Garvetro.Citations
{
    internal interface IRange
    {
        int BodyTextIndex { get; }
        int End { get; set; }
        bool IsInsideBrackets { get; }
        bool IsInsideParentheses { get; }
        bool IsInsideSlashes { get; }
        int Start { get; set; }
        IStoryRange StoryRange { get; }
        string Text { get; set; }

        void Emit(string text);
        void Emit(FontStyle fontStyle);
        void Emit(IRawFileFormatBuilder fileFormatBuilder);
    }
}
