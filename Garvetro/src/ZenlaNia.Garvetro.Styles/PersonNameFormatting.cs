namespace ZenlaNia.Garvetro.Styles
{
	/// <summary>The order of a person's names in a citation, e.g. "Miller, John" or "John Miller".</summary>
	public enum PersonNameOrder
	{
		LastNameFirstName,
		FirstNameLastName
	}

	/// <summary>How a first or middle name is written: in full ("John"), as an initial ("J.") or an initial without period ("J").</summary>
	public enum NameFormat
	{
		Full,
		Abbreviated,
		AbbreviatedWithoutPeriod
	}

	/// <summary>Which middle names of a person are written: all, only the first, or none.</summary>
	public enum MiddleNameUsage
	{
		All,
		FirstOnly,
		None
	}
}
