/*
 * Contract for objects whose LinkedResource can be read and replaced through Address.
 */
using ZenlaNia.Collections;

namespace ZenlaNia.Garvetro
{
	public interface IHasLinkedResource
	{
		LinkedResource Address { get; set; }
    }
}
