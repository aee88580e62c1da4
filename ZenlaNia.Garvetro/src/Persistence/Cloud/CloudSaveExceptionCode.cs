using ZenlaNia.Garvetro.Cloud;
// using static ZenlaNia.Cloud.CloudConstants; (none of its members is named here)

namespace ZenlaNia.Garvetro.Persistence.Cloud
{
    /// <summary>
    /// Values are implicit from zero, so the default is ChangesetMismatch, not Unknown; append new
    /// codes.
    /// </summary>
    public enum CloudSaveExceptionCode
    {
        ChangesetMismatch,
        StringValueTooLarge,
        Unknown,
        UpdateConflict,
        DuplicateKeyword,
        DuplicateGroup,
        DuplicateLibrary,
        DuplicatePeriodical,
        DuplicatePerson,
        DuplicatePublisher,
        DuplicateSeriesTitle,
        DuplicateBibTeXKey
    }
}
