/*
 * Builder that appends font styles, plain text, or another builder's content.
 */
namespace ZenlaNia.Garvetro.Citations
{
    internal interface IRawFileFormatBuilder
    {
        void Append(ZenlaNia.Drawing.FontStyle fontStyle);
        void Append(string text);
        void Append(IRawFileFormatBuilder rawFileFormatBuilder);
    }
}
