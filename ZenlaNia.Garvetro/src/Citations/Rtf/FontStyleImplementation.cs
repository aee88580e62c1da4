/*
 * Names two font style implementations: reset control word or enclosing group.
 */
namespace ZenlaNia.Garvetro.Citations.Rtf
{
    internal enum FontStyleImplementation
    {
        ResetControlWord,
        EnclosingGroup
    }
}
