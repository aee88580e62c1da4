using System.Collections.Generic;

namespace ZenlaNia.Garvetro.Citations
{
    /// <summary>
    /// Orders the entries of a placeholder by a citation style's sort macro, which derives from
    /// this class.
    /// </summary>
    public abstract class CustomMacroCitationComparer : Comparer<PlaceholderEntry>
    {
    }
}
