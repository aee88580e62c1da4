/*
 * Runs the project's background save twice: first on an intact SQLite file, where the save writes
 * the new reference and clears the dirty flag, and then after the file's bytes have been
 * overwritten, where the task faults with a critical error and stays listed for the project. The
 * SQLiteAlone collection disables parallel runs for the classes that join it.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Persistence;

namespace Garvetro.Tests.Engine
{
	/// <summary>SQLite under Mono is not safe to start from several test classes at once, so these tests run alone.</summary>
	[CollectionDefinition(nameof(SQLiteAlone), DisableParallelization = true)]
	public class SQLiteAlone
	{
	}

	[Collection(nameof(SQLiteAlone))]
	public class SaveProjectTaskTests : Garvetro.Tests.Persistence.LocalProjectFile
	{
		[Fact]
		public async Task SaveTaskWritesTheChangesAndReportsADamagedProjectFileAsCritical()
		{
			await CreateAsync();
			var project = await OpenAsync();
			project.References.Add(new Reference(project, ReferenceType.Book) { Title = "Der Zauberberg" });

			var save = new SaveProjectBackgroundTask(project);
			save.Start();
			await save.AwaitBackgroundTask();
			Assert.False(project.IsDirty);
			// A finished save leaves no task listed for the project.
			Assert.Empty(new BackgroundTaskCollection().GetByProject(project, out _, out _));

			project.References.Single().Title = "The Magic Mountain";
			// Clearing the pools closes pooled connections, so the file can be overwritten and the
			// next save has to open it again.
			SQLiteConnection.ClearAllPools();
			// 8192 bytes of "x" replace the whole file, so it no longer starts with an SQLite
			// header.
			File.WriteAllBytes(_path, Enumerable.Repeat((byte)'x', 8192).ToArray());

			var failing = new SaveProjectBackgroundTask(project);
			failing.Start();
			await Assert.ThrowsAnyAsync<Exception>(() => failing.AwaitBackgroundTask());

			Assert.Equal(BackgroundTaskErrorInfo.BackgroundTaskErrorCode.SQLiteFileCorrupt, failing.ErrorInfo.ErrorCode);
			Assert.Equal(BackgroundTaskErrorInfo.BackgroundTaskErrorSeverityLevel.Critical, failing.ErrorInfo.SeverityLevel);
			Assert.StartsWith("C410 - ", (string)failing.ErrorInfo);
			// The faulted task stays listed for the project as faulted and not running.
			Assert.Same(failing, new BackgroundTaskCollection().GetByProject(project, out var running, out var faulted).Single());
			Assert.True(faulted && !running);
			Assert.True(project.IsDirty);
			// The project keeps its last save task and knows that its save failed (the shell's auto-save reads both).
			Assert.Same(failing, project.SaveTask);
			Assert.True(project.IsSaveFaulted);
		}
	}
}
