using System.Collections.Concurrent;
using System.Drawing;
using System.Windows.Forms;

namespace ZenlaNia.Drawing
{
	/// <summary>The fixed colours of the product's look.</summary>
	public static class KnownColors
	{
		public static readonly Color DarkDarkBlue = Color.FromArgb(21, 56, 99);
		public static readonly Color TitleBlue = Color.FromArgb(43, 87, 151);
		public static readonly Color FontGray = Color.FromArgb(109, 109, 109);
		public static readonly Color FontBlack = Color.FromArgb(30, 30, 30);
		public static readonly Color LightGray = Color.FromArgb(240, 240, 240);
		public static readonly Color LightLineGray = Color.FromArgb(218, 218, 218);
		public static readonly Color DarkLineGray = Color.FromArgb(160, 160, 160);
		public static readonly Color DarkDarkGray = Color.FromArgb(64, 64, 64);
		public static readonly Color MenuIconBackground = Color.FromArgb(229, 236, 245);
		public static readonly Color MenuIconPressed = Color.FromArgb(190, 208, 232);
	}

	/// <summary>Brushes of the known colours (shared: don't dispose).</summary>
	public static class KnownBrushes
	{
		/// <summary>
		/// There is one brush per colour for the life of the process. Every distinct colour passed
		/// in adds an entry that is never removed.
		/// </summary>
		static readonly ConcurrentDictionary<Color, SolidBrush> _brushes = new ConcurrentDictionary<Color, SolidBrush>();

		/// <summary>The shared brush of a colour.</summary>
		public static Brush GetBrush(Color color) => _brushes.GetOrAdd(color, c => new SolidBrush(c));

		public static Brush FontGray => GetBrush(KnownColors.FontGray);
		public static Brush FontBlack => GetBrush(KnownColors.FontBlack);
		public static Brush DarkDarkGray => GetBrush(KnownColors.DarkDarkGray);
		public static Brush MenuIconBackground => GetBrush(KnownColors.MenuIconBackground);
		public static Brush MenuIconPressed => GetBrush(KnownColors.MenuIconPressed);
	}

	/// <summary>Pens of the known colours (shared: don't dispose).</summary>
	public static class KnownPens
	{
		static Pen _darkLineGray;
		/// <summary>
		/// Created on first use and kept from then on.
		/// </summary>
		public static Pen DarkLineGray => _darkLineGray ??= new Pen(KnownColors.DarkLineGray);
	}

	/// <summary>The cursors of the product.</summary>
	public static class KnownCursors
	{
		public static Cursor Hand => Cursors.Hand;
	}

	/// <summary>Colour arithmetic in the hue-saturation-lightness model.</summary>
	public static class RgbHsl
	{
		/// <summary>The colour with its lightness moved towards white by <paramref name="factor"/> (0: unchanged, 1: white); negative factors darken.</summary>
		public static Color ModifyBrightness(Color color, double factor)
		{
			double hue = color.GetHue(), saturation = color.GetSaturation(), lightness = color.GetBrightness();
			// With lightness 0.4, a factor of 0.5 gives 0.4 + 0.6 × 0.5 = 0.7, and a factor of
			// -0.5 gives 0.2. Factors outside -1..1 push lightness outside 0..1. Channel clamps
			// that, but for grays FromArgb then gets a value outside 0..255 and throws.
			lightness = factor >= 0 ? lightness + (1 - lightness) * factor : lightness * (1 + factor);
			return FromHsl(color.A, hue, saturation, lightness);
		}

		static Color FromHsl(int alpha, double hue, double saturation, double lightness)
		{
			// Zero saturation is a gray: all three channels take the lightness.
			if (saturation == 0)
			{
				int gray = (int)System.Math.Round(lightness * 255);
				return Color.FromArgb(alpha, gray, gray, gray);
			}
			double q = lightness < 0.5 ? lightness * (1 + saturation) : lightness + saturation - lightness * saturation;
			double p = 2 * lightness - q;
			double h = hue / 360;
			// Red is read one third of a turn ahead of the hue and blue one third behind it.
			return Color.FromArgb(alpha, Channel(p, q, h + 1.0 / 3), Channel(p, q, h), Channel(p, q, h - 1.0 / 3));
		}

		static int Channel(double p, double q, double t)
		{
			// This wraps the shifted hue back into 0..1.
			if (t < 0) t += 1;
			if (t > 1) t -= 1;
			// The channel rises over the first sixth, stays at q until one half, falls until two
			// thirds, and is p after that. For pure red (p = 0, q = 1, h = 0), red is 1 while
			// green and blue are 0.
			double value = t < 1.0 / 6 ? p + (q - p) * 6 * t : t < 0.5 ? q : t < 2.0 / 3 ? p + (q - p) * (2.0 / 3 - t) * 6 : p;
			// The value is clamped to 0..1 before it is scaled to 0..255.
			return (int)System.Math.Round(System.Math.Max(0, System.Math.Min(1, value)) * 255);
		}
	}
}
