/*
 * Shows a modal-style progress window for a BackgroundWorker whose DoWork handler is supplied by
 * the caller. Initialize stores the worker and handler and subscribes the handlers through
 * Observe, so it must run before the worker starts. Progress reports update the label and bar, and
 * completion sets DialogResult to OK. Closing stops the timer, requests cancellation if the worker
 * is busy and unsubscribes the handlers again.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Gibraltar.Agent;
using Infragistics.Win.UltraWinProgressBar;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Citations;
using ZenlaNia.Garvetro.Metadata;
using ZenlaNia.Controls;
using ZenlaNia.Resources;

namespace ZenlaNia.Garvetro.Shell
{
	public partial class ProgressDialog : FormBase
	{
		#region Events
		#region ColorScheme

		protected override void ChangeColorScheme(Drawing.ColorScheme colorScheme)
		{
			mainProgressBar.ChangeColorScheme(colorScheme);
			base.ChangeColorScheme(colorScheme);
		}
		#endregion
		#region Close

		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			// The timer exists only when Initialize was given a maximum of -1, hence the null
			// check.
			if (_marqueeTimer != null) _marqueeTimer.Stop();

			// CancelAsync only sets CancellationPending; the DoWork handler has to check it to
			// actually stop.
			if (_worker.IsBusy)
				_worker.CancelAsync();
			Observe(false);
			base.OnClosing(e);
		}

		#endregion
		#endregion

		private DoWorkEventHandler _doWorkDelegate;
		private string _progressText;
		private BackgroundWorker _worker;
		private System.Windows.Forms.Timer _marqueeTimer;

		public ProgressDialog()
		{
			InitializeComponent();
		}

		#region Public Members

		public override void Localize()
		{
			LocalizationSupport.LocalizeControls(this, cancelledButton);
			statusLabel.AutoEllipsis = true;
			base.Localize();
		}

		public override void LocalizeFormText()
		{
			Text = Strings.ProgressDialogDefaultCaption;
			base.LocalizeFormText();
		}
		#endregion

		#region Private Members

		/// <summary>
		/// Adds or removes the same three handlers, so close undoes what Initialize attached; does
		/// nothing before a worker is set.
		/// </summary>
		private void Observe(bool start)
		{
			if (_worker == null) return;

			if (start)
			{
				_worker.ProgressChanged += Worker_ProgressChanged;
				_worker.RunWorkerCompleted += Worker_RunWorkerCompleted;
				_worker.DoWork += _doWorkDelegate;
			}
			else
			{
				_worker.ProgressChanged -= Worker_ProgressChanged;
				_worker.RunWorkerCompleted -= Worker_RunWorkerCompleted;
				_worker.DoWork -= _doWorkDelegate;
			}
		}

		#endregion

		#region Internal Members

		internal void Initialize(BackgroundWorker worker, DoWorkEventHandler doWorkDelegate, int progressMaximum, string progressText, bool allowCancel = true)
		{
			_worker = worker;
			// Both flags are required: CancelAsync and ReportProgress throw
			// InvalidOperationException when the matching flag is false.
			_worker.WorkerSupportsCancellation = true;
			_worker.WorkerReportsProgress = true;
			_doWorkDelegate = doWorkDelegate;
			_progressText = progressText;

			cancelledButton.Visible = allowCancel;

			// -1 means the total is unknown, so the bar keeps its maximum and a one-second timer
			// cycles it while the fixed text shows at once.
			if (progressMaximum == -1)
			{
				mainProgressBar.Style = Infragistics.Win.UltraWinProgressBar.ProgressBarStyle.Default;
				statusLabel.Text = _progressText;
				mainProgressBar.TextVisible = true;
				mainProgressBar.Text = string.Empty;

				_marqueeTimer = new System.Windows.Forms.Timer();
				_marqueeTimer.Interval = 1000;
				_marqueeTimer.Tick += _marqueeTimer_Tick;
				_marqueeTimer.Start();
			}
			else mainProgressBar.Maximum = progressMaximum;

			Observe(true);
		}

		#endregion

		#region EventHandlers

		/// <summary>
		/// Wraps to 0 at the maximum, so with a maximum of 100 the bar fills over 100 ticks and
		/// restarts.
		/// </summary>
		void _marqueeTimer_Tick(object sender, EventArgs e)
		{
			try
			{
				if (mainProgressBar.Value == mainProgressBar.Maximum)
					mainProgressBar.Value = 0;

				mainProgressBar.Value++;
			}
			catch { }
		}

		private void cancelledButton_Click(object sender, EventArgs e)
		{
			if (_marqueeTimer != null) _marqueeTimer.Stop();
			_worker.CancelAsync();
		}

		private void Worker_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
		{
			try
			{
				if (!IsHandleCreated) return;

				// _progressText acts as a format string: "Loading {0}" with UserState "a.ris"
				// shows "Loading a.ris"; without UserState the text shows unchanged.
				if (e.UserState != null && !string.IsNullOrEmpty(_progressText))
					statusLabel.Text = string.Format(_progressText, e.UserState.ToString());
				else if (e.UserState != null)
					statusLabel.Text = e.UserState.ToString();
				else if (!string.IsNullOrEmpty(_progressText))
					statusLabel.Text = _progressText;

				// Once the bar is full, later reports only change the label.
				if (mainProgressBar.Value == mainProgressBar.Maximum) return;

				// -1 advances the bar one step, letting callers report items counted instead of a
				// percentage.
				if (e.ProgressPercentage == -1)
					mainProgressBar.Value++;
				else
					mainProgressBar.Value = e.ProgressPercentage;
			}
			catch (Exception exception)
			{
				// Failures, such as a bad format string, are logged as warnings rather than
				// thrown.
				Log.Warning(exception, string.Empty, exception.Message, null);
			}
		}

		private void Worker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
		{
			// This runs after success, failure or cancellation alike; the event args are not
			// examined here.
			DialogResult = DialogResult.OK;
		}
		#endregion
	}
}
