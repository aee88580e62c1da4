// Stand-in for Breeze.ContextProvider.EntityState (Breeze server library, not served by NuGet here).
using System;

namespace Breeze.ContextProvider
{
	/// <summary>The save state of an entity.</summary>
	[Flags]
	public enum EntityState
	{
		Detached = 1,
		Unchanged = 2,
		Added = 4,
		Deleted = 8,
		Modified = 16
	}
}
