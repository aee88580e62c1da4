using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ZenlaNia.Collections;
using ZenlaNia.Controls;

namespace ZenlaNia.Garvetro.Shell.Controls.SmartRepeaters
{
	/// <summary>What a row's <see cref="SmartRepeaterRow{T}.Refresh"/> has to do: lay out only, or also reload its texts and icons.</summary>
	[Flags]
	public enum SmartRepeaterRefresh
	{
		Layout = 1,
		ReloadData = 2
	}

	/// <summary>
	/// A scrolling list with one row of controls per item of <see cref="DataSource"/>. The subclass creates the rows
	/// (<see cref="CreateRow"/>); each row fills and sizes its <see cref="SmartRepeaterRow{T}.ContentPanel"/>, and
	/// the repeater stacks the panels. Mouse events on a row's observed controls come out as row events.
	/// </summary>
	public abstract class SmartRepeater<T> : UserControl where T : class
	{
		readonly List<SmartRepeaterRow<T>> _rows = new List<SmartRepeaterRow<T>>();
		NotificationCollection<T> _dataSource;

		protected SmartRepeater()
		{
			AutoScroll = true;
		}

		internal abstract SmartRepeaterRow<T> CreateRow();

		/// <summary>The items shown; changes to the collection are shown at once.</summary>
		public NotificationCollection<T> DataSource
		{
			get => _dataSource;
			set
			{
				if (_dataSource != null)
					_dataSource.CollectionChanged -= dataSource_CollectionChanged;
				_dataSource = value;
				if (_dataSource != null)
					_dataSource.CollectionChanged += dataSource_CollectionChanged;
				RefreshRows(SmartRepeaterRefresh.ReloadData);
			}
		}

		/// <summary>The rows, in the order of <see cref="DataSource"/>.</summary>
		public IReadOnlyList<SmartRepeaterRow<T>> Rows => _rows;

		public int ScalePositionValueX(int value) => value.ScaleX();

		public int ScalePositionValueY(int value) => value.ScaleY();

		public event EventHandler<SmartRepeaterRowMouseEventArgs<T>> RowMouseDown;
		public event EventHandler<SmartRepeaterRowMouseEventArgs<T>> RowMouseUp;
		public event EventHandler<SmartRepeaterRowMouseEventArgs<T>> RowDoubleClick;

		internal void OnRowMouseDown(SmartRepeaterRowMouseEventArgs<T> e) => RowMouseDown?.Invoke(this, e);
		internal void OnRowMouseUp(SmartRepeaterRowMouseEventArgs<T> e) => RowMouseUp?.Invoke(this, e);
		internal void OnRowDoubleClick(SmartRepeaterRowMouseEventArgs<T> e) => RowDoubleClick?.Invoke(this, e);

		void dataSource_CollectionChanged(object sender, CollectionChangedEventArgs<T> e)
		{
			RefreshRows(SmartRepeaterRefresh.ReloadData);
		}

		protected override void OnClientSizeChanged(EventArgs e)
		{
			base.OnClientSizeChanged(e);
			RefreshRows(SmartRepeaterRefresh.Layout);
		}

		/// <summary>Makes one row per item, lets each row refresh itself and stacks the rows' panels.</summary>
		internal void RefreshRows(SmartRepeaterRefresh action)
		{
			var count = _dataSource?.Count ?? 0;
			SuspendLayout();
			try
			{
				while (_rows.Count > count)
				{
					var row = _rows[_rows.Count - 1];
					_rows.RemoveAt(_rows.Count - 1);
					row.ListItem = null;
					Controls.Remove(row.ContentPanel);
					row.ContentPanel.Dispose();
				}
				while (_rows.Count < count)
				{
					var row = CreateRow();
					_rows.Add(row);
					Controls.Add(row.ContentPanel);
					row.Localize();
					action |= SmartRepeaterRefresh.ReloadData;
				}

				var y = AutoScrollPosition.Y;
				for (var i = 0; i < count; i++)
				{
					var row = _rows[i];
					if (!ReferenceEquals(row.ListItem, _dataSource[i]))
					{
						row.ListItem = _dataSource[i];
						action |= SmartRepeaterRefresh.ReloadData;
					}
					row.ContentPanel.Location = new System.Drawing.Point(0, y);
					row.ContentPanel.Width = ClientSize.Width;
					row.Refresh(action);
					y += row.ContentPanel.Height;
				}
			}
			finally
			{
				ResumeLayout(true);
			}
		}
	}

	/// <summary>One row of a <see cref="SmartRepeater{T}"/>: the controls that show <see cref="ListItem"/> in <see cref="ContentPanel"/>.</summary>
	public abstract class SmartRepeaterRow<T> where T : class
	{
		protected SmartRepeaterRow(SmartRepeater<T> smartRepeater)
		{
			SmartRepeater = smartRepeater;
			ContentPanel = new Panel();
			ObserveControl(ContentPanel, true);
		}

		public SmartRepeater<T> SmartRepeater { get; }

		/// <summary>The panel that holds the row's controls; the row sets its height, the repeater its place and width.</summary>
		public Panel ContentPanel { get; }

		/// <summary>The item the row shows; a change of an entity's properties (e.g. saved by its form) shows at once.</summary>
		public T ListItem
		{
			get => _listItem;
			internal set
			{
				if (_listItem is IGarvetroEntity old) old.PropertyChanged -= ListItem_PropertyChanged;
				_listItem = value;
				if (value is IGarvetroEntity entity) entity.PropertyChanged += ListItem_PropertyChanged;
			}
		}
		T _listItem;

		void ListItem_PropertyChanged(object sender, EventArgs e)
		{
			if (!SmartRepeater.IsDisposed && !SmartRepeater.InvokeRequired) SmartRepeater.RefreshRows(SmartRepeaterRefresh.ReloadData);
		}

		/// <summary>True for a row that only stands in for an item (e.g. to measure), whose icons are not loaded.</summary>
		public bool IsDummy { get; internal set; }

		/// <summary>The control and the property of <see cref="ListItem"/> it shows; null for no control.</summary>
		public virtual ISmartRepeaterRowControlContext<T> GetControlContext(Control control)
		{
			return control == null ? null : new SmartRepeaterRowControlContext<T>(control, null);
		}

		internal abstract void Localize();

		internal abstract void Refresh(SmartRepeaterRefresh action);

		protected void StartLayout() => ContentPanel.SuspendLayout();

		protected void EndLayout() => ContentPanel.ResumeLayout(true);

		/// <summary>Starts or stops passing the control's mouse events on as the repeater's row events.</summary>
		protected void ObserveControl(Control control, bool start)
		{
			if (start)
			{
				control.MouseDown += control_MouseDown;
				control.MouseUp += control_MouseUp;
				control.DoubleClick += control_DoubleClick;
			}
			else
			{
				control.MouseDown -= control_MouseDown;
				control.MouseUp -= control_MouseUp;
				control.DoubleClick -= control_DoubleClick;
			}
		}

		void control_MouseDown(object sender, MouseEventArgs e) => SmartRepeater.OnRowMouseDown(new SmartRepeaterRowMouseEventArgs<T>(this, (Control)sender, e));

		void control_MouseUp(object sender, MouseEventArgs e) => SmartRepeater.OnRowMouseUp(new SmartRepeaterRowMouseEventArgs<T>(this, (Control)sender, e));

		void control_DoubleClick(object sender, EventArgs e) => SmartRepeater.OnRowDoubleClick(new SmartRepeaterRowMouseEventArgs<T>(this, (Control)sender, new MouseEventArgs(Control.MouseButtons, 2, 0, 0, 0)));
	}

	public interface ISmartRepeaterRowControlContext<T> where T : class
	{
		Control Control { get; }

		/// <summary>The property of the row's item that the control shows; null for a control tied to none.</summary>
		Metadata.IGarvetroPropertyDescriptor Property { get; }

		bool IsEditable { get; }

		bool SelectsRow { get; }
	}

	public class SmartRepeaterRowControlContext<T> : ISmartRepeaterRowControlContext<T> where T : class
	{
		public SmartRepeaterRowControlContext(Control control, Metadata.IGarvetroPropertyDescriptor property) : this(control, property, true, false) { }

		public SmartRepeaterRowControlContext(Control control, Metadata.IGarvetroPropertyDescriptor property, bool isEditable, bool selectsRow)
		{
			Control = control;
			Property = property;
			IsEditable = isEditable;
			SelectsRow = selectsRow;
		}

		public Control Control { get; }
		public Metadata.IGarvetroPropertyDescriptor Property { get; }
		public bool IsEditable { get; }
		public bool SelectsRow { get; }
	}

	public class SmartRepeaterRowMouseEventArgs<T> : MouseEventArgs where T : class
	{
		public SmartRepeaterRowMouseEventArgs(SmartRepeaterRow<T> row, Control control, MouseEventArgs e) : base(e.Button, e.Clicks, e.X, e.Y, e.Delta)
		{
			Row = row;
			Control = control;
		}

		public SmartRepeaterRow<T> Row { get; }
		public Control Control { get; }

		/// <summary>Set by a handler that has dealt with the event.</summary>
		public bool Handled { get; set; }

		public ISmartRepeaterRowControlContext<T> GetControlContext() => Row.GetControlContext(Control);
	}
}
