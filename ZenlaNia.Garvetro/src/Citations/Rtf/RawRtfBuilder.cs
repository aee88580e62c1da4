/*
 * Builds an RTF document as a tree of sequence objects, not as a string. Text, control words and
 * nested groups go into the group on top of a stack whose bottom is the root. ASCII text is
 * buffered and becomes a PlainText sequence only when a control word, a read of RawString or the
 * end of a string append flushes it. A space delimiter follows any control word whose keyword ends
 * in a letter or digit. Font styles are written either as one enclosing group per style run or as
 * on/off control words, measured against the last style written, and RtfWriter turns the root into
 * the final string on demand.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using Gibraltar.Agent;
using ZenlaNia.Garvetro.Citations.Rtf.ControlWords;
using ZenlaNia.Garvetro.Citations.Rtf.Groups;
using ZenlaNia.Drawing;

namespace ZenlaNia.Garvetro.Citations.Rtf
{
    using Group = ZenlaNia.Garvetro.Citations.Rtf.Groups.Group; // the RTF group, not the entity ZenlaNia.Garvetro.Group
	internal class RawRtfBuilder : IRawFileFormatBuilder
	{
		#region Fields 

		/// <summary>
		/// Last sequence added to any group; FlushControlWord checks it to decide whether a
		/// delimiting space must follow before the next text.
		/// </summary>
		private Sequence _lastEmittedSequence;
		/// <summary>
		/// Direction last written by an ltrch or rtlch word. It starts as false, so a unit with
		/// Bidi false emits no direction word until an rtlch has been written.
		/// </summary>
		private bool _bidi;
		/// <summary>
		/// The direction in force outside the open style group of EnclosingGroup mode. A direction
		/// word written inside that group ends with it, so closing it restores _bidi from here.
		/// </summary>
		private bool _bidiOutsideStyleGroup;
		/// <summary>
		/// ASCII characters not yet added as a PlainText sequence; null or empty means nothing is
		/// pending.
		/// </summary>
		private StringBuilder _plainTextStringBuilder;
		private FontStyleImplementation _fontStyleImplementation = FontStyleImplementation.EnclosingGroup;
		private FontStyle _lastFontStyle = default(FontStyle);
		/// <summary>
		/// Open groups with the innermost on top. The root pushed by the constructor stays at the
		/// bottom, because EndGroup refuses to pop the last entry.
		/// </summary>
		private Stack<Group> _groupsStack = new Stack<Group>();
		private Root _root;

		#endregion

		#region Constructors 

		public RawRtfBuilder()
			: this(FontStyleImplementation.EnclosingGroup)
		{
		}

		public RawRtfBuilder(FontStyleImplementation fontStyleImplementation)
		{
			_fontStyleImplementation = fontStyleImplementation;
			_root = new Root(null);
			_groupsStack.Push(_root);

			// uc1 declares one fallback character after each u word, which matches the single '?'
			// that AppendUnicodeChar writes.
			AppendControlWord("uc", 1, true);
		}

		#endregion

		#region Properties 

		private Group CurrentGroup
		{
			get
			{
				return _groupsStack.Peek();
			}
		}

		public FontStyleImplementation FontStyleImplementation
		{
			get
			{
				return _fontStyleImplementation;
			}
		}

		public string RawString
		{
			[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "This is just a temporary workaround")]
			get
			{
				// Pending text is flushed into the tree first, or the last characters appended
				// would be missing from the output. Open groups are not closed here; Flush does
				// that.
				FlushPlainText();
				return new RtfWriter().WriteRtfString(Root, null);
			}
		}

		internal Root Root
		{
			get
			{
				return _root;
			}
		}

		#endregion

		#region Methods 

		#region Append 

		public void Append(RtfControlWord controlWord)
		{
			Append(controlWord, 0);
		}

		/// <summary>
		/// Maps the enum to keywords, and values not listed add nothing. The trailing
		/// FlushControlWord adds the delimiter space at once instead of waiting for the next flush.
		/// </summary>
		public void Append(RtfControlWord controlWord, int parameter)
		{
			switch (controlWord)
			{
				case RtfControlWord.FirstLineIndent:
					AppendControlWord("fi", parameter, true);
					break;
				case RtfControlWord.FontSize:
					AppendControlWord("fs", parameter, true);
					break;
				case RtfControlWord.LeftIndent:
					AppendControlWord("li", parameter, true);
					break;
				case RtfControlWord.LeftToRight:
					AppendControlWord("ltrch", 0, false);
					break;
				case RtfControlWord.PageBreak:
					AppendControlWord("page", 0, false);
					break;
				case RtfControlWord.ResetParagraphFormat:
					AppendControlWord("pard", 0, false);
					break;
				case RtfControlWord.RightToLeft:
					AppendControlWord("rtlch", 0, false);
					break;
				case RtfControlWord.SpacingAfter:
					AppendControlWord("sa", parameter, true);
					break;
				case RtfControlWord.SpacingBefore:
					AppendControlWord("sb", parameter, true);
					break;
			}
			FlushControlWord();
		}

		/// <summary>
		/// Works out the effective style of textUnits[startIndex] from its own flags, the last
		/// style written and, for unknown formatting, the next unit with a known style. It then
		/// hands that style to Append(FontStyle) with both marker flags removed. nextFontStyleIndex
		/// carries the last lookup between calls.
		/// </summary>
		private void Append(IList<ITextUnit> textUnits, int startIndex, ref int nextFontStyleIndex)
		{
			ITextUnit textUnit = textUnits[startIndex];
			FontStyle fontStyle = textUnit.FontStyle;
			bool hasTemporaryFontStyle = TextUnitCollectionUtility.HasTemporaryFontStyle(textUnit);

			FontStyle newFontStyle;

			// Fully ambiguous: the current style stays and only the unit's temporary style is
			// added. Without a temporary style nothing is written.
			if (fontStyle == FontStyle.FormattingAmbigous)
			{
			    if (!hasTemporaryFontStyle) return;

			    newFontStyle = _lastFontStyle | textUnit.TemporaryFontStyle;
			    Append(newFontStyle & ~FontStyle.FormattingAmbigous & ~FontStyle.FormattingUnknown);
			    return;
			}

			// Ambiguous with real bits: the bits are added to the last style and never clear any.
			// For example, last Bold and a unit with Italic plus the ambiguous flag gives
			// Bold|Italic.
			if ((fontStyle & FontStyle.FormattingAmbigous) == FontStyle.FormattingAmbigous)
			{
				newFontStyle = _lastFontStyle | fontStyle;

				if (hasTemporaryFontStyle)
				{
					newFontStyle |= textUnit.TemporaryFontStyle;
				}

				Append(newFontStyle & ~FontStyle.FormattingAmbigous & ~FontStyle.FormattingUnknown);
				return;
			}

			// Fully unknown: the style is borrowed from the next unit that has a known one.
			if (fontStyle == FontStyle.FormattingUnknown)
			{
			    // If the cached index is still ahead, or a previous search found nothing, the
			    // current style already came from that lookup and is kept unless a temporary style
			    // must be added. The caller's starting value of -2 fails both tests, so the first
			    // such unit always searches.
			    if ((nextFontStyleIndex == -1 || nextFontStyleIndex >= startIndex) && !hasTemporaryFontStyle) return;

			    newFontStyle = 0;
			    nextFontStyleIndex = TextUnitCollectionUtility.FindNextFontStyleIndex(textUnits, startIndex);

			    if (nextFontStyleIndex == -1)
			    {
			        if (!hasTemporaryFontStyle) return;

			        newFontStyle |= textUnit.TemporaryFontStyle;
			    }
			    else
			    {
			        if (hasTemporaryFontStyle) newFontStyle |= textUnit.TemporaryFontStyle;

			        var nextFontStyle = textUnits[nextFontStyleIndex].FontStyle;
			        newFontStyle |= nextFontStyle;
			    }

			    Append(newFontStyle & ~FontStyle.FormattingAmbigous & ~FontStyle.FormattingUnknown);
			    return;
			}
			
			// Unknown with real bits: the unit's own bits are combined with the last style while
			// the cached lookup still holds. Otherwise they are combined with the next known
			// unit's style after a new search.
			if ((fontStyle & FontStyle.FormattingUnknown) == FontStyle.FormattingUnknown)
			{
				newFontStyle = 0;

				if (nextFontStyleIndex == -1 || nextFontStyleIndex >= startIndex)
				{
					newFontStyle = _lastFontStyle | fontStyle;

					if (hasTemporaryFontStyle) newFontStyle |= textUnit.TemporaryFontStyle;

					Append(newFontStyle & ~FontStyle.FormattingAmbigous & ~FontStyle.FormattingUnknown);
					return;
				}
				
				nextFontStyleIndex = TextUnitCollectionUtility.FindNextFontStyleIndex(textUnits, startIndex);

				if (nextFontStyleIndex == -1)
				{
					newFontStyle = _lastFontStyle | fontStyle;
					if (hasTemporaryFontStyle) newFontStyle |= textUnit.TemporaryFontStyle;
					Append(newFontStyle & ~FontStyle.FormattingAmbigous & ~FontStyle.FormattingUnknown);
				}
				else
				{
					var nextFontStyle = textUnits[nextFontStyleIndex].FontStyle;

					newFontStyle = nextFontStyle | fontStyle;
					if (hasTemporaryFontStyle) newFontStyle |= textUnit.TemporaryFontStyle;
					Append(newFontStyle & ~FontStyle.FormattingAmbigous & ~FontStyle.FormattingUnknown);
				}				
				
				return;
			}

			// Known style: it replaces the last style outright, plus any temporary style.
			newFontStyle = fontStyle;

			if (hasTemporaryFontStyle)
			{
				newFontStyle |= textUnit.TemporaryFontStyle;
			}

			Append(newFontStyle & ~FontStyle.FormattingAmbigous & ~FontStyle.FormattingUnknown);
		}

		/// <summary>
		/// Writes only the change from _lastFontStyle to fontStyle and then records fontStyle as
		/// the last style. A style equal to the last one, or still carrying either marker flag, is
		/// ignored.
		/// </summary>
		public void Append(FontStyle fontStyle)
		{
			if (fontStyle == _lastFontStyle || 
				(fontStyle & FontStyle.FormattingAmbigous) == FontStyle.FormattingAmbigous || 
				(fontStyle & FontStyle.FormattingUnknown) == FontStyle.FormattingUnknown)
			{
				return;
			}

			switch (FontStyleImplementation)
			{
				case FontStyleImplementation.EnclosingGroup:
					// The previous style's group is closed, and a non-regular style opens a new
					// group with one word per set flag, so going from Bold to Italic closes the b
					// group and opens one holding i. EndGroup pops whatever group is on top, so
					// the style group must be the innermost one open.
					if (!(_lastFontStyle == FontStyle.Regular))
					{
						EndGroup();
						_bidi = _bidiOutsideStyleGroup;
					}

					if (!(fontStyle == FontStyle.Regular))
					{
						_bidiOutsideStyleGroup = _bidi;
						BeginGroup();
						
						if ((fontStyle & FontStyle.AllCaps) == FontStyle.AllCaps)
						{
							AppendControlWord("caps", 0, false);
						}

						if ((fontStyle & FontStyle.Bold) == FontStyle.Bold)
						{
							AppendControlWord("b", 0, false);
						}

						if ((fontStyle & FontStyle.DotUnderline) == FontStyle.DotUnderline)
						{
							AppendControlWord("uld", 0, false);
						}

						if ((fontStyle & FontStyle.Italic) == FontStyle.Italic)
						{
							AppendControlWord("i", 0, false);
						}

						if ((fontStyle & FontStyle.SmallCaps) == FontStyle.SmallCaps)
						{
							AppendControlWord("scaps", 0, false);
						}

						if ((fontStyle & FontStyle.StrikeThrough) == FontStyle.StrikeThrough)
						{
							AppendControlWord("strike", 0, false);
						}

						if ((fontStyle & FontStyle.Subscript) == FontStyle.Subscript)
						{
							AppendControlWord("sub", 0, false);
						}

						if ((fontStyle & FontStyle.Superscript) == FontStyle.Superscript)
						{
							AppendControlWord("super", 0, false);
						}

						if ((fontStyle & FontStyle.Underline) == FontStyle.Underline)
						{
							AppendControlWord("ul", 0, false);
						}
					}

					break;
				// Each flag is compared on its own: a newly set flag writes its word, and a
				// cleared flag writes the word with parameter 0. Going from Bold|Italic to
				// Italic|Underline writes b0 and then ul, and italic is left alone.
				case FontStyleImplementation.ResetControlWord:
					#region All caps/Caps 

					if ((((_lastFontStyle & FontStyle.AllCaps) != FontStyle.AllCaps) && ((fontStyle & FontStyle.AllCaps) == FontStyle.AllCaps)))
					{
						// En:
						AppendControlWord("caps", 0, false);
					}

					if ((((_lastFontStyle & FontStyle.AllCaps) == FontStyle.AllCaps) && ((fontStyle & FontStyle.AllCaps) != FontStyle.AllCaps)))
					{
						// De:
						AppendControlWord("caps", 0, true);
					}

					#endregion

					#region Bold/Bold 

					if ((((_lastFontStyle & FontStyle.Bold) != FontStyle.Bold) && ((fontStyle & FontStyle.Bold) == FontStyle.Bold)))
					{
						// En:
						AppendControlWord("b", 0, false);
					}

					if ((((_lastFontStyle & FontStyle.Bold) == FontStyle.Bold) && ((fontStyle & FontStyle.Bold) != FontStyle.Bold)))
					{
						// De:
						AppendControlWord("b", 0, true);
					}

					#endregion

					#region DotUnderline/Dot underline 

					if ((((_lastFontStyle & FontStyle.DotUnderline) != FontStyle.DotUnderline) && ((fontStyle & FontStyle.DotUnderline) == FontStyle.DotUnderline)))
					{
						// En:
						AppendControlWord("uld", 0, false);
					}

					if ((((_lastFontStyle & FontStyle.DotUnderline) == FontStyle.DotUnderline) && ((fontStyle & FontStyle.DotUnderline) != FontStyle.DotUnderline)))
					{
						// De:
						AppendControlWord("uld", 0, true);
					}

					#endregion

					#region Italic/Italic 

					if ((((_lastFontStyle & FontStyle.Italic) != FontStyle.Italic) && ((fontStyle & FontStyle.Italic) == FontStyle.Italic)))
					{
						// En:
						AppendControlWord("i", 0, false);
					}

					if ((((_lastFontStyle & FontStyle.Italic) == FontStyle.Italic) && ((fontStyle & FontStyle.Italic) != FontStyle.Italic)))
					{
						// De:
						AppendControlWord("i", 0, true);
					}

					#endregion

					#region SmallCaps/Small caps 

					if ((((_lastFontStyle & FontStyle.SmallCaps) != FontStyle.SmallCaps) && ((fontStyle & FontStyle.SmallCaps) == FontStyle.SmallCaps)))
					{
						// En:
						AppendControlWord("scaps", 0, false);
					}

					if ((((_lastFontStyle & FontStyle.SmallCaps) == FontStyle.SmallCaps) && ((fontStyle & FontStyle.SmallCaps) != FontStyle.SmallCaps)))
					{
						// De:
						AppendControlWord("scaps", 0, true);
					}

					#endregion

					#region StrikeThrough/Strike through 

					if ((((_lastFontStyle & FontStyle.StrikeThrough) != FontStyle.StrikeThrough) && ((fontStyle & FontStyle.StrikeThrough) == FontStyle.StrikeThrough)))
					{
						// En:
						AppendControlWord("strike", 0, false);
					}

					if ((((_lastFontStyle & FontStyle.StrikeThrough) == FontStyle.StrikeThrough) && ((fontStyle & FontStyle.StrikeThrough) != FontStyle.StrikeThrough)))
					{
						// De:
						AppendControlWord("strike", 0, true);
					}

					#endregion

					#region Subscript/Subscript 

					if ((((_lastFontStyle & FontStyle.Subscript) != FontStyle.Subscript) && ((fontStyle & FontStyle.Subscript) == FontStyle.Subscript)))
					{
						// En:
						AppendControlWord("sub", 0, false);
					}

					if ((((_lastFontStyle & FontStyle.Subscript) == FontStyle.Subscript) && ((fontStyle & FontStyle.Subscript) != FontStyle.Subscript)))
					{
						// De:
						AppendControlWord("sub", 0, true);
					}

					#endregion

					#region Superscript/Superscript 

					if ((((_lastFontStyle & FontStyle.Superscript) != FontStyle.Superscript) && ((fontStyle & FontStyle.Superscript) == FontStyle.Superscript)))
					{
						// En:
						AppendControlWord("super", 0, false);
					}

					if ((((_lastFontStyle & FontStyle.Superscript) == FontStyle.Superscript) && ((fontStyle & FontStyle.Superscript) != FontStyle.Superscript)))
					{
						// De:
						AppendControlWord("super", 0, true);
					}

					#endregion

					#region Underline/Underline 

					if ((((_lastFontStyle & FontStyle.Underline) != FontStyle.Underline) && ((fontStyle & FontStyle.Underline) == FontStyle.Underline)))
					{
						// En:
						AppendControlWord("ul", 0, false);
					}

					if ((((_lastFontStyle & FontStyle.Underline) == FontStyle.Underline) && ((fontStyle & FontStyle.Underline) != FontStyle.Underline)))
					{
						// De:
						AppendControlWord("ul", 0, true);
					}

					#endregion
					break;
			}
			_lastFontStyle = fontStyle;
		}

		public void Append(RawRtfBuilder rtfBuilder)
		{
			// The other builder's root sequences, including the uc word from its constructor, are
			// added to the current group. Text still buffered in the other builder is not
			// included.
			CurrentGroup.Sequences.AddRange(rtfBuilder.Root.Sequences);
		}

		public void Append(String text)
		{
			// Empty strings add nothing. Null is not checked, and reading Length on it throws.
			if (text.Length == 0)
			{
				return;
			}

			// Normalize() uses form C, so decomposed letters become precomposed where possible. A
			// failure is logged and the text is used as it was.
			try
			{
				//Sometimes xaml unmangles text after it is serialized and deserialized, so we normalize it again.
				if (!text.IsNormalized()) text = text.Normalize();
			}
			catch (Exception ex)
			{
				Log.Error(ex, string.Empty, ex.Message, null);
			}

			AppendPrivate(text);
			// Flushing at the end leaves no ASCII text pending after this public call.
			FlushPlainText();
		}

		/// <summary>
		/// Escapes one UTF-16 code unit at a time. RTF syntax characters, whitespace controls and
		/// some typographic characters become control words or symbols, other non-ASCII units
		/// become u words, and ASCII goes to the plain text buffer. A surrogate pair therefore
		/// yields two u words.
		/// </summary>
		private void AppendPrivate(String text)
		{
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];

				switch (c)
				{
					// Backslash and braces become control symbols, so they are not read as RTF
					// syntax.
					case '\\':
					case '{':
					case '}':
						AppendControlWord(c.ToString(), 0, false);
						break;
					case '\f':
						AppendControlWord("page", 0, false);
						break;
					case '\n':
						AppendControlWord("line", 0, false);
						break;
					case '\r':
						AppendControlWord("par", 0, false);

						// For a CR LF pair the LF is consumed here, so it does not also produce a
						// line word. The delimiter after par is written, then both characters are
						// kept as raw segmentation.
						if ((i < (text.Length - 1)) && (text[i + 1] == '\n'))
						{
							i++;
							FlushControlWord();
							AppendSegmentation('\r');
							AppendSegmentation('\n');
						}

						break;
					case '\t':
						AppendControlWord("tab", 0, false);
						break;
					case '\u00a0':
						AppendControlWord("~", 0, false);
						break;
					case '\u2011':
						AppendControlWord("_", 0, false);
						break;
					case '\u201c':
						AppendControlWord("ldblquote", 0, false);
						break;
					case '\u2018':
						AppendControlWord("lquote", 0, false);
						break;
					case '\u201d':
						AppendControlWord("rdblquote", 0, false);
						break;
					case '\u2019':
						AppendControlWord("rquote", 0, false);
						break;
					default:
						// Code units 128 and above are written as a u word whose parameter is the
						// code unit value. For example, é (233) becomes u233 followed by '?'.
						if (c >= 128)
						{
							AppendUnicodeChar(c);
						}
						else
						{
							AppendPlainTextChar(c);
						}

						break;
				}
			}
		}

		#region ZenlaNia.Garvetro.Citations.Rtf.IRawFileFormatBuilder Members 

		/// <summary>
		/// Walks the units in order and skips null or empty text. For each unit it sets the style,
		/// then the direction if the unit carries one that differs from the last written, then the
		/// text. The -2 start value means no style lookup has been made yet.
		/// </summary>
		public void Append(IList<ITextUnit> textUnits)
		{
			int nextFontStyleIndex = -2;

			for (int index = 0; index < textUnits.Count; ++index)
			{
				ITextUnit textUnit = textUnits[index];
				string text = textUnit.Text;

				if (string.IsNullOrEmpty(text))
				{
					continue;
				}

                var bidiInfoTextUnit = textUnit as BidiInfoTextUnit;

				FontStyle tempFontStyle = 0;

				bool hasTemporaryFontStyle = TextUnitCollectionUtility.HasTemporaryFontStyle(textUnit);

				// A temporary style lasts for one unit only. The style in force before it is saved
				// here and restored by the Append at the end of the loop.
				if (hasTemporaryFontStyle)
				{
					tempFontStyle = _lastFontStyle;
				}

				Append(textUnits, index, ref nextFontStyleIndex);

				// Units that are not BidiInfoTextUnit leave the direction unchanged.
				if (bidiInfoTextUnit != null && bidiInfoTextUnit.Bidi != _bidi)
				{
					_bidi = bidiInfoTextUnit.Bidi;
					if (_bidi) Append(RtfControlWord.RightToLeft);
					else Append(RtfControlWord.LeftToRight);
				}

				Append(text);

				if (hasTemporaryFontStyle) Append(tempFontStyle);
			}
		}

		#endregion

		/// <summary>
		/// Pending text is flushed first, so the word lands after it in document order. The keyword
		/// picks the sequence class. Only bullet, f, u and unlisted keywords keep a parameter, so
		/// caps, b, fs and the like reach the default branch and keep theirs, giving b0 for a
		/// reset. Listed words such as par drop it.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "This is just a temporary workaround")]
		private void AppendControlWord(String keyword, int parameter, bool hasParameter)
		{
			FlushPlainText();

			ControlWord controlWord;

			switch (keyword)
			{
				case "bullet":
					controlWord = new Bullet(CurrentGroup);

					if (hasParameter)
					{
						controlWord.HasParameter = true;
						controlWord.Parameter = parameter;
					}

					break;
				case "cell":
					controlWord = new Cell(CurrentGroup);
					break;
				case "*":
					controlWord = new Destination(CurrentGroup);
					break;
				case "f":
					controlWord = new ControlWords.F(CurrentGroup);

					if (hasParameter)
					{
						controlWord.HasParameter = true;
						controlWord.Parameter = parameter;
					}

					break;
				case "'":
					controlWord = new Hex(CurrentGroup, parameter);
					break;
				case "line":
					controlWord = new Line(CurrentGroup);
					break;
				case "par":
					controlWord = new Par(CurrentGroup);
					break;
				case "plain":
					controlWord = new Plain(CurrentGroup);
					break;
				case "row":
					controlWord = new Row(CurrentGroup);
					break;
				case "tab":
					controlWord = new Tab(CurrentGroup);
					break;
				case "u":
					controlWord = new U(CurrentGroup);

					if (hasParameter)
					{
						controlWord.HasParameter = true;
						controlWord.Parameter = parameter;
					}

					break;
				// Control symbols and named special characters become a SpecialChar holding the
				// keyword as given.
				case "\\":
				case "{":
				case "}":
				case "_":
				case "-":
				case "~":
				case ":":
				case "|":
				case "emdash":
				case "emspace":
				case "endash":
				case "enspace":
				case "ldblquote":
				case "lquote":
				case "qmspace":
				case "rdblquote":
				case "rquote":
					controlWord = new SpecialChar(CurrentGroup, keyword);
					break;
				default:
					controlWord = new ControlWords.Unspecific(CurrentGroup, keyword);

					if (hasParameter)
					{
						controlWord.HasParameter = true;
						controlWord.Parameter = parameter;
					}

					break;
			}

			CurrentGroup.Sequences.Add(controlWord);
			_lastEmittedSequence = controlWord;
		}

		/// <summary>
		/// Buffers ASCII text, which becomes a sequence only in FlushPlainText.
		/// </summary>
		private void AppendPlainTextChar(Char c)
		{
			if (_plainTextStringBuilder == null)
			{
				_plainTextStringBuilder = new StringBuilder(c.ToString());
			}
			else
			{
				_plainTextStringBuilder.Append(c);
			}
		}

		/// <summary>
		/// A segmentation holds one raw character outside any control word; here it is used for
		/// delimiter spaces and CR LF.
		/// </summary>
		private void AppendSegmentation(Char character)
		{
			var segmentation = new Segmentation(CurrentGroup, character);
			CurrentGroup.Sequences.Add(segmentation);
			_lastEmittedSequence = segmentation;
		}

		private void AppendUnicodeChar(Char c)
		{
			// The '?' is the one fallback character declared by uc1. It goes through the buffer,
			// and because u233 ends in a digit, the flush puts a space between the word and the
			// '?'.
			AppendControlWord("u", c, true);
			AppendPlainTextChar('?');
		}
	    #endregion

		public void BeginGroup()
		{
			// The new group is added to the current one and becomes current. Marking it as last
			// emitted means no delimiter space is added between a preceding control word and the
			// group.
			var group = new Groups.Unspecific(CurrentGroup);

			CurrentGroup.Sequences.Add(group);
			_groupsStack.Push(group);
		    _lastEmittedSequence = group;
		}

		/// <summary>
		/// Only preview and placeholder citations produce a builder. Other types, a null text unit
		/// list, and a placeholder whose units stay empty after the fallbacks all return null.
		/// </summary>
		public static RawRtfBuilder Create(Citation citation)
		{
			var previewCitation = citation as PreviewCitation;

			if (previewCitation != null)
			{
				var collection = previewCitation.GetTextUnits();
				var rtfBuilder = new RawRtfBuilder();
				rtfBuilder.Append(collection);

				return rtfBuilder;
			}

			var placeholderCitation = citation as PlaceholderCitation;

			if (placeholderCitation != null)
			{
				var collection = placeholderCitation.GetTextUnits();

				if (collection == null) return null;

				//Only year
                if (!collection.Any() && placeholderCitation.Entry != null && placeholderCitation.Entry.YearOnly)
                {
                    // A year-only placeholder with no text is retried with the flag cleared, and
                    // the flag is set back at once, so the entry ends as it started.
                    placeholderCitation.Entry.YearOnly = false;
                    collection = placeholderCitation.GetTextUnits();
                    placeholderCitation.Entry.YearOnly = true;

                    if (!collection.Any()) return null;
                }
                //Only person (that can be an author, editor, publisher, etc.)
                else if (!collection.Any() && placeholderCitation.Entry != null && placeholderCitation.Entry.PersonOnly)
                {
                    // For person-only, the person restriction is lifted first. If the result is
                    // still empty and the entry is year-only, the year restriction is lifted too.
                    // Both flags are restored before the method returns.
                    placeholderCitation.Entry.PersonOnly = false;
                    collection = placeholderCitation.GetTextUnits();

                    if (!collection.Any() && placeholderCitation.Entry.YearOnly)
                    {
                        placeholderCitation.Entry.YearOnly = false;
                        collection = placeholderCitation.GetTextUnits();
                        placeholderCitation.Entry.YearOnly = true;
                    }

                    placeholderCitation.Entry.PersonOnly = true;

                    if (!collection.Any()) return null;
                }
                else if (!collection.Any())
                {
                    return null;
                }

			    var rtfBuilder = new RawRtfBuilder();
                rtfBuilder.Append(collection);
                return rtfBuilder;
			}

			return null;
		}

		public void EndGroup()
		{
			// Ending the last group would remove the root, which every later append relies on as
			// the bottom of the stack.
			if (_groupsStack.Count == 1)
			{
				throw new InvalidOperationException("Cannot end the root group.");
			}

			_groupsStack.Pop();
			// A closed group ends any style words inside it, so the next style append compares
			// against 0.
			_lastFontStyle = 0;
		}

		/// <summary>
		/// Closes every open group, leaving only the root, and through EndGroup resets the tracked
		/// style.
		/// </summary>
		public void Flush()
		{
			while (_groupsStack.Count > 1)
			{
				EndGroup();
			}
		}

		/// <summary>
		/// Adds a space after the last emitted control word when its keyword ends in a letter or
		/// digit, so following text is not read as part of the keyword or its parameter. For
		/// example, b followed by "old" gives b, a space, then old. Control symbols such as ~ end
		/// in other characters and need no space. Because the space becomes the last emitted
		/// sequence, a second call adds nothing.
		/// </summary>
		private void FlushControlWord()
		{
			if (_lastEmittedSequence != null && _lastEmittedSequence.SequenceType == SequenceType.ControlWord)
			{
				var controlWord = (ControlWord)_lastEmittedSequence;
				string keyword = controlWord.Keyword;

				if (Char.IsLetterOrDigit(keyword[keyword.Length - 1]))
				{
					AppendSegmentation(' ');
				}
			}
		}

		/// <summary>
		/// Emits pending text as one PlainText sequence after the delimiter check, then resets the
		/// buffer to null.
		/// </summary>
		private void FlushPlainText()
		{
			FlushControlWord();

			if (_plainTextStringBuilder != null && _plainTextStringBuilder.Length != 0)
			{
				FlushControlWord();
				var plainText = new PlainText(CurrentGroup, _plainTextStringBuilder.ToString());
				CurrentGroup.Sequences.Add(plainText);
				_lastEmittedSequence = plainText;
				_plainTextStringBuilder = null;
			}
		}

		/// <summary>
		/// Puts the opening brace and rtf1 word before RawString, so this also flushes pending
		/// text. Groups still open are not closed.
		/// </summary>
		public string Wrap()
        {
            return @"{\rtf1" + RawString;
        }

        #region IRawFileFormatBuilder Members

        /// <summary>
        /// The cast means passing any other IRawFileFormatBuilder implementation throws
        /// InvalidCastException.
        /// </summary>
        void IRawFileFormatBuilder.Append(IRawFileFormatBuilder rawFileFormatBuilder)
        {
            Append((RawRtfBuilder)rawFileFormatBuilder);
        }

        #endregion

		#endregion
	}
}
