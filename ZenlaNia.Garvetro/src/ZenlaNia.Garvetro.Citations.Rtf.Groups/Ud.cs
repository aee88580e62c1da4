using System;

namespace ZenlaNia.Garvetro.Citations.Rtf.Groups
{
    /// <summary>
    /// The Unicode half {\*\ud{...}} of an \upr group. As a \* destination it adds no body text;
    /// the ANSI half of the \upr group carries the text.
    /// </summary>
    [Serializable]
    class Ud : Group
    {
        internal Ud(Group parent) : base(parent) { }

        internal override GroupType GroupType
        {
            get { return GroupType.Ud; }
        }
    }
}
