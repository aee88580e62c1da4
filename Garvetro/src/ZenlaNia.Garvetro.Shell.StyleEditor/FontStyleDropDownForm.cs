using System;
using System.Drawing;
using System.Windows.Forms;
using ZenlaNia.Controls;
using ZenlaNia.Resources;
using FontStyle = ZenlaNia.Drawing.FontStyle;

namespace ZenlaNia.Garvetro.Shell.StyleEditor
{
	/// <summary>
	/// Drop-down of a font style editor: one check box per character format (bold, italic, underline, small caps,
	/// all caps, superscript, subscript, strike-out); OK or Return closes it with the checked formats as
	/// <see cref="FontStyle"/>.
	/// </summary>
	public class FontStyleDropDownForm : DropDownForm
	{
		static readonly FontStyle[] Styles = { FontStyle.Bold, FontStyle.Italic, FontStyle.Underline, FontStyle.SmallCaps, FontStyle.AllCaps, FontStyle.Superscript, FontStyle.Subscript, FontStyle.Strikeout };
		readonly System.Windows.Forms.CheckBox[] _checkBoxes = new System.Windows.Forms.CheckBox[Styles.Length];

		public FontStyleDropDownForm(FontStyle fontStyle)
		{
			var y = 6;
			for (var i = 0; i < Styles.Length; i++)
			{
				_checkBoxes[i] = new System.Windows.Forms.CheckBox
				{
					Text = ResourceHelper.GetEnumName(Styles[i]),
					Checked = (fontStyle & Styles[i]) == Styles[i],
					Location = new Point(8, y),
					AutoSize = true
				};
				Controls.Add(_checkBoxes[i]);
				y += 22;
			}
			var okButton = new System.Windows.Forms.Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(8, y + 4), Width = 80 };
			okButton.Click += (sender, e) => Close();
			Controls.Add(okButton);
			AcceptButton = okButton;
			ClientSize = new Size(160, okButton.Bottom + 8);
		}

		/// <summary>The checked formats.</summary>
		public FontStyle FontStyle
		{
			get
			{
				var fontStyle = FontStyle.None;
				for (var i = 0; i < Styles.Length; i++)
					if (_checkBoxes[i].Checked)
						fontStyle |= Styles[i];
				return fontStyle;
			}
		}
	}
}
