using System.Drawing;
using System.Windows.Forms;
using ZenlaNia.Drawing;

namespace ZenlaNia.Controls
{
	/// <summary>The looks that a <see cref="Label"/> can take.</summary>
	public enum LabelStyle
	{
		Default,
		Bold,
		Caption,
		Title,
		TitleSmall,
		TitleLabel1,
		DialogTitle,
		/// <summary>The whole text is a link.</summary>
		Link,
		/// <summary>The whole text is a link, shown as a title.</summary>
		LinkLabel,
		/// <summary>The whole text is a link that acts as a button.</summary>
		Button
	}

	/// <summary>When the link of a <see cref="Label"/> is underlined.</summary>
	public enum GarvetroLinkBehavior
	{
		SystemDefault = LinkBehavior.SystemDefault,
		AlwaysUnderline = LinkBehavior.AlwaysUnderline,
		HoverUnderline = LinkBehavior.HoverUnderline,
		NeverUnderline = LinkBehavior.NeverUnderline
	}

	/// <summary>
	/// A label with the product's styles. It is a link label: the whole text is a link when the style is a link style or
	/// when someone handles <see cref="LinkClicked"/>; otherwise it shows as plain text.
	/// </summary>
	public class Label : System.Windows.Forms.LinkLabel
	{
		LabelStyle _style;
		bool _hasLinkClickedHandler;

		public Label()
		{
			// Sized to its text unless a designer says otherwise (the designers write AutoSize = false, never true, for this label).
			AutoSize = true;
			base.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
			LinkColor = KnownColors.TitleBlue;
			ActiveLinkColor = KnownColors.DarkDarkBlue;
			UpdateLinkArea();
		}

		public new GarvetroLinkBehavior LinkBehavior
		{
			get => (GarvetroLinkBehavior)base.LinkBehavior;
			set => base.LinkBehavior = (LinkBehavior)value;
		}

		public LabelStyle Style
		{
			get => _style;
			set
			{
				_style = value;
				ApplyStyle();
				UpdateLinkArea();
			}
		}

		/// <summary>Whether the focus rectangle is drawn around the link when the label has the focus.</summary>
		public bool ShowFocusRectangle { get; set; } = true;

		protected override bool ShowFocusCues => ShowFocusRectangle && base.ShowFocusCues;

		public new event LinkLabelLinkClickedEventHandler LinkClicked
		{
			add
			{
				base.LinkClicked += value;
				_hasLinkClickedHandler = true;
				UpdateLinkArea();
			}
			remove
			{
				base.LinkClicked -= value;
			}
		}

		bool IsLink => _hasLinkClickedHandler || _style == LabelStyle.Link || _style == LabelStyle.LinkLabel || _style == LabelStyle.Button;

		/// <summary>
		/// A label that is not sized to its text is at least one line high: under Mono a link label draws no line that its height
		/// does not hold in full, and the designers' heights (13 pixels) are less than a line of Mono's fonts.
		/// </summary>
		protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
		{
			if (!AutoSize && height > 0 && height < PreferredHeight) height = PreferredHeight;
			base.SetBoundsCore(x, y, width, height, specified);
		}

		protected override void OnFontChanged(System.EventArgs e)
		{
			base.OnFontChanged(e);
			if (!AutoSize && Height > 0 && Height < PreferredHeight) Height = PreferredHeight;
		}

		protected override void OnTextChanged(System.EventArgs e)
		{
			base.OnTextChanged(e);
			UpdateLinkArea();
		}

		void UpdateLinkArea()
		{
			var area = IsLink ? new LinkArea(0, Text?.Length ?? 0) : new LinkArea(0, 0);
			if (!LinkArea.Equals(area)) LinkArea = area;
		}

		void ApplyStyle()
		{
			var baseFont = Environment.DefaultFont;
			switch (_style)
			{
				case LabelStyle.Bold:
				case LabelStyle.Caption:
					Font = new Font(baseFont, System.Drawing.FontStyle.Bold);
					ForeColor = KnownColors.FontBlack;
					break;
				case LabelStyle.Title:
				case LabelStyle.LinkLabel:
					Font = new Font(Environment.DefaultTitleFont.FontFamily, 12f);
					ForeColor = KnownColors.TitleBlue;
					break;
				case LabelStyle.TitleSmall:
				case LabelStyle.TitleLabel1:
				case LabelStyle.DialogTitle:
					Font = new Font(Environment.DefaultTitleFont.FontFamily, _style == LabelStyle.DialogTitle ? 13f : 11f);
					ForeColor = KnownColors.TitleBlue;
					break;
				default:
					Font = baseFont;
					ForeColor = SystemColors.ControlText;
					break;
			}
		}
	}
}
