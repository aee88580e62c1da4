/*
 * Typed entity contract that also exposes a GarvetroEntityCollection of T as ProjectCollection.
 */
using ZenlaNia.Collections;

namespace ZenlaNia.Garvetro
{
	public interface IProjectEntity<T> : IGarvetroEntity<T>
		where T : GarvetroEntity, IProjectEntity<T>
	{
		GarvetroEntityCollection<T> ProjectCollection { get; }
	}
}
