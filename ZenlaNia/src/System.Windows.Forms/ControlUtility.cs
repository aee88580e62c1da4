using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace System.Windows.Forms
{
	/// <summary>Control helpers of the product.</summary>
	public static class ControlUtility
	{
		const int WM_SETREDRAW = 0x000B;

		class UpdateCount { public int Value; }
		static readonly ConditionalWeakTable<Control, UpdateCount> _updateCounts = new ConditionalWeakTable<Control, UpdateCount>();

		/// <summary>Stops layout and drawing of the control until the matching <see cref="EndUpdate"/>; calls nest.</summary>
		public static void BeginUpdate(Control control)
		{
			var count = _updateCounts.GetOrCreateValue(control);
			if (count.Value++ > 0) return;
			control.SuspendLayout();
			SetRedraw(control, false);
		}

		/// <summary>Resumes layout and drawing after the outermost <see cref="BeginUpdate"/> and redraws the control.</summary>
		public static void EndUpdate(Control control)
		{
			if (!_updateCounts.TryGetValue(control, out var count) || count.Value == 0) return;
			if (--count.Value > 0) return;
			SetRedraw(control, true);
			control.ResumeLayout(true);
			control.Invalidate(true);
		}

		static void SetRedraw(Control control, bool redraw)
		{
			if (!control.IsHandleCreated) return;
			try
			{
				SendMessage(control.Handle, WM_SETREDRAW, (IntPtr)(redraw ? 1 : 0), IntPtr.Zero);
			}
			catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
			{
				// Not Windows: suspending the layout is all there is.
			}
		}

		[DllImport("user32.dll")]
		static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

		/// <summary>The control that has the focus inside the given one: its active control, followed down through nested containers.</summary>
		public static Control GetActiveControlResolved(ContainerControl container)
		{
			Control control = container?.ActiveControl;
			while (control is ContainerControl inner && inner.ActiveControl != null)
				control = inner.ActiveControl;
			return control;
		}
	}
}
