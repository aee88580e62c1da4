/*
 * Kinds of RTF sequence, from control words and groups to text.
 */
namespace ZenlaNia.Garvetro.Citations.Rtf
{
    internal enum SequenceType
    {
        ControlWord,
        DoubleByteCharacter,
        Group,
        HiddenText,
        Segmentation,
        PlainText,
        RangeIdentifier
    }
}
