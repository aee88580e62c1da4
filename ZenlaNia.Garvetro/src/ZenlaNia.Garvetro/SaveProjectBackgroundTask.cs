using System;
using System.Data.SQLite;
using System.Data.SqlClient;
using System.IO;
using System.Threading.Tasks;

namespace ZenlaNia.Garvetro
{
	/// <summary>
	/// Writes a project's changes into its database (<see cref="Persistence.PersistenceManager.SaveAsync"/>)
	/// in the background. One save per project runs at a time; a further save waits for it. A save
	/// is not canceled halfway. Its error information tells a missing or damaged project file, a
	/// database error and the free licence's limit from other failures.
	/// </summary>
	public class SaveProjectBackgroundTask : BackgroundTask
	{
		public SaveProjectBackgroundTask(Project project, BackgroundTaskSettings settings = null) : base(settings)
		{
			Project = project ?? throw new ArgumentNullException(nameof(project));
		}

		public override int AllowedNumberOfParallelTasks => 1;

		public override AllowedNumberOfParallelTasksBehavior AllowedNumberOfParallelTasksBehavior => AllowedNumberOfParallelTasksBehavior.ProjectSpecific;

		public override bool AllowPending => true;

		public override bool IsCancelable => false;

		public override string LongName => Project?.Name;

		public override ProjectCloseBehaviorWhenFaulted ProjectCloseBehaviorWhenFaulted => ProjectCloseBehaviorWhenFaulted.Warning;

		protected override BackgroundTaskErrorInfo EvaluateErrorInformation()
		{
			var exception = Task?.Exception?.InnerException;
			if (exception == null)
				return base.EvaluateErrorInformation();

			BackgroundTaskErrorInfo.BackgroundTaskErrorCode code;
			switch (exception)
			{
				case FreeLicenseLimitationExceededException _:
					code = BackgroundTaskErrorInfo.BackgroundTaskErrorCode.FreeLicenseLimitationExceeded;
					break;
				case FileNotFoundException _:
				case SQLiteException sqlite when sqlite.ResultCode == SQLiteErrorCode.CantOpen:
					code = BackgroundTaskErrorInfo.BackgroundTaskErrorCode.SQLiteFileMissing;
					break;
				case SQLiteException sqlite when sqlite.ResultCode == SQLiteErrorCode.NotADb || sqlite.ResultCode == SQLiteErrorCode.Corrupt:
					code = BackgroundTaskErrorInfo.BackgroundTaskErrorCode.SQLiteFileCorrupt;
					break;
				case SQLiteException _:
					code = BackgroundTaskErrorInfo.BackgroundTaskErrorCode.SQLiteError;
					break;
				case SqlException _:
					code = BackgroundTaskErrorInfo.BackgroundTaskErrorCode.SQLServerError;
					break;
				default:
					code = BackgroundTaskErrorInfo.BackgroundTaskErrorCode.ProjectSaveFaulted;
					break;
			}
			return new BackgroundTaskErrorInfo(code, exception);
		}

		protected override Task RunAsync()
		{
			// The project keeps its last save task, and its own save marks it as saving and as faulted.
			Project.SaveTask = this;
			return Project.SaveAsync(CancellationToken);
		}
	}
}
