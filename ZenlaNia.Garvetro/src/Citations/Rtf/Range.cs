/*
 * Base for ranges over the text of one RTF story: it holds a start index and an exclusive end
 * index into StoryRange.Text and turns text edits into changes to the story's group and sequence
 * tree. Setting text locates the sequence at the start index, deletes the sequences or parts of
 * plain text that cover the range, splits a plain text sequence at the insertion point and then
 * emits the new text. Every Emit overload first calls PrepareEmit, which lazily inserts one emit
 * group into the parent group; all later output is appended to that group. Plain characters are
 * buffered and flushed as one PlainText whenever a control word is added, and style changes are
 * emitted only for the flags that differ from the last style emitted.
 */
using System;
using System.Linq;
using System.Text;
using ZenlaNia.Garvetro.Citations.Rtf.ControlWords;
using ZenlaNia.Garvetro.Citations.Rtf.Groups;
using ZenlaNia.Drawing;
//using ZenlaNia.Extensions; (nothing of it is used here)

namespace ZenlaNia.Garvetro.Citations.Rtf
{
    using Group = ZenlaNia.Garvetro.Citations.Rtf.Groups.Group; // the RTF group, not the entity ZenlaNia.Garvetro.Group
	[Serializable]
	internal abstract class Range : IRange
	{
		#region Fields (7) 

		private IRtfStoryRange _rtfStoryRange;
		/// <summary>
		/// Group that receives every emitted sequence; it is created on the first Emit and reused
		/// by later Emit calls until a subclass clears it.
		/// </summary>
		private Group _emitGroup;
		private int _end;
		/// <summary>
		/// Position in _parentGroup where the emit group is inserted, taken from the start
		/// sequence's Index.
		/// </summary>
		private int _insertAtParentGroupIndex;
		private Group _parentGroup;
		[NonSerialized]
		private StringBuilder _plainTextStringBuilder;
		[NonSerialized]
		private Sequence _lastEmittedSequence;
		private int _start;
		private bool _ucEmitted;
		#endregion Fields 

		#region Properties (16) 

		#region Public 

		public abstract int End { get; set; }

		public abstract int Start { get; set; }

		public abstract string Text { get; set; }

		/// <summary>
		/// The body text index of <see cref="Start" />. In body text, this is equivalent to
		/// <see cref="Start" />.
		/// </summary>
		public int BodyTextIndex
		{
			get
			{
				// A footnote maps to the body text index nearest to its footnote group; body text
				// and any other story type fall through to Start.
				switch (StoryRange.StoryRangeType)
				{
					case StoryRangeType.Footnote:
						var document = (RtfDocument)StoryRange.Document;
						return document.Root.GetNearestBodyTextIndex((FootnoteGroup)RtfStoryRange);
					case StoryRangeType.BodyText:
						break;
				}
				return Start;
			}
		}

		[NonSerialized]
		private FontStyle _lastFontStyle = FontStyle.Regular;

		#endregion Public 

		#region Internal 

		internal Group EmitGroup
		{
			get { return _emitGroup; }
			set { _emitGroup = value; }
		}

		internal int EndInternal
		{
			get { return _end; }
			set { _end = value; }
		}

		/// <summary>
		/// Tells whether the range is delimited by square brackets. The range must be nested.
		/// </summary>
		public bool IsInsideBrackets
		{
			get
			{
				// Example: in "see [12]" with Start 5, the backward scan meets '[' at 4, and the
				// forward scan, which begins at Start + 1 and so never looks at Start itself,
				// meets ']' at 7, giving true. A ']' before Start, a '[' after it or a line break
				// on either side gives false.
				var insideRanges = false;
				var storyText = StoryRange.Text;

				// Search backwards for a leading bracket
				for (var i = Start - 1; i >= 0; i--)
				{
					if (storyText[i] == ']' ||
						 storyText[i] == '\r' || storyText[i] == '\n')
					{
						return false;
					}
					else if (storyText[i] == '[')
					{
						insideRanges = true;
						break;
					}
				}

				// Search forward for a trailling bracket
				if (insideRanges)
				{
					for (var i = Start + 1; i < storyText.Length; i++)
					{
						if (storyText[i] == '[' ||
							storyText[i] == '\r' || storyText[i] == '\n')
						{
							return false;
						}
						else if (storyText[i] == ']')
						{
							return true;
						}
					}
				}
				return false;
			}
		}

		/// <summary>
		/// Tells whether the range is delimited by round parentheses.
		/// The range must be nested.
		/// </summary>
		public bool IsInsideParentheses
		{
			get
			{
				var insideRanges = false;
				var storyText = StoryRange.Text;

				// Search backwards for a bracket
				for (var i = Start - 1; i >= 0; i--)
				{
					if (storyText[i] == ')' ||
						 storyText[i] == '\r' || storyText[i] == '\n')
					{
						return false;
					}
					else if (storyText[i] == '(')
					{
						insideRanges = true;
						break;
					}
				}

				// Search forward for a bracket
				if (insideRanges)
				{
					for (var i = Start + 1; i < storyText.Length; i++)
					{
						if (storyText[i] == '(' ||
							storyText[i] == '\r' || storyText[i] == '\n')
						{
							return false;
						}
						else if (storyText[i] == ')')
						{
							return true;
						}
					}
				}
				return false;
			}
		}

		/// <summary>
		/// Tells whether the range is delimited by slashes. The range must be nested.
		/// </summary>
		public bool IsInsideSlashes
		{
			get
			{
				// Unlike the bracket and parenthesis checks, only line breaks stop the scans, so
				// any slash earlier and any slash later on the same line give true.
				var insideRanges = false;
				var storyText = StoryRange.Text;

				// Search backwards for a bracket
				for (var i = Start - 1; i >= 0; i--)
				{
					if (storyText[i] == '\r' || storyText[i] == '\n')
					{
						return false;
					}
					else if (storyText[i] == '/')
					{
						insideRanges = true;
						break;
					}
				}

				// Search forward for a bracket
				if (insideRanges)
				{
					for (var i = Start + 1; i < storyText.Length; i++)
					{
						if (storyText[i] == '\r' || storyText[i] == '\n')
						{
							return false;
						}
						else if (storyText[i] == '/')
						{
							return true;
						}
					}
				}
				return false;
			}
		}

		internal int StartInternal
		{
			get { return _start; }
			set { _start = value; }
		}

		#endregion Internal 

		#region Private 

		internal Group ParentGroup
		{
			get { return _parentGroup; }
			set { _parentGroup = value; }
		}

		internal IRtfStoryRange RtfStoryRange
		{
			get { return _rtfStoryRange; }
		}

		public IStoryRange StoryRange
		{
			get { return RtfStoryRange.StoryRangeInternal; }
		}

		internal string TextInternal
		{
			// Reads the story text directly, so the bounds must already lie within it and _end
			// must not be below _start; StaticRange clamps them in Validate before calling here.
			get { return StoryRange.Text.Substring(_start, _end - _start); }
			// Null is written as an empty string, which deletes the range without emitting
			// anything.
			set { SetText(value ?? string.Empty); }
		}

		#endregion Private 

		#endregion Properties 

		#region Constructors (1) 
		
		internal Range(IRtfStoryRange rtfStoryRange)
		{
			_rtfStoryRange = rtfStoryRange;
		}

		#endregion Constructors 

		#region Methods (24) 

		// Private Methods (9) 

		private void DeleteText()
		{
			// A start at or past the end of the story text has no sequence to delete from.
			if (_start >= StoryRange.Text.Length) return;

			var rangeLength = _end - _start; // The number of characters to delete
			if (rangeLength == 0) // Do nothing if there is nothing to delete
			{
				return;
			}
			// ----------------------------------------------------------------
			// NOTE: Because different encodings can vary the character count
			// we have to be very careful about the way we calculate the range.
			// ----------------------------------------------------------------

			var startSequence = RtfStoryRange.GetSequenceAtTextIndex(_start, false);
			var endSequence = RtfStoryRange.GetSequenceAtTextIndex(_end, true);

			// Identify the start and end sequences and handle all appropriately
			if (startSequence == endSequence)
			{
				switch (startSequence.SequenceType)
				{
				case SequenceType.ControlWord:
				case SequenceType.DoubleByteCharacter:
					DeleteText(startSequence);
					break;
				case SequenceType.PlainText:
					var plainText = (PlainText)startSequence;
					var textIndex = RtfStoryRange.GetTextIndex(plainText);
					// Example for one plain text "abcdef" at text index 10 and a range from 12 to
					// 14: plainTextStart is 2 and plainTextEnd is 4, leaving "abef". A range of
					// exactly 10 to 16 removes the whole sequence instead.
					if (_start == textIndex && _end == textIndex + plainText.Text.Length)
					{
						DeleteText(startSequence);
					}
					else
					{
						var plainTextStart = _start - textIndex;
						var plainTextEnd = _end - textIndex;
						plainText.Text = plainText.Text.Substring(0, plainTextStart) + plainText.Text.Substring(plainTextEnd);
					}
					break;
				}
			}
			else
			{
				// rangeLength counts the characters still to delete; each step below subtracts
				// what it removed, and whatever is left comes off the front of the end sequence.
				switch (startSequence.SequenceType)
				{
				case SequenceType.ControlWord:
				case SequenceType.DoubleByteCharacter:
					rangeLength -= DeleteText(startSequence);
					break;
				case SequenceType.PlainText:
					var plainText = (PlainText)startSequence;
					var textIndex = RtfStoryRange.GetTextIndex(plainText);
					if (_start == textIndex)
					{
						rangeLength -= DeleteText(startSequence);
					}
					else
					{
                        // This breaks with variable length, single-byte encodings (e.g. UTF-8) when the character count is wrong.
						var charactersToDelete = plainText.Text.Length - (_start - textIndex);
						// Example: a range from 12 to 20 that starts in "abcdef" at text index 10
						// deletes 4 characters, leaving "ab", and rangeLength drops from 8 to 4.
						rangeLength -= charactersToDelete;
						plainText.Text = plainText.Text.Substring(0, plainText.Text.Length - charactersToDelete);
					}
					break;
				}
				var startSequenceIndex = RtfStoryRange.TextSequences.IndexOf(startSequence);
				var endSequenceIndex = RtfStoryRange.TextSequences.IndexOf(endSequence);
				// Sequences strictly between the start and end sequences in TextSequences are
				// removed whole.
				for (var i = startSequenceIndex + 1; i < endSequenceIndex; i++)
				{
					rangeLength -= DeleteText(RtfStoryRange.TextSequences[i]);
				}
				if (rangeLength != 0)
				{
					switch (endSequence.SequenceType)
					{
					case SequenceType.ControlWord:
					case SequenceType.DoubleByteCharacter:
						rangeLength -= DeleteText(endSequence);
						break;
					case SequenceType.PlainText:
						var plainText = (PlainText)endSequence;
						var textIndex = RtfStoryRange.GetTextIndex(plainText);
						// The end sequence is removed whole only when the range ends exactly at
						// its end; otherwise the remaining rangeLength characters are cut from its
						// front.
						if (_end == textIndex + plainText.Text.Length)
						{
							rangeLength -= DeleteText(endSequence);
						}
						else
						{
                            // This breaks with variable length, single-byte encodings (e.g. UTF-8) when the character count is wrong.
                            plainText.Text = plainText.Text.Substring(rangeLength);
							rangeLength = 0;
						}
						break;
					}
				}
			}
		}

		private int DeleteText(Sequence sequence)
		{
			if (sequence.SequenceType == SequenceType.ControlWord)
			{
				// A control word's trailing Segmentation, its delimiter, is removed along with it,
				// but only when the word is not first in its group and the sequence before it is
				// not a double-byte character.
				if (sequence.Index > 0 &&
					sequence.Group.Sequences[sequence.Index - 1].SequenceType != SequenceType.DoubleByteCharacter &&
					sequence.Index < sequence.Group.Sequences.Count - 1 &&
					sequence.Group.Sequences[sequence.Index + 1].SequenceType == SequenceType.Segmentation)
				{
					Sequence sequenceToRemove = sequence.Group.Sequences[sequence.Index + 1];
					sequence.Group.Sequences.Remove(sequenceToRemove);
				}
			}
			sequence.Group.Sequences.Remove(sequence);
			// Returns the number of text characters the removed sequence stood for, which
			// DeleteText() subtracts from its remaining count.
			return sequence.Text.Length;
		}

		public void Emit(RawRtfBuilder rtfBuilder)
		{
			PrepareEmit();
			// Most of the underlying machinery expects that each sequence has either Emit
			// already called on it or its Group set, but not both (which do happen in this
			// special case). So we take our liberties here and handle this explicitly.
			foreach (var sequence in rtfBuilder.Root.Sequences)
			{
				sequence.Group = _emitGroup;
				_emitGroup.Sequences.Add(sequence);
			}
			// Remove the sequences from the original group so that we don't persist the RTF from
			// the merge separately.
			rtfBuilder.Root.Sequences.Clear();
		}

		public void Emit(FontStyle fontStyle)
		{
			PrepareEmit();
			// Hidden and Neutral styles emit nothing and leave _lastFontStyle unchanged.
			if ((fontStyle & FontStyle.Hidden) == FontStyle.Hidden ||
				 (fontStyle & FontStyle.Neutral) == FontStyle.Neutral)
			{
				return;
			}
			// Regular resets everything with \plain and records Regular in _lastFontStyle, so a
			// later style is compared against the reset state.
			if (fontStyle == FontStyle.Regular)
			{
				EmitControlWord("plain", 0, false);
				_lastFontStyle = FontStyle.Regular;
			}
			else
			{
				// Each flag is compared with _lastFontStyle: a newly set flag emits the bare
				// keyword and a cleared one emits the keyword with parameter 0. Example: going
				// from Bold to Bold | Italic emits only \i.
				if ((_lastFontStyle & FontStyle.AllCaps) != FontStyle.AllCaps &&
					(fontStyle & FontStyle.AllCaps) == FontStyle.AllCaps)
				{
					EmitControlWord("caps", 0, false);
				}
				if ((_lastFontStyle & FontStyle.AllCaps) == FontStyle.AllCaps &&
					(fontStyle & FontStyle.AllCaps) != FontStyle.AllCaps)
				{
					EmitControlWord("caps", 0, true); // caps0
				}

				if ((_lastFontStyle & FontStyle.Bold) != FontStyle.Bold &&
					(fontStyle & FontStyle.Bold) == FontStyle.Bold)
				{
					EmitControlWord("b", 0, false);
				}
				if ((_lastFontStyle & FontStyle.Bold) == FontStyle.Bold &&
					(fontStyle & FontStyle.Bold) != FontStyle.Bold)
				{
					EmitControlWord("b", 0, true); // b0
				}

				if ((_lastFontStyle & FontStyle.DoubleUnderline) != FontStyle.DoubleUnderline &&
					(fontStyle & FontStyle.DoubleUnderline) == FontStyle.DoubleUnderline)
				{
					EmitControlWord("uldb", 0, false);
				}
				if ((_lastFontStyle & FontStyle.DoubleUnderline) == FontStyle.DoubleUnderline &&
					(fontStyle & FontStyle.DoubleUnderline) != FontStyle.DoubleUnderline)
				{
					EmitControlWord("uldb", 0, true); // uldb0
				}

				if ((_lastFontStyle & FontStyle.Italic) != FontStyle.Italic &&
					(fontStyle & FontStyle.Italic) == FontStyle.Italic)
				{
					EmitControlWord("i", 0, false);
				}
				if ((_lastFontStyle & FontStyle.Italic) == FontStyle.Italic &&
					(fontStyle & FontStyle.Italic) != FontStyle.Italic)
				{
					EmitControlWord("i", 0, true); // i0
				}

				if ((_lastFontStyle & FontStyle.SmallCaps) != FontStyle.SmallCaps &&
					(fontStyle & FontStyle.SmallCaps) == FontStyle.SmallCaps)
				{
					EmitControlWord("scaps", 0, false);
				}
				if ((_lastFontStyle & FontStyle.SmallCaps) == FontStyle.SmallCaps &&
					(fontStyle & FontStyle.SmallCaps) != FontStyle.SmallCaps)
				{
					EmitControlWord("scaps", 0, true); // scaps0
				}

				if ((_lastFontStyle & FontStyle.Strikeout) != FontStyle.Strikeout &&
					(fontStyle & FontStyle.Strikeout) == FontStyle.Strikeout)
				{
					EmitControlWord("strike", 0, false);
				}
				if ((_lastFontStyle & FontStyle.Strikeout) == FontStyle.Strikeout &&
					(fontStyle & FontStyle.Strikeout) != FontStyle.Strikeout)
				{
					EmitControlWord("strike", 0, true); // strike0
				}

				if ((_lastFontStyle & FontStyle.Subscript) != FontStyle.Subscript &&
					(fontStyle & FontStyle.Subscript) == FontStyle.Subscript)
				{
					EmitControlWord("sub", 0, false);
				}
				if ((_lastFontStyle & FontStyle.Subscript) == FontStyle.Subscript &&
					(fontStyle & FontStyle.Subscript) != FontStyle.Subscript)
				{
					EmitControlWord("sub", 0, true); // sub0
				}

				if ((_lastFontStyle & FontStyle.Superscript) != FontStyle.Superscript &&
					(fontStyle & FontStyle.Superscript) == FontStyle.Superscript)
				{
					EmitControlWord("super", 0, false);
				}
				if ((_lastFontStyle & FontStyle.Superscript) == FontStyle.Superscript &&
					(fontStyle & FontStyle.Superscript) != FontStyle.Superscript)
				{
					EmitControlWord("super", 0, true); // super0
				}

				if ((_lastFontStyle & FontStyle.Underline) != FontStyle.Underline &&
					(fontStyle & FontStyle.Underline) == FontStyle.Underline)
				{
					EmitControlWord("ul", 0, false);
				}
				if ((_lastFontStyle & FontStyle.Underline) == FontStyle.Underline &&
					(fontStyle & FontStyle.Underline) != FontStyle.Underline)
				{
					EmitControlWord("ul", 0, true); // ul0
				}
				// Remembered so the next call emits only the differences from this style.
				_lastFontStyle = fontStyle;
			}
		}

		public void Emit(string text)
		{
			PrepareEmit();
			// Example: "a{b" becomes PlainText "a", the control symbol \{ and PlainText "b",
			// because each control word first flushes the buffered characters.
			for (var i = 0; i < text.Length; i++)
			{
				var c = text[i];
				switch (c)
				{
					case '\\':
					case '{':
					case '}':
						EmitControlWord(c.ToString(), 0, false);
						break;
					case '\f':
						EmitControlWord("page", 0, false);
						break;
					case '\n':
						EmitControlWord("line", 0, false);
						break;
					case '\r': // Don't emit carriage return characters
						EmitControlWord("par", 0, false);
						// A CR LF pair emits one \par and keeps the line break itself as two
						// Segmentation sequences, placed after the delimiter space the \par needs;
						// a lone CR gives only \par.
						if (i < text.Length - 1 && text[i + 1] == '\n')
						{
							i++;
							FlushControlWord();
							EmitSegmentation('\r');
							EmitSegmentation('\n');
						}
						break;
					case '\t':
						EmitControlWord("tab", 0, false);
						break;
                    // These are definitely unicode character which should be encoded
                    // as `\uN* `. (They will be by `EmitUnicodeChar()` later below.
                    // Buf if we don't handle them here explicitly, we gen `\loch\f0*\'93`, and fail
                    // on non-ASCII only systems.
					case '“':
						EmitControlWord("ldblquote", 0, false);
						break;
					case '‘':
						EmitControlWord("lquote", 0, false);
						break;
					case '”':
						EmitControlWord("rdblquote", 0, false);
						break;
					case '’':
						EmitControlWord("rquote", 0, false);
						break;
					default:
						if (c < 128)
						{
							EmitPlainTextChar(c);
						}
						else if (c <= 255) // Windows-1252 extended ASCII char
						{
							// Emit as Unicode char - \u* -  so that the emitted Rtf file
							// can be readily read by either an RTL or ASCII only reader.
							EmitUnicodeChar(c);
						}
						else
						{
							EmitUnicodeChar(c);
						}
						break;
				}
			}
			FlushPlainText();
			// FlushPlainText has already added any delimiter the last control word needed, so
			// clearing this keeps a later flush from adding a second one.
			_lastEmittedSequence = null;
		}

		private void EmitControlWord(string keyword, int parameter, bool hasParameter)
		{
			// Flushing first keeps buffered text ahead of this control word and adds the space
			// delimiter after an earlier control word that ends in a letter or digit.
			FlushPlainText();
			ControlWord controlWord;
			// Only bullet, f, u and unlisted keywords take a parameter here. Hex takes its
			// parameter through its constructor, and control symbols and the named quotes and
			// spaces become SpecialChar. Any other keyword, such as uc, caps or b, becomes
			// Unspecific.
			switch (keyword)
			{
			case "bullet":
				controlWord = new Bullet(_emitGroup);
				if (hasParameter)
				{
					controlWord.HasParameter = true;
					controlWord.Parameter = parameter;
				}
				break;
			case "cell":
				controlWord = new Cell(_emitGroup);
				break;
			case "*":
				controlWord = new Destination(_emitGroup);
				break;
			case "f":
				controlWord = new ControlWords.F(_emitGroup);
				if (hasParameter)
				{
					controlWord.HasParameter = true;
					controlWord.Parameter = parameter;
				}
				break;
			case "'":
				controlWord = new Hex(_emitGroup, parameter);
				break;
			case "line":
				controlWord = new Line(_emitGroup);
				break;
			case "par":
				controlWord = new Par(_emitGroup);
				break;
			case "plain":
				controlWord = new Plain(_emitGroup);
				break;
			case "row":
				controlWord = new Row(_emitGroup);
				break;
			case "tab":
				controlWord = new Tab(_emitGroup);
				break;
			case "u":
				controlWord = new U(_emitGroup);
				if (hasParameter)
				{
					controlWord.HasParameter = true;
					controlWord.Parameter = parameter;
				}
				break;
			case "_":
			case "-":
			case "~":
			case "\\":
			case "{":
			case "}":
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
				controlWord = new SpecialChar(_emitGroup, keyword);
				break;
			default:
				controlWord = new ControlWords.Unspecific(_emitGroup, keyword);
				if (hasParameter)
				{
					controlWord.HasParameter = true;
					controlWord.Parameter = parameter;
				}
				break;
			}
			_emitGroup.Sequences.Add(controlWord);
			_lastEmittedSequence = controlWord;
		}

		private void EmitPlainTextChar(char c)
		{
			if (_plainTextStringBuilder == null)
			{
				// The builder is created lazily and set back to null by FlushPlainText, which
				// treats both null and empty as nothing pending.
				_plainTextStringBuilder = new StringBuilder(c.ToString());
			}
			else
			{
				_plainTextStringBuilder.Append(c);
			}
		}

		private void EmitSegmentation(char character)
		{
			var segmentation = new Segmentation(_emitGroup, character);
			_emitGroup.Sequences.Add(segmentation);
			_lastEmittedSequence = segmentation;
		}

		private void EmitUnicodeChar(char c)
		{
			// Emit control words
			if (!_ucEmitted)
			{
				EmitControlWord("uc", 1, true);
				_ucEmitted = true;
			}
			EmitControlWord("u", c, true);
			// Emit plain text replacement
			EmitPlainTextChar('?');
		}

		private void FlushControlWord()
		{
			if (_lastEmittedSequence != null && _lastEmittedSequence.SequenceType == SequenceType.ControlWord)
			{
				var keyword = ((ControlWord)_lastEmittedSequence).Keyword;
				// Only keywords ending in a letter or digit need a delimiter; control symbols such
				// as \{ or \\ end in punctuation and are followed by nothing.
				if (char.IsLetterOrDigit(keyword[keyword.Length - 1]))
				{
					EmitSegmentation(' ');
				}
			}
		}

		private void FlushPlainText()
		{
			FlushControlWord();
			if (_plainTextStringBuilder != null && _plainTextStringBuilder.Length != 0)
			{
				var plainText = new PlainText(_emitGroup, _plainTextStringBuilder.ToString());
				_emitGroup.Sequences.Add(plainText);
				_lastEmittedSequence = plainText;
				_plainTextStringBuilder = null;
			}
		}

		private Sequence LocateStartSequence()
		{
			// The parent group and index recorded here decide where PrepareEmit inserts the emit
			// group.
			var startSequence = RtfStoryRange.GetSequenceAtTextIndex(_start, false);
			_parentGroup = startSequence.Group;
			_insertAtParentGroupIndex = startSequence.Index;
			// For a multi-byte encoding the insertion index moves one place before the double-byte
			// character.
			if (startSequence.SequenceType == SequenceType.DoubleByteCharacter && !startSequence.Font.Encoding.IsSingleByte)
			{
				// --------------------------------------------------------------------
				// Same notes apply as earlier about multi-byte characters encodings.
				// --------------------------------------------------------------------
				_insertAtParentGroupIndex--;
			}
			return startSequence;
		}

		private void PrepareEmit()
		{
			// Both steps run once; later Emit calls reuse the same parent group, index and emit
			// group.
			if (_parentGroup == null)
			{
				LocateStartSequence();
			}
			if (_emitGroup == null)
			{
				_emitGroup = new Groups.Unspecific(_parentGroup);
				_parentGroup.Sequences.Insert(_insertAtParentGroupIndex, _emitGroup);
			}
		}

		private void RemoveControlWord(ControlWord controlWord)
		{
			var group = controlWord.Group;
			var controlWordIndex = group.Sequences.IndexOf(controlWord);

			// Trailing Segmentation sequences are removed with the control word only when it is
			// first in its group or follows a sequence that is not a control word; in that case
			// every consecutive Segmentation after it is removed.
			if (controlWordIndex == 0 || group.Sequences[controlWordIndex - 1].SequenceType != SequenceType.ControlWord)
			{
				while (true)
				{
					if (controlWordIndex == group.Sequences.Count - 1)
					{
						break;
					}
					Sequence sequence = group.Sequences[controlWordIndex + 1];
					if (sequence.SequenceType == SequenceType.Segmentation)
					{
						group.Sequences.RemoveAt(controlWordIndex + 1);
					}
					else
					{
						break;
					}
				}
			}
			group.Sequences.Remove(controlWord);
		}

		private void SetText(string text)
		{
			// The start sequence and insertion point are taken before deleting, so they refer to
			// the tree as it stood before any sequence was removed.
			var startSequence = LocateStartSequence();
			// Delete the text first
			if (_end - _start > 0)
			{
				DeleteText();
				// Marks the story range as changed after its sequences were removed.
				RtfStoryRange.NeedsRefresh = true;
			}

			// If the start sequence survived the deletion and is plain text, it is split at _start
			// and the insertion index moves past the first half, so the new text lands between the
			// two halves.
			if (startSequence.Group.Sequences.Contains(startSequence) && startSequence.SequenceType == SequenceType.PlainText)
			{
				_insertAtParentGroupIndex++;
				SplitPlainText((PlainText)startSequence);
			}
			if (text.Length != 0)
			{
				Emit(text);
			}
		}

		private void SplitPlainText(PlainText plainText)
		{
			// Example: "abcdef" at text index 10, with _start 13 and position i, becomes an
			// Unspecific group holding "abc" at i and one holding "def" at i + 1. Inserting the
			// second half first and then the first half at the same index puts them in order.
			int index = RtfStoryRange.GetTextIndex(plainText);

			var unspecific1 = new Groups.Unspecific(plainText.Group);
			unspecific1.Sequences.Add(new PlainText(unspecific1, plainText.Text.Substring(0, _start - index)));

			var unspecific2 = new Groups.Unspecific(plainText.Group);
			unspecific2.Sequences.Add(new PlainText(unspecific2, plainText.Text.Substring(_start - index)));

			int sequenceIndex = plainText.Index;
			plainText.Group.Sequences.Remove(plainText);

			plainText.Group.Sequences.Insert(sequenceIndex, unspecific2);
			plainText.Group.Sequences.Insert(sequenceIndex, unspecific1);
		}

		public override string ToString()
		{
			// Reading Text runs the subclass's validation, which may relocate or clamp the bounds.
			return Text;
		}

		void IRange.Emit(IRawFileFormatBuilder fileFormatBuilder)
		{
			// Any builder that is not a RawRtfBuilder throws InvalidCastException at the cast.
			Emit((RawRtfBuilder)fileFormatBuilder);
		}

		#endregion Methods 
	}
}
