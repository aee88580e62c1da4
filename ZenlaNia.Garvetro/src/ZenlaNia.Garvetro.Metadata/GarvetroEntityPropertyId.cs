namespace ZenlaNia.Garvetro.Metadata
{
	/// <summary>The properties that every entity has (<see cref="GarvetroEntity"/>), as change tracking names them.</summary>
	public enum GarvetroEntityPropertyId
	{
		CreatedBy,
		CreatedOn,
		ModifiedBy,
		ModifiedOn
	}
}
