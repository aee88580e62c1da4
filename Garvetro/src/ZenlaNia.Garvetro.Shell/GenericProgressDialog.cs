using System;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using ZenlaNia.Controls;

namespace ZenlaNia.Garvetro.Shell
{
	/// <summary>
	/// Runs a piece of work while its owner waits: unless the work is done at once, a small modal window with a running progress
	/// bar (and the work's own progress texts, where it reports any) shows until it ends. The caller is held in the modal window,
	/// so it goes on in the same event (e.g. a FormClosing handler can still cancel after it). Exceptions of the work reach the
	/// caller.
	/// </summary>
	public class GenericProgressDialog : FormBase
	{
		readonly System.Windows.Forms.Label _label;
		readonly System.Windows.Forms.ProgressBar _progressBar;

		GenericProgressDialog(Form owner, string text) : base(owner)
		{
			FormBorderStyle = FormBorderStyle.FixedDialog;
			ControlBox = false;
			ShowInTaskbar = false;
			StartPosition = owner != null ? FormStartPosition.CenterParent : FormStartPosition.CenterScreen;
			ClientSize = new Size(360, 80);
			Text = owner?.ProductName ?? Application.ProductName;
			_label = new System.Windows.Forms.Label { Location = new Point(12, 12), Size = new Size(336, 20), Text = text ?? string.Empty, AutoEllipsis = true };
			_progressBar = new System.Windows.Forms.ProgressBar { Location = new Point(12, 42), Size = new Size(336, 18), Style = ProgressBarStyle.Marquee, MarqueeAnimationSpeed = 30 };
			Controls.Add(_label);
			Controls.Add(_progressBar);
		}

		void Report(PercentageAndTextProgressInfo info)
		{
			if (info == null || IsDisposed) return;
			if (!string.IsNullOrEmpty(info.Text)) _label.Text = info.Text;
			if (info.Percentage > 0)
			{
				_progressBar.Style = ProgressBarStyle.Continuous;
				_progressBar.Value = Math.Max(0, Math.Min(100, info.Percentage));
			}
		}

		#region Run

		public static Task RunTask(Form owner, Task task) => Run(owner, null, (progress, cancellationToken) => ToObjectTask(task));

		/// <summary>Waits for a background task of the engine (e.g. the caching of a file) with its name shown.</summary>
		public static Task RunTask(Form owner, BackgroundTask task) => Run(owner, task.ShortName, (progress, cancellationToken) => ToObjectTask(task.AwaitBackgroundTask()));

		public static Task RunTask(Form owner, Func<Task> func, string text = null) => Run(owner, text, (progress, cancellationToken) => ToObjectTask(func()));

		public static Task RunTask(Form owner, Func<CancellationToken, Task> func, string text = null) => Run(owner, text, (progress, cancellationToken) => ToObjectTask(func(cancellationToken)));

		public static Task<TResult> RunTask<T, TResult>(Form owner, Func<T, Task<TResult>> func, T argument) => Run(owner, null, (progress, cancellationToken) => func(argument));

		public static Task<T> RunTask<T>(Form owner, Func<Task<T>> func, string text = null) => Run(owner, text, (progress, cancellationToken) => func());

		public static Task RunTask(Form owner, Func<IProgress<PercentageAndTextProgressInfo>, CancellationToken, Task> func, string text = null) =>
			Run(owner, text, (progress, cancellationToken) => ToObjectTask(func(progress, cancellationToken)));

		public static Task<T> RunTask<T>(Form owner, Func<IProgress<PercentageAndTextProgressInfo>, CancellationToken, Task<T>> func, string text = null) =>
			Run(owner, text, func);

		public static Task RunAction(Form owner, Action action, string text = null) => Run(owner, text, (progress, cancellationToken) => ToObjectTask(Task.Run(action)));

		public static Task<TResult> RunFunc<T1, T2, TResult>(Form owner, Func<T1, T2, TResult> func, T1 argument1, T2 argument2) =>
			Run(owner, null, (progress, cancellationToken) => Task.Run(() => func(argument1, argument2)));

		static async Task<object> ToObjectTask(Task task)
		{
			await task;
			return null;
		}

		static async Task<T> Run<T>(Form owner, string text, Func<IProgress<PercentageAndTextProgressInfo>, CancellationToken, Task<T>> start)
		{
			GenericProgressDialog dialog = null;
			var progress = new Progress<PercentageAndTextProgressInfo>(info => dialog?.Report(info));
			using (var cancellation = new CancellationTokenSource())
			{
				var task = start(progress, cancellation.Token);
				if (owner == null || owner.IsDisposed || !owner.IsHandleCreated || SynchronizationContext.Current == null)
					return await task;

				if (!task.IsCompleted)
				{
					using (dialog = new GenericProgressDialog(owner, text))
					{
						dialog.Shown += async (sender, e) =>
						{
							try { await task; } catch { /* the caller sees it below */ }
							dialog.Close();
						};
						dialog.ShowDialog(owner);
					}
					dialog = null;
				}
				return await task;
			}
		}

		#endregion
	}
}
