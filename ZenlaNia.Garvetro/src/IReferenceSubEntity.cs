/*
 * Entity exposing the Reference it relates to and an integer Index.
 */
using System;

namespace ZenlaNia.Garvetro
{
	public interface IReferenceSubEntity : IGarvetroEntity
	{
		Int32 Index { get; }
		Reference Reference { get; }
	}
}
