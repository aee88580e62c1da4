/*
 * A range that can find the dynamic placeholder ranges within itself.
 */
using System.Collections.Generic;

namespace ZenlaNia.Garvetro.Citations
{
    internal interface IStaticRange : IRange
    {
        IList<IDynamicRange> FindPlaceholders();
    }
}
