namespace ZenlaNia.Controls
{
	// The product's own control types, so that forms can be styled in one place; they behave as the Windows Forms controls.

	public class Button : System.Windows.Forms.Button
	{
	}

	public class CheckBox : System.Windows.Forms.CheckBox
	{
	}

	public class RadioButton : System.Windows.Forms.RadioButton
	{
	}

	/// <summary>The designers initialize it as a supporting-initialize control (BeginInit/EndInit around its set-up); layout waits until EndInit.</summary>
	public class GroupBox : System.Windows.Forms.GroupBox, System.ComponentModel.ISupportInitialize
	{
		void System.ComponentModel.ISupportInitialize.BeginInit() => SuspendLayout();

		void System.ComponentModel.ISupportInitialize.EndInit() => ResumeLayout(true);
	}
}
