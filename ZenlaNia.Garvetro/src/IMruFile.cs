/*
 * Contract whose only member is ToString, redeclared from object at interface level.
 */
using System;

namespace ZenlaNia.Garvetro
{
	public interface IMruFile
	{
		String ToString();
	}
}
