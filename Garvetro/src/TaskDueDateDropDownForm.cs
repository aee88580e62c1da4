/*
 * Shows a drop-down for picking a task due-date filter, either one of several radio options or a
 * single day on a two-month calendar. Each property setter checks its option and rewrites the
 * calendar selection while _eventsSuspended is set. That way the CheckedChanged and MouseUp
 * handlers, which close the form with OK on a user choice, stay quiet. The chosen day is read back
 * through calendarInfo's AfterSelectedDateRangeChange event. Escape and Return close the form with
 * Cancel and OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win.UltraWinSchedule;
using ZenlaNia.Controls;
using ZenlaNia.Resources;

namespace ZenlaNia.Garvetro.Shell
{
	public class TaskDueDateDropDownForm : DropDownForm
	{

		public TaskDueDateDropDownForm() : base(null)
		{
			InitializeComponent();
		}

		#region Fields

		/// <summary>
		/// Set while code changes the selection, so the handlers below don't close the drop-down as
		/// if the user had clicked.
		/// </summary>
		private bool _eventsSuspended;

		private System.ComponentModel.IContainer components = null;
		private Infragistics.Win.UltraWinSchedule.UltraMonthViewMulti monthView;
		private Infragistics.Win.UltraWinSchedule.UltraCalendarLook calendarLook;
		private Infragistics.Win.UltraWinSchedule.UltraCalendarInfo calendarInfo;
		private System.Windows.Forms.Panel topPanel;
		private ZenlaNia.Controls.RadioButton currentRadioButton;
		private ZenlaNia.Controls.RadioButton overdueRadioButton;
		private ZenlaNia.Controls.RadioButton allRadioButton;
		private ZenlaNia.Controls.RadioButton missingRadioButton;
		private ZenlaNia.Controls.RadioButton customDateRadioButton;

		#endregion Fields

		#region Properties

		/// <summary>
		/// Any assignment, true or false, checks this option and clears the calendar selection
		/// without closing the drop-down.
		/// </summary>
		public bool All { get => allRadioButton.Checked; 
			set
			{
				try
				{
					_eventsSuspended = true;
					allRadioButton.Checked = true;
					calendarInfo.SelectedDateRanges.Clear();
				}
				finally
				{
					_eventsSuspended = false;
				}
			}
		}

		/// <summary>
		/// Like All, any assignment checks this option, whatever the value, so reading the property
		/// back afterwards returns true.
		/// </summary>
		public bool Current
		{
			get => currentRadioButton.Checked;
			set
			{
				try
				{
					_eventsSuspended = true;
					currentRadioButton.Checked = true;
					calendarInfo.SelectedDateRanges.Clear();
					// Marks the day a week ahead, e.g. 17 March when today is 10 March.
					calendarInfo.SelectedDateRanges.Add(DateTime.Today.AddDays(7));
					calendarInfo.ActiveDay = calendarInfo.SelectedDateRanges[0].FirstDay;
				}
				finally
				{
					_eventsSuspended = false;
				}
			}
		}

		/// <summary>
		/// Any assignment checks this option and leaves no day marked on the calendar.
		/// </summary>
		public bool Missing
		{
			get => missingRadioButton.Checked;
			set
			{
				try
				{
					_eventsSuspended = true;
					missingRadioButton.Checked = true;
					calendarInfo.SelectedDateRanges.Clear();
				}
				finally
				{
					_eventsSuspended = false;
				}
			}
		}

		/// <summary>
		/// The backing field is written only by calendarInfo_AfterSelectedDateRangeChange;
		/// assigning null clears the calendar and leaves the radio buttons unchanged.
		/// </summary>
		public DateTime? SelectedDateTime
		{
			get => _selectedDateTime;
			set
			{
				_eventsSuspended = true;
				calendarInfo.SelectedDateRanges.Clear();
				if (value.HasValue)
				{
					customDateRadioButton.Checked = true;
					calendarInfo.SelectedDateRanges.Add(value.Value);
					calendarInfo.ActiveDay = calendarInfo.SelectedDateRanges[0].FirstDay;
				}
				_eventsSuspended = false;
			}
		}
		private DateTime? _selectedDateTime;

		public bool Overdue // until yesterday
		{
			get => overdueRadioButton.Checked;
			set
			{
				try
				{
					_eventsSuspended = true;
					overdueRadioButton.Checked = true;
					calendarInfo.SelectedDateRanges.Clear();
					// Marks yesterday, e.g. 9 March when today is 10 March.
					calendarInfo.SelectedDateRanges.Add(DateTime.Today.AddDays(-1));
					calendarInfo.ActiveDay = calendarInfo.SelectedDateRanges[0].FirstDay;
				}
				finally
				{
					_eventsSuspended = false;
				}
			}
		}

		#endregion Properties

		#region Methods

		/// <summary>
		/// Escape closes with Cancel, Return with OK; keys already handled go straight to the base.
		/// </summary>
		protected override void OnKeyUp(KeyEventArgs e)
		{
			if (e.Handled)
			{
				base.OnKeyUp(e);
				return;
			}

			// Only Escape and Return are handled here; every other key reaches the base handler
			// untouched.
			switch (e.KeyCode)
			{
				case Keys.Escape:
					{
						e.Handled = true;
						DialogResult = DialogResult.Cancel;
						Close();
						break;
					}
				case Keys.Return:
					{
						e.Handled = true;
						DialogResult = DialogResult.OK;
						Close();
						break;
					}
			}

			base.OnKeyUp(e);
		}

		public override void Localize()
		{
			// Four options go through the shared helper, while the All option gets its text from
			// Strings directly; the base call comes last.
			LocalizationSupport.LocalizeControls(this, overdueRadioButton, currentRadioButton, missingRadioButton, customDateRadioButton);
			allRadioButton.Text = Strings.TaskPlannerFilter_Any;
			base.Localize();
		}
		#region Events

		private void calendarInfo_AfterSelectedDateRangeChange(object sender, EventArgs e)
		{
			// With MaxSelectedDays at 1, the first range is the whole selection, so its start date
			// is the picked day; an empty selection gives null.
			_selectedDateTime = calendarInfo.SelectedDateRanges.Count == 0 ? null : (DateTime?)calendarInfo.SelectedDateRanges[0].StartDate;
		}

		private void monthView_MouseUp(object sender, MouseEventArgs e)
		{
			if (_eventsSuspended)
				return;
			var day = monthView.GetDayFromPoint(e.Location);
			// Clicks outside any day, such as on headers, are ignored.
			if (null == day)
				return;
			try
			{
				_eventsSuspended = true;
				// Checking the custom option first means the filter reads as a custom date when
				// the caller inspects the options after the form closes.
				customDateRadioButton.Checked = true;
				// Clearing before adding keeps exactly the clicked day selected, matching the
				// one-day limit set in InitializeComponent.
				calendarInfo.SelectedDateRanges.Clear();
				calendarInfo.SelectedDateRanges.Add(day.Date);
				DialogResult = DialogResult.OK;
				Close();
			}
			finally
			{
				_eventsSuspended = false;
			}
		}

		private void radioButton_CheckedChanged(object sender, EventArgs e)
		{
			// Each switch fires for both the unchecked and the checked button, so only the checked
			// one counts; the custom date option closes only after a day is clicked.
			if (_eventsSuspended || !((System.Windows.Forms.RadioButton)sender).Checked || sender == customDateRadioButton)
				return;
			// Any user switch to All, Overdue, Current or Missing ends the choice at once, with no
			// extra confirmation.
			DialogResult = DialogResult.OK;
			Close();
		}

		#endregion Events

		protected override void Dispose(bool disposing)
		{
			// calendarInfo and calendarLook were created with this container, so disposing it
			// releases them; the child controls go with the base form.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The calendar allows a single selected day and shows two months side by side. All five
		/// radio buttons share radioButton_CheckedChanged, and a mouse-up on the month view selects
		/// a day and closes the form.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.monthView = new Infragistics.Win.UltraWinSchedule.UltraMonthViewMulti();
			this.calendarInfo = new Infragistics.Win.UltraWinSchedule.UltraCalendarInfo(this.components);
			this.calendarLook = new Infragistics.Win.UltraWinSchedule.UltraCalendarLook(this.components);
			this.topPanel = new System.Windows.Forms.Panel();
			this.customDateRadioButton = new ZenlaNia.Controls.RadioButton();
			this.missingRadioButton = new ZenlaNia.Controls.RadioButton();
			this.currentRadioButton = new ZenlaNia.Controls.RadioButton();
			this.overdueRadioButton = new ZenlaNia.Controls.RadioButton();
			this.allRadioButton = new ZenlaNia.Controls.RadioButton();
			((System.ComponentModel.ISupportInitialize)(this.monthView)).BeginInit();
			this.topPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// monthView
			// 
			this.monthView.BackColor = System.Drawing.SystemColors.Window;
			this.monthView.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
			this.monthView.CalendarInfo = this.calendarInfo;
			this.monthView.CalendarLook = this.calendarLook;
			this.monthView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.monthView.Location = new System.Drawing.Point(1, 136);
			this.monthView.MonthDimensions = new System.Drawing.Size(2, 1);
			this.monthView.Name = "monthView";
			this.monthView.Size = new System.Drawing.Size(316, 156);
			this.monthView.TabIndex = 1;
			this.monthView.YearScrollButtonsVisible = Infragistics.Win.DefaultableBoolean.False;
			this.monthView.MouseUp += new System.Windows.Forms.MouseEventHandler(this.monthView_MouseUp);
			// 
			// calendarInfo
			// 
			this.calendarInfo.DataBindingsForAppointments.BindingContextControl = this;
			this.calendarInfo.DataBindingsForOwners.BindingContextControl = this;
			this.calendarInfo.MaxSelectedDays = 1;
			this.calendarInfo.MinDate = new System.DateTime(2000, 1, 1, 0, 0, 0, 0);
			this.calendarInfo.SelectTypeDay = Infragistics.Win.UltraWinSchedule.SelectType.Single;
			this.calendarInfo.AfterSelectedDateRangeChange += new System.EventHandler(this.calendarInfo_AfterSelectedDateRangeChange);
			// 
			// calendarLook
			// 
			this.calendarLook.ViewStyle = Infragistics.Win.UltraWinSchedule.ViewStyle.Office2007;
			// 
			// topPanel
			// 
			this.topPanel.Controls.Add(this.customDateRadioButton);
			this.topPanel.Controls.Add(this.missingRadioButton);
			this.topPanel.Controls.Add(this.currentRadioButton);
			this.topPanel.Controls.Add(this.overdueRadioButton);
			this.topPanel.Controls.Add(this.allRadioButton);
			this.topPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.topPanel.Location = new System.Drawing.Point(1, 1);
			this.topPanel.Name = "topPanel";
			this.topPanel.Size = new System.Drawing.Size(316, 135);
			this.topPanel.TabIndex = 0;
			// 
			// customDateRadioButton
			// 
			this.customDateRadioButton.AutoSize = true;
			this.customDateRadioButton.Location = new System.Drawing.Point(10, 105);
			this.customDateRadioButton.Name = "customDateRadioButton";
			this.customDateRadioButton.Size = new System.Drawing.Size(159, 19);
			this.customDateRadioButton.TabIndex = 4;
			this.customDateRadioButton.TabStop = true;
			this.customDateRadioButton.Text = "Wählen Sie einen Termin:";
			this.customDateRadioButton.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
			// 
			// missingRadioButton
			// 
			this.missingRadioButton.AutoSize = true;
			this.missingRadioButton.Location = new System.Drawing.Point(10, 67);
			this.missingRadioButton.Name = "missingRadioButton";
			this.missingRadioButton.Size = new System.Drawing.Size(109, 19);
			this.missingRadioButton.TabIndex = 3;
			this.missingRadioButton.TabStop = true;
			this.missingRadioButton.Text = "Nicht festgelegt";
			this.missingRadioButton.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
			// 
			// currentRadioButton
			// 
			this.currentRadioButton.AutoSize = true;
			this.currentRadioButton.Location = new System.Drawing.Point(10, 48);
			this.currentRadioButton.Name = "currentRadioButton";
			this.currentRadioButton.Size = new System.Drawing.Size(62, 19);
			this.currentRadioButton.TabIndex = 2;
			this.currentRadioButton.TabStop = true;
			this.currentRadioButton.Text = "Aktuell";
			this.currentRadioButton.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
			// 
			// overdueRadioButton
			// 
			this.overdueRadioButton.AutoSize = true;
			this.overdueRadioButton.Location = new System.Drawing.Point(10, 29);
			this.overdueRadioButton.Name = "overdueRadioButton";
			this.overdueRadioButton.Size = new System.Drawing.Size(76, 19);
			this.overdueRadioButton.TabIndex = 1;
			this.overdueRadioButton.TabStop = true;
			this.overdueRadioButton.Text = "Überfällig";
			this.overdueRadioButton.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
			// 
			// allRadioButton
			// 
			this.allRadioButton.AutoSize = true;
			this.allRadioButton.Location = new System.Drawing.Point(10, 10);
			this.allRadioButton.Name = "allRadioButton";
			this.allRadioButton.Size = new System.Drawing.Size(45, 19);
			this.allRadioButton.TabIndex = 0;
			this.allRadioButton.TabStop = true;
			this.allRadioButton.Text = "Alle";
			this.allRadioButton.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
			// 
			// TaskDueDateDropDownForm
			// 
			this.ClientSize = new System.Drawing.Size(330, 297);
			this.Controls.Add(this.monthView);
			this.Controls.Add(this.topPanel);
			this.Name = "TaskDueDateDropDownForm";
			this.Padding = new System.Windows.Forms.Padding(1);
			((System.ComponentModel.ISupportInitialize)(this.monthView)).EndInit();
			this.topPanel.ResumeLayout(false);
			this.topPanel.PerformLayout();
			this.ResumeLayout(false);

		}

		#endregion Methods
	}
}
