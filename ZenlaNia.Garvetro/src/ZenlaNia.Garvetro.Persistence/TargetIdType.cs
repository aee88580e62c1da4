namespace ZenlaNia.Garvetro.Persistence
{
	/// <summary>Which id a SELECT returns in the ID column.</summary>
	public enum TargetIdType
	{
		/// <summary>The entity's own id.</summary>
		EntityId
	}
}
