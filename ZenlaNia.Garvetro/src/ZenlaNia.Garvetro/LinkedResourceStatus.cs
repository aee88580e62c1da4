using System;

namespace ZenlaNia.Garvetro
{
	/// <summary>Where a linked file stands on its way into the project; the preview tests single parts with HasFlag.</summary>
	[Flags]
	public enum LinkedResourceStatus
	{
		None = 0,
		Attached = 1,
		Attaching = 2,
		Upload = 4,
		Download = 8,
		Processing = 16,
		GenericError = 32
	}
}
