/*
 * Adds a string Key to project entities; T must implement this interface itself.
 */
using System;
using ZenlaNia.Collections;

namespace ZenlaNia.Garvetro
{
	public interface IGarvetroKeyedEntity<T> : IProjectEntity<T>
		where T : GarvetroEntity, IGarvetroKeyedEntity<T>
	{
		String Key { get; }
	}
}
