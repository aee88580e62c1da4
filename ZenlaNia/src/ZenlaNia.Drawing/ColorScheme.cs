using System.Collections.Generic;
using System.Drawing;

namespace ZenlaNia.Drawing
{
	/// <summary>The colour schemes that a project window can take.</summary>
	public enum ColorSchemeIdentifier
	{
		Blue,
		MonochromeBlue
	}

	/// <summary>The roles that the colours of a scheme play.</summary>
	public enum ColorSchemeMember
	{
		DarkDark,
		Dark,
		Middle,
		Light,
		ReadOnly,
		/// <summary>The background of the element under the mouse or selected in a list.</summary>
		CurrentControlElementBackground
	}

	/// <summary>The colours of a project window: from dark (title, buttons) to light (backgrounds).</summary>
	public class ColorScheme
	{
		public ColorScheme(ColorSchemeIdentifier identifier, Color darkDark, Color dark, Color middle, Color light, Color readOnly)
		{
			Identifier = identifier;
			DarkDark = darkDark;
			Dark = dark;
			Middle = middle;
			Light = light;
			ReadOnly = readOnly;
		}

		public ColorSchemeIdentifier Identifier { get; }
		public Color DarkDark { get; }
		public Color Dark { get; }
		public Color Middle { get; }
		public Color Light { get; }
		/// <summary>The background of editors that can't be edited.</summary>
		public Color ReadOnly { get; }

		/// <summary>The colour that the scheme gives to a role; <see cref="KnownBrushes.GetBrush"/> gives its brush.</summary>
		public Color GetKnownColorIdentifier(ColorSchemeMember member)
		{
			switch (member)
			{
				case ColorSchemeMember.DarkDark: return DarkDark;
				case ColorSchemeMember.Dark: return Dark;
				case ColorSchemeMember.Middle: return Middle;
				case ColorSchemeMember.ReadOnly: return ReadOnly;
				default: return Light;
			}
		}
	}

	/// <summary>The colour schemes of the product.</summary>
	public static class ColorSchemes
	{
		static readonly Dictionary<ColorSchemeIdentifier, ColorScheme> _schemes = new Dictionary<ColorSchemeIdentifier, ColorScheme>
		{
			[ColorSchemeIdentifier.Blue] = new ColorScheme(ColorSchemeIdentifier.Blue,
				Color.FromArgb(21, 56, 99), Color.FromArgb(43, 87, 151), Color.FromArgb(110, 150, 204), Color.FromArgb(220, 231, 245), Color.FromArgb(240, 244, 250)),
			[ColorSchemeIdentifier.MonochromeBlue] = new ColorScheme(ColorSchemeIdentifier.MonochromeBlue,
				Color.FromArgb(51, 63, 79), Color.FromArgb(84, 99, 120), Color.FromArgb(145, 158, 176), Color.FromArgb(228, 232, 238), Color.FromArgb(244, 245, 247)),
		};

		/// <summary>The scheme of the identifier (Blue for one that is not known).</summary>
		public static ColorScheme GetColorScheme(ColorSchemeIdentifier identifier)
		{
			return _schemes.TryGetValue(identifier, out var scheme) ? scheme : _schemes[ColorSchemeIdentifier.Blue];
		}
	}
}
