using System.ComponentModel;

namespace System
{
	/// <summary>Progress reports of a background worker that do nothing where no one listens.</summary>
	public static class BackgroundWorkerUtility
	{
		/// <summary>Reports progress only where the worker exists and reports progress (ReportProgress throws otherwise).</summary>
		public static void ReportProgressSafe(this BackgroundWorker backgroundWorker, int percentProgress, object userState = null)
		{
			if (backgroundWorker != null && backgroundWorker.WorkerReportsProgress)
				backgroundWorker.ReportProgress(percentProgress, userState);
		}
	}
}
