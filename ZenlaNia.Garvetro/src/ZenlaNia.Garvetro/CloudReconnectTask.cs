using System;
using System.Threading;
using System.Threading.Tasks;

namespace ZenlaNia.Garvetro
{
	/// <summary>
	/// A hidden task that tries to connect to the cloud again after the connection was lost, with a
	/// growing pause between the attempts (2 s up to 1 min), until it is connected or canceled. Only
	/// one runs at a time.
	/// </summary>
	public class CloudReconnectTask : BackgroundTask
	{
		static int _running;

		public static bool IsReconnectionRunning => Volatile.Read(ref _running) > 0;

		public override int AllowedNumberOfParallelTasks => 1;

		public override bool Hidden => true;

		protected override async Task RunAsync()
		{
			Interlocked.Increment(ref _running);
			try
			{
				for (var delay = 2000; ; delay = Math.Min(delay * 2, 60000))
				{
					if (await CloudConnectivity.TryConnectAsync(CancellationToken))
						return;
					await Task.Delay(delay, CancellationToken);
				}
			}
			finally
			{
				Interlocked.Decrement(ref _running);
			}
		}
	}
}
