using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ZenlaNia.ApplicationInsights;

namespace ZenlaNia.Garvetro
{
	/// <summary>Raised for a faulted task; a handler that deals with the fault sets <see cref="RemoveFromList"/>.</summary>
	public class BackgroundTaskRemoveableEventArgs : EventArgs
	{
		public BackgroundTaskRemoveableEventArgs(BackgroundTask backgroundTask)
		{
			BackgroundTask = backgroundTask;
		}

		public BackgroundTask BackgroundTask { get; }

		public bool RemoveFromList { get; set; }
	}

	/// <summary>
	/// The runner of all background tasks of the process (<see cref="GarvetroEngine.BackgroundTasks"/>).
	/// It lists the tasks that are pending, running or faulted: a task that ends well or is canceled
	/// leaves the list, a faulted one stays (with its <see cref="BackgroundTask.ErrorInfo"/>) until a
	/// handler of <see cref="BackgroundTaskFaulted"/> removes it. There is one runner per process:
	/// every instance works on the same list.
	/// </summary>
	public class BackgroundTaskCollection : IEnumerable<BackgroundTask>
	{
		static readonly List<BackgroundTask> _tasks = new List<BackgroundTask>();
		static EventHandler<BackgroundTaskRemoveableEventArgs> _backgroundTaskFaulted;

		internal static object SyncRoot { get; } = new object();

		/// <summary>The instance through which tasks start themselves and that raises the events.</summary>
		internal static BackgroundTaskCollection Process { get; } = new BackgroundTaskCollection();

		public event EventHandler<BackgroundTaskRemoveableEventArgs> BackgroundTaskFaulted
		{
			add { lock (SyncRoot) _backgroundTaskFaulted += value; }
			remove { lock (SyncRoot) _backgroundTaskFaulted -= value; }
		}

		/// <summary>Counts the tasks that hold a slot of the same kind as <paramref name="task"/>.</summary>
		internal static int CountParallel(BackgroundTask task)
		{
			lock (SyncRoot)
			{
				return _tasks.Count(t => t != task && IsSameKind(t, task) && HoldsSlot(t));
			}
		}

		/// <summary>
		/// The project's tasks that are still listed. <paramref name="waitingAndRunningTasksExist"/> tells
		/// whether one of them is pending or running, <paramref name="backgroundTaskFaulted"/> whether
		/// one has faulted.
		/// </summary>
		public List<BackgroundTask> GetByProject(Project project, out bool waitingAndRunningTasksExist, out bool backgroundTaskFaulted)
		{
			lock (SyncRoot)
			{
				var tasks = _tasks.Where(t => t.Project == project).ToList();
				waitingAndRunningTasksExist = tasks.Any(t => t.IsRunningOrPending);
				backgroundTaskFaulted = tasks.Any(t => t.IsFaulted);
				return tasks;
			}
		}

		public IEnumerator<BackgroundTask> GetEnumerator()
		{
			lock (SyncRoot)
			{
				return _tasks.ToList().GetEnumerator();
			}
		}

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

		static bool HoldsSlot(BackgroundTask task) => task.IsRunningOrPending && (task._slot == null || task._slot.Task.IsCompleted);

		static bool IsSameKind(BackgroundTask a, BackgroundTask b)
		{
			if (a.GetType() != b.GetType())
				return false;
			return b.AllowedNumberOfParallelTasksBehavior != AllowedNumberOfParallelTasksBehavior.ProjectSpecific || a.Project == b.Project;
		}

		/// <summary>Lists the task and runs it on the thread pool (its <see cref="BackgroundTask.Task"/>); called by <see cref="BackgroundTask.Start"/>.</summary>
		internal static void Run(BackgroundTask task)
		{
			lock (SyncRoot)
			{
				if (CountParallel(task) >= task.AllowedNumberOfParallelTasks)
					task._slot = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
				_tasks.Add(task);
			}

			var run = Task.Run(() => task.RunCoreAsync());
			// Set before the end is recorded: a task that ends at once is dealt with inside ContinueWith.
			task.Task = run;
			run.ContinueWith(t => OnEnded(task, t), CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
		}

		static void OnEnded(BackgroundTask task, Task run)
		{
			try
			{
				RecordEnd(task, run);
			}
			finally
			{
				task._ended.TrySetResult(true);
			}
		}

		static void RecordEnd(BackgroundTask task, Task run)
		{
			if (run.IsFaulted)
			{
				try
				{
					task.ErrorInfo = task.GetErrorInformation();
				}
				catch (Exception ex)
				{
					Telemetry.TrackException(ex, SeverityLevel.Error, ExceptionFlow.Eat);
				}
				Telemetry.TrackException(run.Exception.InnerException, SeverityLevel.Warning, ExceptionFlow.Eat, ("BackgroundTask", task.GetType().Name));
			}

			lock (SyncRoot)
			{
				if (!run.IsFaulted)
					_tasks.Remove(task);

				// The ended task's slot goes to the next waiting task of its kind.
				var next = _tasks.FirstOrDefault(t => t._slot != null && !t._slot.Task.IsCompleted && IsSameKind(t, task));
				if (next != null && CountParallel(next) < next.AllowedNumberOfParallelTasks)
					next._slot.TrySetResult(true);
			}

			if (run.IsFaulted)
			{
				var handler = _backgroundTaskFaulted;
				if (handler == null)
					return;
				var e = new BackgroundTaskRemoveableEventArgs(task);
				Environment.SendEvent(d => handler(Process, e));
				if (e.RemoveFromList)
				{
					lock (SyncRoot)
					{
						_tasks.Remove(task);
					}
				}
			}
		}

		/// <summary>Completes when every task that is pending or running now has ended.</summary>
		public Task WaitAllTasks() => WaitAllTasks(Timeout.Infinite);

		/// <summary>Completes when every task that is pending or running now has ended, or after <paramref name="millisecondsTimeout"/>.</summary>
		public async Task WaitAllTasks(int millisecondsTimeout)
		{
			var all = this.Where(t => t.IsRunningOrPending).WaitBackgroundTasks();
			if (millisecondsTimeout == Timeout.Infinite)
				await all.ConfigureAwait(false);
			else
				await Task.WhenAny(all, Task.Delay(millisecondsTimeout)).ConfigureAwait(false);
		}
	}
}
