/*
 * Filter kinds for cloud locations: Contains, or annotation or reference ID.
 */
namespace ZenlaNia.Garvetro
{
    public enum CloudLocationFilterType
    {
        AnnotationId,
        Contains,
        ReferenceId
    }
}
