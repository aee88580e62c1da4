using System;

namespace ZenlaNia.Garvetro
{
    public interface IDeepCloneable<T>
    {
        /// <summary>
        /// Default arguments are bound at the call site, so changing the default needs callers
        /// recompiled.
        /// </summary>
        T Clone(bool keepCreationAndModificationInfo = false);
        Guid CloneTemplateId { get; }
    }

    public interface IDeepCloneable<T, TParent>
    {
        T Clone(TParent newParent, bool keepCreationAndModificationInfo = false);
        Guid CloneTemplateId { get; }
    }
}
