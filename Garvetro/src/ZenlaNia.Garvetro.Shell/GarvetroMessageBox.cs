using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ZenlaNia.Controls;
using ZenlaNia.Resources;

namespace ZenlaNia.Garvetro.Shell
{
	/// <summary>
	/// The program's message box: an icon, a description, optional choices (radio buttons; <see cref="Result"/> is the index of
	/// the chosen one), an optional "don't show again" box, and OK / Cancel buttons that the caller may rename or hide.
	/// </summary>
	public class GarvetroMessageBox : FormBase
	{
		readonly PictureBox _iconBox;
		readonly FlowLayoutPanel _radioPanel;
		readonly List<MessageBoxRadioButton> _radioButtons = new List<MessageBoxRadioButton>();
		MessageBoxIcon _icon = MessageBoxIcon.None;

		public GarvetroMessageBox(Form dialogOwner) : base(dialogOwner)
		{
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = MaximizeBox = false;
			ShowInTaskbar = false;
			StartPosition = dialogOwner != null ? FormStartPosition.CenterParent : FormStartPosition.CenterScreen;
			ClientSize = new Size(460, 200);
			Text = dialogOwner?.ProductName ?? Application.ProductName;

			_iconBox = new PictureBox { Location = new Point(12, 12), Size = new Size(32, 32), SizeMode = PictureBoxSizeMode.CenterImage, Visible = false };
			DescriptionEditor = new TextEditor
			{
				Location = new Point(56, 12), Size = new Size(392, 60), ReadOnly = true, BorderStyle = ZenlaNia.Controls.BorderStyle.None,
				AmbientBackColor = true, Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right, TabStop = false
			};
			_radioPanel = new FlowLayoutPanel
			{
				Location = new Point(56, 78), Size = new Size(392, 0), FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoSize = true,
				AutoSizeMode = AutoSizeMode.GrowAndShrink
			};
			DontShowAgainCheckBox = new ZenlaNia.Controls.CheckBox { Text = "Don't show this again", AutoSize = true, Visible = false, Anchor = AnchorStyles.Bottom | AnchorStyles.Left, Location = new Point(12, 168) };
			OkButton = new ZenlaNia.Controls.Button { Text = "OK", DialogResult = DialogResult.OK, Size = new Size(88, 26), Anchor = AnchorStyles.Bottom | AnchorStyles.Right, Location = new Point(264, 164) };
			CancelledButton = new ZenlaNia.Controls.Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Size = new Size(88, 26), Anchor = AnchorStyles.Bottom | AnchorStyles.Right, Location = new Point(360, 164) };
			Controls.AddRange(new Control[] { _iconBox, DescriptionEditor, _radioPanel, DontShowAgainCheckBox, OkButton, CancelledButton });
			AcceptButton = OkButton;
			CancelButton = CancelledButton;
		}

		/// <summary>The title of the box.</summary>
		public string Caption
		{
			get => Text;
			set => Text = value;
		}

		/// <summary>The message, as plain text.</summary>
		public string Description
		{
			get => DescriptionEditor.Text;
			set => DescriptionEditor.Text = value ?? string.Empty;
		}

		/// <summary>The message, given with formatting tags (e.g. &lt;b&gt;); the tags are taken out for the plain text shown here.</summary>
		public string DescriptionTagged
		{
			get => Description;
			set => Description = value == null ? null : Regex.Replace(value, "<[^>]+>", string.Empty);
		}

		/// <summary>The read-only editor that shows the description.</summary>
		public TextEditor DescriptionEditor { get; }

		public ZenlaNia.Controls.CheckBox DontShowAgainCheckBox { get; }

		public ZenlaNia.Controls.Button OkButton { get; }

		public ZenlaNia.Controls.Button CancelledButton { get; }

		/// <summary>The icon beside the message (question, warning, error, information).</summary>
		public new MessageBoxIcon Icon
		{
			get => _icon;
			set
			{
				_icon = value;
				_iconBox.Image = GetIcon(value)?.ToBitmap();
				_iconBox.Visible = _iconBox.Image != null;
			}
		}

		/// <summary>The index of the chosen radio button (in the order they were added); -1 if none is chosen or there are none.</summary>
		public int Result => _radioButtons.FindIndex(button => button.Checked);

		/// <summary>Adds a choice below the message; the first one added is chosen unless another is.</summary>
		public MessageBoxRadioButton AddRadioButton(string text, bool isChecked = false)
		{
			var button = new MessageBoxRadioButton { Text = text, AutoSize = true, Checked = isChecked || _radioButtons.Count == 0 };
			if (isChecked)
				foreach (var other in _radioButtons) other.Checked = false;
			_radioButtons.Add(button);
			_radioPanel.Controls.Add(button);
			return button;
		}

		public void HideCancelButton()
		{
			CancelledButton.Visible = false;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// The box grows with the message and the choices.
			using (var graphics = CreateGraphics())
			{
				var textHeight = (int)Math.Ceiling(graphics.MeasureString(Description, DescriptionEditor.Font, DescriptionEditor.Width).Height) + 8;
				DescriptionEditor.Height = Math.Max(32, Math.Min(textHeight, 400));
			}
			_radioPanel.Top = DescriptionEditor.Bottom + 8;
			var contentBottom = _radioButtons.Count > 0 ? _radioPanel.Top + _radioPanel.PreferredSize.Height : DescriptionEditor.Bottom;
			ClientSize = new Size(ClientSize.Width, contentBottom + 56);
			if (!CancelledButton.Visible)
			{
				OkButton.Left = CancelledButton.Left;
				CancelButton = OkButton;
			}
		}

		static Icon GetIcon(MessageBoxIcon icon)
		{
			switch (icon)
			{
				case MessageBoxIcon.Error: return SystemIcons.Error;
				case MessageBoxIcon.Warning: return SystemIcons.Warning;
				case MessageBoxIcon.Question: return SystemIcons.Question;
				case MessageBoxIcon.Information: return SystemIcons.Information;
				default: return null;
			}
		}
	}

	/// <summary>A choice in a <see cref="GarvetroMessageBox"/>.</summary>
	public class MessageBoxRadioButton : ZenlaNia.Controls.RadioButton
	{
		public CheckState CheckedState
		{
			get => Checked ? CheckState.Checked : CheckState.Unchecked;
			set => Checked = value == CheckState.Checked;
		}
	}
}
