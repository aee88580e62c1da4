using System.Windows.Forms;
using ZenlaNia.Resources;

namespace ZenlaNia.Controls
{
	/// <summary>Gives controls their texts from the ControlTexts resources.</summary>
	public static class LocalizationSupport
	{
		/// <summary>
		/// Sets the text of each control to the ControlTexts entry "&lt;type of owner&gt;_&lt;control name&gt;"; a control without
		/// an entry keeps its text.
		/// </summary>
		public static void LocalizeControls(Control owner, params Control[] controls)
		{
			if (owner == null || controls == null) return;
			var prefix = owner.GetType().Name + "_";
			foreach (var control in controls)
			{
				if (control == null || string.IsNullOrEmpty(control.Name)) continue;
				var text = ControlTexts.ResourceManager.GetString(prefix + control.Name, ControlTexts.Culture);
				if (text != null) control.Text = text;
			}
		}
	}
}
