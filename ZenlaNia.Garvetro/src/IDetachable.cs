/*
 * Lets internal code ask an object whether it is detached.
 */
namespace ZenlaNia.Garvetro
{
	internal interface IDetachable
	{
		bool IsDetached();
	}
}
