using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;
using ZenlaNia.Garvetro;

namespace Garvetro.Tests.Engine
{
	public class BackgroundTaskTests
	{
		/// <summary>A task of the test that waits for a gate and then ends well or with an error.</summary>
		class GateTask : BackgroundTask
		{
			readonly int _parallel;
			readonly bool _pending;
			readonly Exception _error;

			public GateTask(Project project, int parallel = int.MaxValue, bool pending = false, Exception error = null, BackgroundTaskSettings settings = null) : base(settings)
			{
				Project = project;
				_parallel = parallel;
				_pending = pending;
				_error = error;
			}

			/// <summary>
			/// RunAsync waits here until the test releases it, so the running and pending states
			/// can be observed.
			/// </summary>
			public TaskCompletionSource<bool> Gate { get; } = new TaskCompletionSource<bool>();
			public bool Ran { get; private set; }
			public override int AllowedNumberOfParallelTasks => _parallel;
			/// <summary>
			/// The limit counts only the tasks of the same project; the task of another project
			/// below still runs under a limit of 1.
			/// </summary>
			public override AllowedNumberOfParallelTasksBehavior AllowedNumberOfParallelTasksBehavior => AllowedNumberOfParallelTasksBehavior.ProjectSpecific;
			public override bool AllowPending => _pending;

			protected override async Task RunAsync()
			{
				// This is set before the gate is awaited, so Ran means started, not finished.
				Ran = true;
				await Gate.Task;
				if (_error != null)
					throw _error;
				ReportProgress(100, "done");
			}
		}

		[Fact]
		public async Task DisposeVolatileProjectTaskRunsThroughTheRunnerAndLeavesTheList()
		{
			// A fresh collection still lists tasks started without it; the zip test finds its task
			// in a new instance the same way.
			var tasks = new BackgroundTaskCollection();
			var project = new Project();
			var task = new DisposeVolatileProjectBackgroundTask(project);

			task.Start();
			await tasks.WaitAllTasks(5000);

			Assert.True(project.IsDisposed);
			Assert.Null(task.Project);
			Assert.Equal(TaskStatus.RanToCompletion, task.Task.Status);
			Assert.Empty(tasks.GetByProject(project, out var running, out var faulted));
			Assert.False(running || faulted);
			// A task that has finished cannot be started again.
			Assert.Throws<InvalidOperationException>(() => task.Start());
		}

		[Fact]
		public async Task FaultedTaskStaysListedWithItsErrorUntilAHandlerRemovesIt()
		{
			var tasks = new BackgroundTaskCollection();
			var project = new Project();
			BackgroundTask reported = null;
			var removeNext = false;
			EventHandler<BackgroundTaskRemoveableEventArgs> handler = (s, e) =>
			{
				// The event fires for every listed task, so faults from other projects are
				// ignored.
				if (e.BackgroundTask.Project != project) return;
				reported = e.BackgroundTask;
				// RemoveFromList decides whether the faulted task stays in the list.
				e.RemoveFromList = removeNext;
			};
			tasks.BackgroundTaskFaulted += handler;
			try
			{
				var task = new GateTask(project, error: new IOException("disk gone"));
				task.Start();
				Assert.True(task.IsRunningOrPending);
				Assert.Single(tasks.GetByProject(project, out var running, out _));
				Assert.True(running);

				task.Gate.SetResult(true);
				await Assert.ThrowsAsync<IOException>(() => task.AwaitBackgroundTask());

				Assert.Same(task, reported);
				Assert.IsType<IOException>(task.Task.Exception.InnerException);
				Assert.Equal(BackgroundTaskErrorInfo.BackgroundTaskErrorCode.UnknownError, task.ErrorInfo.ErrorCode);
				Assert.Equal(BackgroundTaskErrorInfo.BackgroundTaskErrorSeverityLevel.Error, task.ErrorInfo.SeverityLevel);
				// An unknown error's text starts with its code, "C999 - ".
				Assert.StartsWith("C999 - ", (string)task.ErrorInfo);
				Assert.Same(task, tasks.GetByProject(project, out running, out var faulted).Single());
				Assert.True(faulted);
				Assert.False(running);

				removeNext = true;
				var second = new GateTask(project, error: new InvalidOperationException());
				second.Start();
				second.Gate.SetResult(true);
				await tasks.WaitAllTasks();
				Assert.Same(second, reported);
				Assert.DoesNotContain(second, tasks);
				Assert.Contains(task, tasks);
			}
			finally
			{
				tasks.BackgroundTaskFaulted -= handler;
			}
		}

		[Fact]
		public async Task ZipTaskKeepsAnExistingArchiveUnlessAllowed()
		{
			var folder = Path.Combine(Path.GetTempPath(), "zip-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(folder, "source", "Attachments"));
			File.WriteAllText(Path.Combine(folder, "source", "ArchiveInfo.json"), "{}");
			File.WriteAllText(Path.Combine(folder, "source", "Attachments", "a.txt"), "attachment");
			var zipFile = Path.Combine(folder, "archive.zip");
			try
			{
				// An archive of that name is there already (packing into a new file is the project archive's test).
				File.WriteAllText(zipFile, "an earlier archive");
				// The fourth argument, false, forbids overwriting. The task faults with an
				// IOException, leaves the earlier file untouched and stays listed.
				var again = new ZipDirectoryBackgroundTask(Path.Combine(folder, "source"), zipFile, false, false, null);
				again.Start();
				await Assert.ThrowsAsync<IOException>(() => again.AwaitBackgroundTask());
				Assert.Equal("an earlier archive", File.ReadAllText(zipFile));
				Assert.Contains(again, new BackgroundTaskCollection());

				// With overwriting allowed, the archive holds ArchiveInfo.json only; Attachments
				// and its a.txt are not packed.
				var replace = new ZipDirectoryBackgroundTask(Path.Combine(folder, "source"), zipFile, false, true, null);
				replace.Start();
				await replace.AwaitBackgroundTask();
				using (var archive = System.IO.Compression.ZipFile.OpenRead(zipFile))
					Assert.Equal("ArchiveInfo.json", archive.Entries.Single().FullName);
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}

		[Fact]
		public async Task ParallelLimitQueuesPendingTasksOrRefusesOthers()
		{
			var tasks = new BackgroundTaskCollection();
			var project = new Project();
			var first = new GateTask(project, parallel: 1, pending: true);
			var second = new GateTask(project, parallel: 1, pending: true);
			var refused = new GateTask(project, parallel: 1, pending: false);
			var otherProject = new GateTask(new Project(), parallel: 1, pending: false);

			first.Start();
			second.Start();
			refused.Start();
			otherProject.Start();
			// These 200 ms give the runner time to start or queue each task; the checks below
			// depend on that timing.
			await Task.Delay(200);

			Assert.True(first.IsRunning);
			Assert.True(second.IsPending);
			Assert.False(second.Ran);
			// A refused task is never given a Task.
			Assert.Null(refused.Task);
			Assert.True(otherProject.IsRunning);

			first.Gate.SetResult(true);
			await first.Task;
			// Time for the pending task to be started once the first one has ended.
			await Task.Delay(200);
			Assert.True(second.Ran);
			second.Gate.SetResult(true);
			otherProject.Gate.SetResult(true);
			await tasks.WaitAllTasks();
			Assert.Equal(100, second.LastProgress.Percentage);
			Assert.Empty(tasks.GetByProject(project, out _, out _));
		}

		[Fact]
		public async Task TaskWaitsForItsTasksAndIsCanceledWhenOneFailedAndOnlyRanToCompletionCounts()
		{
			var project = new Project();
			var failing = new GateTask(project, error: new IOException());
			// Both wait for "failing". With onlyOnRanToCompletion set, a fault in it cancels the
			// strict task before RunAsync runs.
			var strict = new GateTask(project, settings: new BackgroundTaskSettings(new[] { failing }, onlyOnRanToCompletion: true));
			var lenient = new GateTask(project, settings: new BackgroundTaskSettings(new[] { failing }, onlyOnRanToCompletion: false));

			failing.Start();
			strict.Start();
			lenient.Start();
			await Task.Delay(100);
			Assert.False(strict.Ran || lenient.Ran);

			// The lenient gate is opened first, so it can finish as soon as the fault lets it
			// start.
			lenient.Gate.SetResult(true);
			failing.Gate.SetResult(true);
			await Assert.ThrowsAnyAsync<OperationCanceledException>(() => strict.AwaitBackgroundTask());
			await lenient.AwaitBackgroundTask();

			Assert.Equal(TaskStatus.Canceled, strict.Task.Status);
			Assert.False(strict.Ran);
			Assert.Equal(TaskStatus.RanToCompletion, lenient.Task.Status);
		}
	}
}
