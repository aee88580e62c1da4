/*
 * A range with stored start and end indexes that are clamped to the story text on every read, and
 * that can search its text for regex matches. Each match gets a start and an end RangeIdentifier
 * inserted around its sequences and is returned as a DynamicRange with the same Guid. That
 * DynamicRange later finds its bounds from those markers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace ZenlaNia.Garvetro.Citations.Rtf
{
	[Serializable]
	internal class StaticRange : Range, IStaticRange
	{
		#region Fields (1)
		
		/// <summary>
		/// Matches one or more unescaped brace-delimited runs, optionally separated by spaces; a
		/// run that meets another opening brace before its closing brace ends there.
		/// </summary>
		private static Regex _placeholderRegex = new Regex(@"(?<!\\)\{.+?(?<!\\)((?=\{)|\})( *(?<!\\)\{.+?(?<!\\)((?=\{)|\}))*", RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.CultureInvariant);

		#endregion Fields 

		#region Properties (4)

		public override int End
		{
			get
			{
				Validate();
				return EndInternal;
			}
			set
			{
				EndInternal = value;
			}
		}

		public override int Start
		{
			get
			{
				Validate();
				return StartInternal;
			}
			set
			{
				StartInternal = value;
				// Clearing these makes the next Emit locate the start sequence and create a new
				// emit group at the new position; the End setter keeps them.
				ParentGroup = null;
				EmitGroup = null;
			}
		}

		public override string Text
		{
			get
			{
				Validate();
				return TextInternal;
			}
			set
			{
				Validate();
				TextInternal = value;
			}
		}

		#endregion Properties

		#region Constructors (1)

		internal StaticRange(IRtfStoryRange rtfStoryRange, int start, int end)
			: base(rtfStoryRange)
		{
			StartInternal = start;
			EndInternal = end;
		}

		#endregion Constructors
	
		#region Methods (5) 

		public DynamicRangeCollection Find(string pattern, RegexOptions options)
		{
			return Find(new Regex(pattern, options));
		}

		/// <summary>
		/// Finds ranges that match the specified regular expression.
		/// </summary>
		/// <param name="regex">The regular expression to use.</param>
		private DynamicRangeCollection Find(Regex regex)
		{
			var dynamicRanges = new DynamicRangeCollection();

			// Look through the existing range
			var matches = regex.Matches(Text);
			// Handling matches from last to first means markers are inserted after the positions
			// of the matches still to be handled, and Reverse below restores document order. Match
			// indexes are relative to Text, so StartInternal is added: with Start 100, a match at
			// 5 of length 3 is marked at text indexes 105 and 108.
			for (var i = matches.Count - 1; i >= 0; i--)
			{
				var rangeId = Guid.NewGuid();
				// Look for the start of this match
				var startSequence = RtfStoryRange.GetSequenceAtTextIndex(StartInternal + matches[i].Index, false);
				var endSequence = RtfStoryRange.GetSequenceAtTextIndex(StartInternal + matches[i].Index + matches[i].Length, true);

				startSequence.Group.Sequences.Insert(startSequence.Index, new RangeIdentifier(startSequence.Group, rangeId, true));
				endSequence.Group.Sequences.Insert(endSequence.Index + 1 , new RangeIdentifier(endSequence.Group, rangeId, false));

				var dynamicRange = new DynamicRange(RtfStoryRange, rangeId);
				dynamicRanges.Add(dynamicRange);
			}

			// Re-sort
			dynamicRanges.Reverse();

			return dynamicRanges;
		}

		public DynamicRangeCollection FindPlaceholders()
		{
			return Find(_placeholderRegex);
		}

		private void Validate()
		{
			// Example: with story text of length 10, a Start of 12 and an End of 5 both become 10.
			if (StartInternal < 0)
			{
				StartInternal = 0;
			}
			else if (StartInternal > StoryRange.Text.Length)
			{
				StartInternal = StoryRange.Text.Length;
			}
			if (EndInternal < StartInternal)
			{
				EndInternal = StartInternal;
			}
			else if (EndInternal > StoryRange.Text.Length)
			{
				EndInternal = StoryRange.Text.Length;
			}
		}

		#endregion Methods

		IList<IDynamicRange> IStaticRange.FindPlaceholders()
		{
			return FindPlaceholders();
		}

	}
}
