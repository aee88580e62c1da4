namespace ZenlaNia.Collections
{
	/// <summary>
	/// The kind of change a <see cref="CollectionChangedEventArgs{T}"/> reports. Callers name the same kinds
	/// in several ways (Add/Added/Addition, Remove/ItemRemoved/Deletion); those names share one value.
	/// </summary>
	public enum CollectionChangeType
	{
		None = 0,
		Add = 1,
		Remove = 2,
		Edit = 3,
		Move = 4,
		Refresh = 5,
		CollectionCleared = 6,

		Added = Add,
		Addition = Add,
		ItemRemoved = Remove,
		Deletion = Remove
	}
}
