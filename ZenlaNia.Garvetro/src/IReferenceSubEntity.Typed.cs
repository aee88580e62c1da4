/*
 * Adds a typed ReferenceSubCollection to reference sub-entities whose type T implements this
 * interface.
 */
using ZenlaNia.Collections;

namespace ZenlaNia.Garvetro
{
	public interface IReferenceSubEntity<T> : IGarvetroEntity<T>, IReferenceSubEntity
		where T : GarvetroEntity, IReferenceSubEntity<T>
	{
		GarvetroEntityCollection<T> ReferenceSubCollection { get; }
	}
}
