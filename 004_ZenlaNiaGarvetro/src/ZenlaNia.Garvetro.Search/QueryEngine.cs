using ZenlaNia.Garvetro.Settings;

namespace ZenlaNia.Garvetro.Search
{
	/// <summary>
	/// The search options in force; the engine settings hand over their <see cref="QueryEngineSettings"/>
	/// when they are created or loaded. Without settings the options are off.
	/// </summary>
	public static class QueryEngine
	{
		public static QueryEngineSettings Settings { get; set; }

		public static bool MatchCase => Settings?.MatchCase ?? false;

		public static bool MatchEquivalentCharacters => Settings?.MatchEquivalentCharacters ?? false;

		public static bool MatchWholeWord => Settings?.MatchWholeWord ?? false;
	}
}
