using System;
using System.Threading.Tasks;

namespace ZenlaNia.Garvetro
{
	// The caching half of LinkedResource: a web address's file is downloaded into the project's cache of remote
	// attachments (CacheRemoteUriAttachmentTask), so the preview pane can show it as a local file.
	public sealed partial class LinkedResource
	{
		[NonSerialized]
		BackgroundTask _cachingTask;

		/// <summary>Starts caching a web address's file (once; a running caching is kept). Other addresses are not cached: null.</summary>
		public BackgroundTask CacheAsync(RemoteUriCacheInfo remoteUriCacheInfo = null)
		{
			if (LinkedResourceType != LinkedResourceType.RemoteUri || ParentInternal == null) return null;
			if (_cachingTask != null && _cachingTask.IsRunningOrPending) return _cachingTask;
			_cachingTask = new CacheRemoteUriAttachmentTask(this) { RemoteUriCacheInfo = remoteUriCacheInfo };
			CachingStatus = CachingStatus.Caching;
			_cachingTask.Start();
			return _cachingTask;
		}

		/// <summary>The running caching task; with <paramref name="startIfNotCached"/> one is started for a file not cached yet.</summary>
		public BackgroundTask GetCachingTask(bool startIfNotCached)
		{
			if (_cachingTask != null && _cachingTask.IsRunningOrPending) return _cachingTask;
			return startIfNotCached && CachingStatus == CachingStatus.NotCached ? CacheAsync() : null;
		}

		/// <summary>The address, once a running caching has ended (null where it cannot be resolved).</summary>
		public async Task<Uri> TryResolveAsync()
		{
			var task = GetCachingTask(false);
			if (task != null)
			{
				try { await task.AwaitBackgroundTask(); }
				catch (Exception) { return null; }
			}
			return Resolve(true);
		}
	}
}
