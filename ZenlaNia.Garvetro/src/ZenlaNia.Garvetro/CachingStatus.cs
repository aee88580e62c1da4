namespace ZenlaNia.Garvetro
{
	/// <summary>Whether a remote file has a local copy. Callers use several names for the same state; they are equal.</summary>
	public enum CachingStatus
	{
		/// <summary>No local copy; the file is only in the cloud or on the web.</summary>
		NotCached = 0,
		AvailableInCloud = NotCached,
		/// <summary>The copy is being downloaded.</summary>
		Caching = 1,
		Running = Caching,
		/// <summary>The local copy is on disk (<see cref="LinkedResource.CacheFilePath"/>).</summary>
		Cached = 2,
		Available = Cached,
		Cache = Cached,
		IsCached = Cached
	}
}
