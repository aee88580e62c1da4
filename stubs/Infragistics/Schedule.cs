// Stand-in for Infragistics.Win.UltraWinSchedule (the commercial calendar controls), written from the
// calls that part 001 makes: a calendar info that holds the selected days, and a month view on top of
// the Windows Forms MonthCalendar that shows and changes that selection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinSchedule
{
    public enum SelectType { Default, None, Single, Extended }
    public enum ViewStyle { Default, Standard, Office2003, Office2007 }

    /// <summary>One day of the calendar.</summary>
    public class Day
    {
        internal Day(DateTime date) { Date = date.Date; }
        public DateTime Date { get; }
    }

    public class DateRange
    {
        internal DateRange(DateTime start, DateTime end) { StartDate = start.Date; EndDate = end.Date; }
        public DateTime StartDate { get; }
        internal DateTime EndDate { get; }
        public Day FirstDay { get { return new Day(StartDate); } }
    }

    /// <summary>The selected date ranges; every change raises the calendar info's AfterSelectedDateRangeChange.</summary>
    public class SelectedDateRanges : IEnumerable<DateRange>
    {
        internal SelectedDateRanges(UltraCalendarInfo info) { _info = info; }
        private readonly UltraCalendarInfo _info;
        private readonly List<DateRange> _ranges = new List<DateRange>();
        public int Count { get { return _ranges.Count; } }
        public DateRange this[int index] { get { return _ranges[index]; } }
        public DateRange Add(DateTime date) { return Add(date, date); }
        public DateRange Add(DateTime start, DateTime end)
        {
            var range = new DateRange(start, end);
            _ranges.Add(range);
            _info.OnSelectionChanged();
            return range;
        }
        public void Clear()
        {
            if (_ranges.Count == 0) return;
            _ranges.Clear();
            _info.OnSelectionChanged();
        }
        public IEnumerator<DateRange> GetEnumerator() { return _ranges.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return _ranges.GetEnumerator(); }
    }

    public class CalendarDataBindings
    {
        public Control BindingContextControl { get; set; }
    }

    /// <summary>The calendar data shared by the schedule controls: the selection, the active day and limits.</summary>
    public class UltraCalendarInfo : Component
    {
        public UltraCalendarInfo() { SelectedDateRanges = new SelectedDateRanges(this); }
        public UltraCalendarInfo(IContainer container) : this() { container?.Add(this); }
        private Day _activeDay;
        public SelectedDateRanges SelectedDateRanges { get; }
        public DateTime MinDate { get; set; } = new DateTime(1753, 1, 1);
        public int MaxSelectedDays { get; set; }
        public SelectType SelectTypeDay { get; set; }
        public CalendarDataBindings DataBindingsForAppointments { get; } = new CalendarDataBindings();
        public CalendarDataBindings DataBindingsForOwners { get; } = new CalendarDataBindings();
        public Day ActiveDay { get { return _activeDay ?? new Day(DateTime.Today); } set { _activeDay = value; Changed?.Invoke(); } }
        public event EventHandler AfterSelectedDateRangeChange;
        internal event Action Changed;

        internal void OnSelectionChanged()
        {
            Changed?.Invoke();
            AfterSelectedDateRangeChange?.Invoke(this, EventArgs.Empty);
        }
    }

    public class UltraCalendarLook : Component
    {
        public UltraCalendarLook() { }
        public UltraCalendarLook(IContainer container) : this() { container?.Add(this); }
        public ViewStyle ViewStyle { get; set; }
    }

    /// <summary>Months side by side; a day picked by the user becomes the calendar info's selection.</summary>
    public class UltraMonthViewMulti : MonthCalendar, ISupportInitialize
    {
        private UltraCalendarInfo _info;
        private bool _syncing;

        public UltraCalendarLook CalendarLook { get; set; }
        public UIElementBorderStyle BorderStyle { get; set; }
        public DefaultableBoolean YearScrollButtonsVisible { get; set; }
        public Size MonthDimensions { get { return CalendarDimensions; } set { CalendarDimensions = value; } }

        public UltraCalendarInfo CalendarInfo
        {
            get { return _info; }
            set
            {
                if (_info != null) _info.Changed -= ShowInfo;
                _info = value;
                if (_info != null) { _info.Changed += ShowInfo; ShowInfo(); }
            }
        }

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { ShowInfo(); }

        /// <summary>The day under the point, or null when the point is not on a day.</summary>
        public Day GetDayFromPoint(Point point)
        {
            var hit = HitTest(point);
            bool onDay = hit.HitArea == HitArea.Date || hit.HitArea == HitArea.PrevMonthDate || hit.HitArea == HitArea.NextMonthDate;
            return onDay && hit.Time > DateTime.MinValue ? new Day(hit.Time) : null;
        }

        private void ShowInfo()
        {
            if (_info == null || _syncing) return;
            _syncing = true;
            try
            {
                if (_info.MinDate < MaxDate) MinDate = _info.MinDate;
                MaxSelectionCount = Math.Max(1, _info.MaxSelectedDays > 0 ? _info.MaxSelectedDays : 7);
                if (_info.SelectedDateRanges.Count > 0)
                {
                    var r = _info.SelectedDateRanges[0];
                    SelectionRange = new SelectionRange(r.StartDate, r.EndDate);
                }
                else if (_info.ActiveDay != null) SetDate(_info.ActiveDay.Date);
            }
            finally { _syncing = false; }
        }

        protected override void OnDateSelected(DateRangeEventArgs e)
        {
            base.OnDateSelected(e);
            if (_info == null || _syncing) return;
            _syncing = true;
            try
            {
                _info.SelectedDateRanges.Clear();
                _info.SelectedDateRanges.Add(e.Start, e.End);
            }
            finally { _syncing = false; }
        }
    }
}
