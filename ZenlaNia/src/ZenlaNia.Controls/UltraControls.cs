using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.UltraWinProgressBar;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win.UltraWinTree;
using ZenlaNia.Drawing;

namespace ZenlaNia.Controls
{
	/// <summary>The product's toolbars manager: a click on a tool performs the command of the tool's key on the form (<see cref="FormBase"/>).</summary>
	public class ToolbarsManager : UltraToolbarsManager
	{
		public ToolbarsManager(IContainer container) : base(container)
		{
			ToolClick += (sender, e) => Form?.PerformToolCommand(e.Tool, e.ListToolItem);
			BeforeToolDropdown += (sender, e) => Form?.RaiseBeforeToolDropDown(e);
		}

		FormBase Form => (DockWithinContainer as FormBase) ?? DockWithinContainer?.FindForm() as FormBase;

		/// <summary>Whether the toolbars take the colour scheme of the form.</summary>
		public bool InheritColorScheme { get; set; } = true;

		/// <summary>Colours the dock areas of the toolbars after the scheme.</summary>
		public void ChangeColorScheme(ColorScheme colorScheme)
		{
			if (DockWithinContainer == null || colorScheme == null) return;
			foreach (var area in DockWithinContainer.Controls.OfType<UltraToolbarsDockArea>())
				area.BackColor = colorScheme.Light;
		}
	}

	/// <summary>The product's grid.</summary>
	public class UltraGrid : Infragistics.Win.UltraWinGrid.UltraGrid
	{
		/// <summary>Every other row has a slightly darker background.</summary>
		public bool ShowAlternateRowBackColors
		{
			get => AlternatingRowsDefaultCellStyle.BackColor == KnownColors.LightGray;
			set => AlternatingRowsDefaultCellStyle.BackColor = value ? KnownColors.LightGray : Color.Empty;
		}
	}

	/// <summary>The product's tree.</summary>
	public class Tree : UltraTree
	{
		/// <summary>The key under which the tree's settings are kept apart from those of other trees.</summary>
		public string SettingsKey { get; set; }
	}

	/// <summary>The product's tab control.</summary>
	public class TabControl : UltraTabControl
	{
	}

	/// <summary>The product's progress bar, filled in the colour scheme of its form.</summary>
	public class ProgressBar : UltraProgressBar
	{
		public void ChangeColorScheme(ColorScheme colorScheme)
		{
			if (colorScheme == null) return;
			if (FillAppearance == null) FillAppearance = new Infragistics.Win.Appearance();
			FillAppearance.BackColor = colorScheme.Middle;
			Invalidate();
		}
	}

	/// <summary>A button that shows the image of its appearance next to its text.</summary>
	public class ImageButton : System.Windows.Forms.Button
	{
		Infragistics.Win.Appearance _appearance;

		public Infragistics.Win.Appearance Appearance
		{
			get => _appearance;
			set
			{
				_appearance = value;
				Image = value?.Image as Image;
				if (value == null) return;
				switch (value.ImageHAlign)
				{
					case HAlign.Right:
						ImageAlign = ContentAlignment.MiddleRight;
						TextImageRelation = TextImageRelation.TextBeforeImage;
						break;
					case HAlign.Center:
						ImageAlign = ContentAlignment.MiddleCenter;
						break;
					default:
						ImageAlign = ContentAlignment.MiddleLeft;
						TextImageRelation = TextImageRelation.ImageBeforeText;
						break;
				}
			}
		}
	}
}
