using System;
using System.Threading.Tasks;

namespace ZenlaNia.Garvetro
{
	/// <summary>
	/// Runs an async method to its end from synchronous code. The task starts on the thread pool,
	/// so it does not wait for the caller's (blocked) synchronization context; the first exception
	/// is rethrown as it is, not wrapped in an AggregateException.
	/// </summary>
	public static class AsyncHelper
	{
		public static void RunSync(Func<Task> func)
		{
			Task.Run(func).GetAwaiter().GetResult();
		}

		public static TResult RunSync<TResult>(Func<Task<TResult>> func)
		{
			return Task.Run(func).GetAwaiter().GetResult();
		}
	}
}
