namespace ZenlaNia.Garvetro.Shell
{
	/// <summary>The tabs of the search form (<see cref="SearchForm"/>); each tab's key is the member's name.</summary>
	public enum SearchFormWorkspace
	{
		Quick,
		Extended,
		SavedSearches
	}
}
