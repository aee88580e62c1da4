using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using ZenlaNia.Garvetro;
using ZenlaNia.Drawing;

namespace ZenlaNia.Garvetro.Citations
{
	public class CloudPlaceholderCitation
	{
		#region Properties

		public string Id { get; set; }

		public CloudTextUnit[] TextUnits { get; set; }

		#endregion
		
		public void Add(CloudTextUnit textUnit)
		{
			List<CloudTextUnit> newTextUnits = new List<CloudTextUnit>();
			if(this.TextUnits != null)
				newTextUnits.AddRange(this.TextUnits);

			newTextUnits.Add(textUnit);
			TextUnits = newTextUnits.ToArray();
		}

		/// <summary>
		/// Adds a <see cref="TextUnitCollection"/> to the current Citation.
		/// </summary>
		/// <param name="textUnits">A <see cref="TextUnitCollection"/> to be added.</param>
		public CloudTextUnit[] AddTextUnitCollection(List<ITextUnit> textUnits)
		{
			var tempTextUnits = new List<ITextUnit>();
			var prevFormatting = FontStyle.Normal;

			// ! made concatenation(which prevents RTF tokenization) for formatting .
			for (int i = 0; i < textUnits.Count; i++)
			{
				var nextTextUnit = textUnits[i];
				var nextFormatting = (nextTextUnit).FontStyle;
				// Only an exact Strikeout value is reset here; combined flags pass through and are
				// cleared by the CloudTextUnit setter.
				if (nextFormatting == FontStyle.Strikeout)
				{
					nextFormatting = FontStyle.Normal;

				}

				//Hyperlink hat manchmal kein zurücksetzten der Formattierung an Ende
				if (nextFormatting == FontStyle.Link)
				{
					// A link piece takes the style of the piece before it, so it merges into that
					// run instead of starting a new one.
					nextFormatting = prevFormatting;
				}
				// The count check makes the first piece always start a new unit.
				if (prevFormatting == nextFormatting && tempTextUnits.Count > 0)
				{
					// The merged piece is the caller's own object, so appending here also changes
					// Text in the list passed in.
					tempTextUnits[tempTextUnits.Count - 1].Text += nextTextUnit.Text;
				}
				else
				{
					tempTextUnits.Add(nextTextUnit);
				}
				prevFormatting = nextFormatting;
			}

			List<CloudTextUnit> newTextUnits = new List<CloudTextUnit>();
			// Existing units stay first, and the new ones are appended after them.
			if(this.TextUnits != null)
				newTextUnits.AddRange(this.TextUnits);

			foreach (var textUnit in tempTextUnits)
			{
				var newTextUnit = new CloudTextUnit();
				newTextUnit.FontName = textUnit.FontName;
				newTextUnit.FontSize = textUnit.FontSize;

				// Null or empty text leaves Text null.
				if (!string.IsNullOrEmpty(textUnit.Text))
				{
					// For example, "a\nb" becomes "a\vb".
					newTextUnit.Text = textUnit.Text.Replace("\n", "\v");
				}

				// A merged run keeps the style of its first piece, not the adjusted style used for
				// comparison.
				newTextUnit.FontStyle = textUnit.FontStyle;
				newTextUnits.Add(newTextUnit);
			}
			TextUnits = newTextUnits.ToArray();

			return this.TextUnits;
		}
	}

	public class CloudTextUnit
	{
		#region Variables

		FontStyle _fontStyle = FontStyle.Normal;

		#endregion
		#region Properties

		/// <summary>
		/// Gets or sets the name of the font of a text unit
		/// </summary>
		public string FontName { get; set; }

		/// <summary>
		/// Gets or sets the size of the font of a text unit
		/// </summary>
		public double FontSize { get; set; }

		/// <summary>
		/// Gets or sets the style of the font of a text unit
		/// </summary>
		public FontStyle FontStyle
		{
			get { return _fontStyle; }
			set
			{
				_fontStyle = value;
				// Any style that contains Strikeout or Link becomes Normal as a whole, so bold or
				// italic set with it is lost too.
				if (_fontStyle.Has(FontStyle.Strikeout) ||
					_fontStyle.Has(FontStyle.Link))
				{
					_fontStyle = FontStyle.Normal;
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether to a new paragraph is to be inserted after the current text unit  
		/// </summary>
		public bool InsertParagraphAfter { get; set; }

		/// <summary>
		/// Gets or sets the actual content of a text unit
		/// </summary>
		public string Text { get; set; }

		#endregion
	}
}
