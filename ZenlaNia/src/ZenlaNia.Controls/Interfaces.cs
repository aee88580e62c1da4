using ZenlaNia.Drawing;

namespace ZenlaNia.Controls
{
	/// <summary>A control that opens a <see cref="DropDownForm"/> and owns it while it is open.</summary>
	public interface IDropDownHost
	{
	}

	/// <summary>A control that watches its child controls itself (focus, keys), so its form leaves them alone.</summary>
	public interface IObserveChildControls
	{
		bool ObserveChildControls { get; }
	}

	/// <summary>A text editor whose clipboard commands a form's toolbar can perform.</summary>
	public interface ITextEditor
	{
		bool CanCopy { get; }
		void Copy();
	}

	/// <summary>A panel that edits the object selected in a property list.</summary>
	public interface IPropertyEditorControl
	{
		object SelectedObject { get; set; }
		bool Visible { get; set; }
		bool AcceptsObject(object selectedObject);
		void Accept();
		void ChangeColorScheme(ColorScheme colorScheme);
	}
}
