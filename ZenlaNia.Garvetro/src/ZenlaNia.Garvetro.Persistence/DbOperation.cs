namespace ZenlaNia.Garvetro.Persistence
{
	/// <summary>What a change set row did to its entity (the Changeset table's ChangeType).</summary>
	public enum DbOperation
	{
		Insert = 0,
		Update = 1,
		Delete = 2
	}
}
