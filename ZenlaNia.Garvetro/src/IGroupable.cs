/*
 * Contract for entities carrying a notifying collection of groups plus a property descriptor.
 */
using ZenlaNia.Collections;
using ZenlaNia.Garvetro.Metadata;

namespace ZenlaNia.Garvetro
{
	public interface IGroupable : IGarvetroEntity
	{
		NotificationCollection<Group> Groups { get; }
		IGarvetroPropertyDescriptor Property { get; }
	}
}
