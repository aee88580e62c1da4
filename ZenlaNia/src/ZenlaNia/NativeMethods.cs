using System.Windows.Forms;

namespace ZenlaNia
{
	/// <summary>Windows calls of the product's general code.</summary>
	public static class NativeMethods
	{
		/// <summary>Stops the control from redrawing (and laying out) until <see cref="ResumeDrawing"/>.</summary>
		public static void SuspendDrawing(Control control) => ControlUtility.BeginUpdate(control);

		/// <summary>Lets the control redraw again and redraws it.</summary>
		public static void ResumeDrawing(Control control) => ControlUtility.EndUpdate(control);
	}
}
