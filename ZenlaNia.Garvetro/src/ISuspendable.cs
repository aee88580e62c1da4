/*
 * Exposes a read-write flag that marks an object as suspended.
 */
namespace ZenlaNia.Garvetro
{
    public interface ISuspendable
    {
        bool IsSuspended { get; set; }
    }
}
