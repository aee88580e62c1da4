using System;

namespace ZenlaNia.Garvetro.BackOffice
{
	/// <summary>
	/// The program version as the one number the back office compares: major, minor, build and
	/// revision as two-digit groups after the major, e.g. 6.15.2.7 gives 6150207.
	/// </summary>
	internal static class VersionConverter
	{
		internal static int ConvertVersionToInteger(Version version)
		{
			int Part(int value) => Math.Min(Math.Max(value, 0), 99);
			return version.Major * 1000000 + Part(version.Minor) * 10000 + Part(version.Build) * 100 + Part(version.Revision);
		}
	}
}
