using System;

namespace ZenlaNia.Garvetro
{
    internal interface ICloneSetCollection
    {
        /// <summary>
        /// ItemType is the only member of this contract, and it is read-only.
        /// </summary>
        Type ItemType { get; }
    }
}
