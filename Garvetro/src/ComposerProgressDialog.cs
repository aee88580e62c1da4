/*
 * Shows a small dialog with a marquee progress bar while a composer's output is produced, and runs
 * that output on the first timer tick after the form loads so the dialog can appear before the
 * work starts. The tick hands the stored composer and output option to an OutputHelper scoped to
 * this form. Any exception from the output is sent to telemetry with the form name and option,
 * then shown in a message box.
 */
using ZenlaNia.Garvetro.Composition;
using ZenlaNia.Garvetro.Properties;
using ZenlaNia.Garvetro.Settings;
using system = System;
using ZenlaNia.Garvetro.Shell;
using ZenlaNia.Resources;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using ZenlaNia.Controls;
using ZenlaNia.ApplicationInsights;

namespace ZenlaNia.Garvetro.Shell
{
	public partial class ComposerProgressDialog : FormBase
	{
		#region Variables
		private IComposer _composer;
		private OutputOption _outputOption;
		#endregion

		#region Event-Handling
		protected override void OnLoad(system.EventArgs e)
		{
			this.timer1.Start();
			base.OnLoad(e);
		}

		#endregion

		#region Constructor
		public ComposerProgressDialog(IComposer composer, OutputOption outputOption)
		{
			InitializeComponent();
			// When the designer builds the form there are no real arguments, so both fields keep
			// their default values.
			if (!ZenlaNia.Environment.DesignTime)
			{
				this._composer = composer;
				this._outputOption = outputOption;
			}
		}
		#endregion

		public override void LocalizeFormText()
		{
			this.Text = Strings.ProgressDialogDefaultCaption;
			base.LocalizeFormText();
		}

		#region Methods

		private void timer1_Tick(object sender, system.EventArgs e)
		{
			// Stopped before the work so no later tick can start a second output; the timer exists
			// only to defer Output until after OnLoad.
			this.timer1.Stop();
			using (OutputHelper h = new OutputHelper(this, this._composer))
			{
				// A failed output (a print with no printer) is logged and shown; the dialog then closes as after a done one.
				try
				{
					h.Output(this._outputOption);
				}
				catch (system.Exception exception)
				{
					Telemetry.TrackException(exception, SeverityLevel.Error, ("Form", GetType().Name), ("OutputOption", this._outputOption));
					MessageBox.Show(this, exception.Message, ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		#endregion
	}
}
