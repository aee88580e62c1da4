using System;

namespace ZenlaNia.Garvetro
{
    [Flags]
    public enum GarvetroJsonSerializationContext : int
    {
        Default = 0,
        Breeze = 1 << 0,
        Entities = 1 << 1,
        OnlineSearch = 1 << 2,
        /// <summary>
        /// All is its own bit (8), not the union of the other flags. HasFlag(Default) is always
        /// true.
        /// </summary>
        All = 1 << 3
    }
}
