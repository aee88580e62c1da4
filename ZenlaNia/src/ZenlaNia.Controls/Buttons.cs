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

	public class GroupBox : System.Windows.Forms.GroupBox
	{
	}
}
