using System.Drawing;
using System.Windows.Forms;
using ZenlaNia.Controls;

namespace ZenlaNia.Garvetro.Shell.Controls.Editors
{
	/// <summary>The knowledge item forms' quotation type field: the selected type with its icon at the left.</summary>
	public class QuotationTypeEditor : TextEditor
	{
		readonly PictureBox _iconBox = new PictureBox { Dock = DockStyle.Left, Width = 20, SizeMode = PictureBoxSizeMode.CenterImage, Cursor = Cursors.Default };

		public QuotationTypeEditor()
		{
			Controls.Add(_iconBox);
			// The types are its list, so a selected type shows its name.
			SetListItemsFromEnum(typeof(QuotationType));
		}

		/// <summary>The icon shown left of the text.</summary>
		public Image LeftIcon
		{
			get => _iconBox.Image;
			set
			{
				_iconBox.Image = value;
				SelectionIndent = value == null ? 0 : _iconBox.Width;
				// Where the text can't be indented (Mono's rich text box), the icon would hide its start: it is not shown there.
				_iconBox.Visible = value != null && SelectionIndent == _iconBox.Width;
			}
		}
	}
}
