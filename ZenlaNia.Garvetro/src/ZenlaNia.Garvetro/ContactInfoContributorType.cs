using System;

namespace ZenlaNia.Garvetro
{
	/// <summary>Which of an entity's contributor fields count (GetContributors tests them with HasFlag).</summary>
	[Flags]
	public enum ContactInfoContributorType
	{
		CreatedBy = 1,
		ModifiedBy = 2
	}
}
