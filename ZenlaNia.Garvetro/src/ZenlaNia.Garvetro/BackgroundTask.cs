using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ZenlaNia.Garvetro
{
	/// <summary>Whether <see cref="BackgroundTask.AllowedNumberOfParallelTasks"/> counts the tasks of one type in all projects or per project.</summary>
	public enum AllowedNumberOfParallelTasksBehavior
	{
		Global = 0,
		ProjectSpecific = 1
	}

	/// <summary>What closing the task's project does while the task is faulted.</summary>
	public enum ProjectCloseBehaviorWhenFaulted
	{
		/// <summary>The project closes without asking.</summary>
		None = 0,
		/// <summary>The user is warned before the project closes.</summary>
		Warning = 1
	}

	/// <summary>
	/// A piece of work that runs in the background, started through <see cref="Start"/> and run by
	/// <see cref="GarvetroEngine.BackgroundTasks"/>. A task first waits for the tasks in its
	/// <see cref="Settings"/>, then for a free slot (see <see cref="AllowedNumberOfParallelTasks"/>),
	/// and then runs <see cref="RunAsync"/>. A faulted task stays in the list until it is removed.
	/// </summary>
	public abstract class BackgroundTask
	{
		readonly CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
		internal TaskCompletionSource<bool> _slot;
		/// <summary>Set once the runner has dealt with the ended task (error information, fault event, list).</summary>
		internal readonly TaskCompletionSource<bool> _ended = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

		protected BackgroundTask() : this(null)
		{
		}

		protected BackgroundTask(BackgroundTaskSettings settings)
		{
			Settings = settings;
			Progress = new Progress<PercentageAndTextProgressInfo>();
		}

		#region Properties

		/// <summary>How many tasks of this type run at the same time; the others wait (if <see cref="AllowPending"/>) or are refused.</summary>
		public virtual int AllowedNumberOfParallelTasks => int.MaxValue;

		public virtual AllowedNumberOfParallelTasksBehavior AllowedNumberOfParallelTasksBehavior => AllowedNumberOfParallelTasksBehavior.Global;

		/// <summary>Whether the task may wait for a free slot. If not, a start while all slots are taken is refused.</summary>
		public virtual bool AllowPending => false;

		public CancellationToken CancellationToken => _cancellationTokenSource.Token;

		/// <summary>Set when the task has faulted.</summary>
		public BackgroundTaskErrorInfo ErrorInfo { get; internal set; }

		/// <summary>Hidden tasks are not listed to the user.</summary>
		public virtual bool Hidden => false;

		public virtual bool IsCancelable => true;

		public bool IsFaulted => Task?.IsFaulted == true;

		public bool IsPending => Task != null && !Task.IsCompleted && !IsRunning;

		public bool IsRunning { get; private set; }

		public bool IsRunningOrPending => Task != null && !Task.IsCompleted;

		/// <summary>The last progress reported.</summary>
		public PercentageAndTextProgressInfo LastProgress { get; private set; }

		public virtual string LongName => ShortName;

		public virtual Project Project { get; set; }

		public virtual ProjectCloseBehaviorWhenFaulted ProjectCloseBehaviorWhenFaulted => ProjectCloseBehaviorWhenFaulted.None;

		public Progress<PercentageAndTextProgressInfo> Progress { get; }

		public BackgroundTaskSettings Settings { get; set; }

		public virtual string ShortName => GetType().Name;

		/// <summary>The running task; null until <see cref="Start"/>. A fault's exception is its InnerException.</summary>
		public Task Task { get; internal set; }

		#endregion

		#region Methods

		/// <summary>
		/// Completes when the task has ended and the runner has recorded the end (<see cref="ErrorInfo"/>
		/// set, the fault reported, the list updated), with the task's outcome: a fault or cancellation
		/// is thrown.
		/// </summary>
		public async Task AwaitBackgroundTask()
		{
			if (Task == null)
				return;
			await Ended.ConfigureAwait(false);
			await Task.ConfigureAwait(false);
		}

		/// <summary>Like <see cref="AwaitBackgroundTask"/>, but completes without the outcome.</summary>
		internal Task Ended => Task == null ? Task.CompletedTask : _ended.Task;

		/// <summary>Asks the task to stop. A task that is not cancelable goes on.</summary>
		public void Cancel()
		{
			if (!IsCancelable)
				return;
			_cancellationTokenSource.Cancel();
		}

		protected virtual BackgroundTaskErrorInfo EvaluateErrorInformation()
		{
			var exception = Task?.Exception?.InnerException ?? Task?.Exception;
			return exception == null ? null : new BackgroundTaskErrorInfo(BackgroundTaskErrorInfo.BackgroundTaskErrorCode.UnknownError, exception);
		}

		internal BackgroundTaskErrorInfo GetErrorInformation() => EvaluateErrorInformation();

		protected void ReportProgress(int percentage) => ReportProgress(percentage, null);

		protected void ReportProgress(int percentage, string text)
		{
			var info = new PercentageAndTextProgressInfo { Percentage = Math.Max(0, Math.Min(100, percentage)), Text = text ?? LastProgress?.Text };
			LastProgress = info;
			((IProgress<PercentageAndTextProgressInfo>)Progress).Report(info);
		}

		protected abstract Task RunAsync();

		/// <summary>Hands the task to <see cref="GarvetroEngine.BackgroundTasks"/>. A task starts once; a refused start leaves <see cref="Task"/> null.</summary>
		public void Start()
		{
			lock (BackgroundTaskCollection.SyncRoot)
			{
				if (Task != null)
					throw new InvalidOperationException($"{GetType().Name} has already been started.");

				if (!ValidateStart())
					return;

				BackgroundTaskCollection.Run(this);
			}
		}

		internal async Task RunCoreAsync()
		{
			var settings = Settings;
			if (settings?.TasksToAwait != null)
			{
				var awaited = settings.TasksToAwait.Where(t => t != null && t != this && t.Task != null).ToList();
				foreach (var task in awaited)
					await task.Ended.ConfigureAwait(false);

				if (settings.OnlyOnRanToCompletion && awaited.Any(t => t.Task.Status != TaskStatus.RanToCompletion))
					throw new OperationCanceledException(CancellationToken);
			}

			if (_slot != null)
				await _slot.Task.ConfigureAwait(false);

			CancellationToken.ThrowIfCancellationRequested();
			IsRunning = true;
			try
			{
				await RunAsync().ConfigureAwait(false);
			}
			finally
			{
				IsRunning = false;
			}
		}

		/// <summary>
		/// Refuses the start when all slots for this task type are taken and the task may not wait
		/// for one.
		/// </summary>
		protected virtual bool ValidateStart()
		{
			if (AllowPending)
				return true;
			return BackgroundTaskCollection.CountParallel(this) < AllowedNumberOfParallelTasks;
		}

		public override string ToString() => LongName;

		#endregion
	}

	public static class BackgroundTaskExtensions
	{
		/// <summary>Completes when every task in the list has ended; null entries count as ended.</summary>
		public static Task WaitBackgroundTasks(this IEnumerable<BackgroundTask> tasks)
		{
			return Task.WhenAll(tasks.Where(t => t != null).Select(t => t.Ended).ToList());
		}
	}
}
