using System;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Infragistics.Win.UltraWinToolbars;
using ZenlaNia.Drawing;

namespace ZenlaNia.Garvetro.Shell.Controls.Help
{
	/// <summary>
	/// The help pane at the side of a form: the title and text of the help topic that fits what the user is doing
	/// (<see cref="ShowHelp(HelpContext, bool)"/>). The texts are those of <see cref="HelpTexts"/> ("&lt;context&gt;_Title",
	/// "&lt;context&gt;"); a topic without a text shows its name.
	/// </summary>
	public class GarvetroHelpBox : UserControl
	{
		readonly System.Windows.Forms.Label _titleLabel;
		readonly System.Windows.Forms.Label _textLabel;

		public GarvetroHelpBox()
		{
			_titleLabel = new System.Windows.Forms.Label { Dock = DockStyle.Top, AutoSize = false, Height = 32, Font = ZenlaNia.Environment.DefaultTitleFont, Name = "titleLabel" };
			_textLabel = new System.Windows.Forms.Label { Dock = DockStyle.Fill, AutoSize = false, Font = ZenlaNia.Environment.DefaultFont, Name = "textLabel" };

			Padding = new Padding(12, 10, 12, 10);
			Controls.Add(_textLabel);
			Controls.Add(_titleLabel);
			TabStop = false;
		}

		/// <summary>The topic shown.</summary>
		public HelpContext HelpContext { get; private set; }

		/// <summary>The title shown for the topic.</summary>
		public string HelpTitle => _titleLabel.Text;

		/// <summary>The text shown for the topic.</summary>
		public string HelpText => _textLabel.Text;

		/// <summary>Shows the topic; with <paramref name="refresh"/> the pane is repainted at once (e.g. before a long task).</summary>
		public void ShowHelp(HelpContext helpContext, bool refresh = false)
		{
			HelpContext = helpContext;

			var key = helpContext.ToString();
			_titleLabel.Text = HelpTexts.ResourceManager.GetString(key + "_Title", HelpTexts.Culture) ?? ToWords(key.Split('_')[0]);
			_textLabel.Text = HelpTexts.ResourceManager.GetString(key, HelpTexts.Culture) ?? ToWords(key);

			if (refresh)
				Refresh();
		}

		/// <summary>The texts follow the user interface language: the topic is shown again.</summary>
		public void Localize()
		{
			ShowHelp(HelpContext);
		}

		public void ChangeColorScheme(ColorScheme colorScheme)
		{
			if (colorScheme == null)
				return;

			BackColor = colorScheme.Light;
			_titleLabel.ForeColor = colorScheme.DarkDark;
		}

		/// <summary>
		/// The help authors' commands (Ctrl+F12 and Ctrl+Shift+F12 in the dialogs): "Info" shows which topic is shown and
		/// under which resource keys its texts stand; "Edit" copies those keys, for editing the texts.
		/// </summary>
		public void PerformCommand(string key, ToolBase tool)
		{
			var resourceKeys = HelpContext + "_Title, " + HelpContext;

			switch (key)
			{
				case "Info":
					System.Windows.Forms.MessageBox.Show(FindForm(), string.Format("{0} ({1})\n{2}", HelpContext, (int)HelpContext, resourceKeys), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
					break;

				case "Edit":
					Clipboard.SetText(resourceKeys);
					break;
			}
		}

		static string ToWords(string key)
		{
			return Regex.Replace(key.Replace('_', ' '), "(?<=[a-z])(?=[A-Z])", " ");
		}
	}
}
