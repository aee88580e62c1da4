/*
 * Links a subitem to a parent by GUIDs, plus an integer Index.
 */
using System;

namespace ZenlaNia.Garvetro.Persistence
{
    internal interface IParentSubitemWithReversedIndex
    {
        Guid SubitemId { get; set; }
        Guid ParentId { get; set; }
        int Index { get; set; }
    }
}
