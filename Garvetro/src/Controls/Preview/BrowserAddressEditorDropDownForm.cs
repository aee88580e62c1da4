/*
 * An owned drop-down window listing `Uri` items in one owner-drawn list box. Each row shows a
 * project label in gray, then the address in black at a fixed scaled offset. The `Project`
 * property must be set before rows are drawn, because it supplies both the label and the selection
 * color.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using ZenlaNia.Controls;
using ZenlaNia.Drawing;
using System.IO;

namespace ZenlaNia.Garvetro.Shell.Controls.Preview
{
	internal partial class BrowserAddressEditorDropDownForm : DropDownForm
	{
		#region Properties

		public Project Project { get; set; }

		#endregion

		public BrowserAddressEditorDropDownForm() : base(null)
		{
			InitializeComponent();
		}

		#region Event-Related Methods

		protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
		{
			base.ScaleControl(factor, specified);
			// Keeps rows proportional when the form scales: a height factor of 1.5 turns 18 into
			// 27.
			mainListBox.ItemHeight = Convert.ToInt32(18 * factor.Height);
		}

		#endregion

		#region Event-Handlers

		private void mainListBox_DrawItem(object sender, DrawItemEventArgs e)
		{
			// Index -1 is raised for an empty list and is skipped.
			if (e.Index == -1)
				return;

			if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
			{
				var brush = KnownBrushes.GetBrush(Project.ProjectSettings.ColorScheme.GetKnownColorIdentifier(ColorSchemeMember.CurrentControlElementBackground));
				e.Graphics.FillRectangle(brush, e.Bounds.Left, e.Bounds.Top, e.Bounds.Width, e.Bounds.Height);
			}
			else
				e.DrawBackground();
			var uri = mainListBox.Items[e.Index] as Uri;
			var electronicAddressUri = new ElectronicAddressUri(Project, UriUtility.ToString(uri));
			e.Graphics.DrawString(electronicAddressUri.GetLabel(), e.Font, KnownBrushes.FontGray, e.Bounds.Left, e.Bounds.Top);
			string text;
			// The display rules match `BrowserAddressEditor.UpdateUri`, so a row shows the address
			// the same way the address bar does.
			switch (electronicAddressUri.AddressInfo)
			{
				case ElectronicAddressInfo.FoundHostingSystemLocation:
				case ElectronicAddressInfo.NotFoundHostingSystemLocation:
					text = UriUtility.ToString(electronicAddressUri.AbsoluteUri, UriFormatStyle.Host);
					break;
				case ElectronicAddressInfo.RelativePath:
				case ElectronicAddressInfo.FileNotFound:
					text = Path.GetFileName(electronicAddressUri.AbsoluteUri.LocalPath);
					break;
				default:
					text = UriUtility.ToString(electronicAddressUri.AbsoluteUri);
					break;
			}
			e.Graphics.DrawString(text, e.Font, Brushes.Black, e.Bounds.Left + ScalePositionValueX(65), e.Bounds.Top);
		}

		#endregion
	}
}
