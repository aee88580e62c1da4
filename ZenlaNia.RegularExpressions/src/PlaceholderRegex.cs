/*
 * Matches the pattern that PlaceholderRegex holds by running a backtracking state machine: an
 * unescaped '{', at least one non-newline character taken lazily, then an unescaped '}' or the
 * position just before another '{', repeated with optional spaces between groups. PlaceholderRegex
 * installs PlaceholderRegexFactory, which the Regex base uses to create PlaceholderRegexRunner
 * instances. The base runner calls FindFirstChar to reach a candidate '{' and then calls Go. Go
 * walks the Step states using two arrays: runtrack holds backtrack codes with their saved values,
 * and runstack holds the match start, iteration positions and lookaround frames.
 */
using System;
using System.Text.RegularExpressions;

namespace ZenlaNia.RegularExpressions
{
	internal class PlaceholderRegexRunner : RegexRunner
	{
		/// <summary>
		/// Each state is one point in the pattern. Backtrack is entered when a test fails or a
		/// negative lookbehind has been set up, and it resumes a state chosen by the popped track
		/// code.
		/// </summary>
		private enum Step
		{
			OpeningLookbehind,
			OpeningBrace,
			ClosingLookbehind,
			ClosingAhead,
			ClosingBrace,
			LoopStart,
			NextSpaces,
			NextOpeningLookbehind,
			NextOpeningBrace,
			NextClosingLookbehind,
			NextClosingAhead,
			NextClosingBrace,
			LoopCheck,
			CaptureMatch,
			Backtrack
		}

		/// <summary>
		/// Success leaves a group 0 capture and sets runtextpos to the match end. Failure unwinds
		/// to track code 0, which restores the start position and returns without capturing.
		/// </summary>
		protected override void Go()
		{
			String text = runtext;
			int textBegin = runtextbeg;
			int textEnd = runtextend;
			int pos = runtextpos;
			int[] track = runtrack;
			int trackPos = runtrackpos;
			int[] stack = runstack;
			int stackPos = runstackpos;
			int i;
			int j;
			Step step = Step.OpeningLookbehind;

			while (true)
			{
				switch (step)
				{
					case Step.OpeningLookbehind:
						// Code 0 sits at the bottom of this attempt's track, so running out of
						// alternatives reaches the default case. The start position pushed onto
						// stack is later popped by CaptureMatch.
						track[--trackPos] = pos;
						track[--trackPos] = 0;
						stack[--stackPos] = pos;
						track[--trackPos] = 1;
						stack[--stackPos] = runtrack.Length - trackPos;
						stack[--stackPos] = Crawlpos();
						track[--trackPos] = 2;
						track[--trackPos] = pos;
						track[--trackPos] = 3;
						// Negative lookbehind: if the previous character is a backslash, the frame
						// is popped and trackPos is restored, which discards code 3, so
						// backtracking fails the attempt. Otherwise Backtrack pops code 3 and
						// continues at OpeningBrace.
						if ((pos > textBegin) && (Char.ToLower(text[--pos], System.Globalization.CultureInfo.InvariantCulture) == '\\'))
						{
							int crawlPos = stack[stackPos++];
							trackPos = runtrack.Length - stack[stackPos++];
							while (crawlPos != Crawlpos()) Uncapture();
						}
						step = Step.Backtrack;
						break;

					case Step.OpeningBrace:
						i = stack[stackPos++];
						trackPos = runtrack.Length - stack[stackPos++];
						track[--trackPos] = i;
						track[--trackPos] = 4;
						// The '{' must be followed by at least one character, the minimum of the
						// lazy .+?. That character is consumed next and rejected if it is a
						// newline.
						if ((pos >= textEnd) || (Char.ToLower(text[pos++], System.Globalization.CultureInfo.InvariantCulture) != '{') || (1 > textEnd - pos))
						{
							step = Step.Backtrack;
							break;
						}
						pos++;
						if (Char.ToLower(text[pos - 1], System.Globalization.CultureInfo.InvariantCulture) == '\n')
						{
							step = Step.Backtrack;
							break;
						}
						// When characters remain, code 5 records how many more the lazy run may
						// take. Each backtrack through it extends the run by one character.
						if ((i = textEnd - pos) > 0)
						{
							track[--trackPos] = i - 1;
							track[--trackPos] = pos;
							track[--trackPos] = 5;
						}
						step = Step.ClosingLookbehind;
						break;

					case Step.ClosingLookbehind:
						stack[--stackPos] = runtrack.Length - trackPos;
						stack[--stackPos] = Crawlpos();
						track[--trackPos] = 2;
						track[--trackPos] = pos;
						track[--trackPos] = 6;
						if ((pos > textBegin) && (Char.ToLower(text[--pos], System.Globalization.CultureInfo.InvariantCulture) == '\\'))
						{
							int crawlPos = stack[stackPos++];
							trackPos = runtrack.Length - stack[stackPos++];
							while (crawlPos != Crawlpos()) Uncapture();
						}
						step = Step.Backtrack;
						break;

					case Step.ClosingAhead:
						i = stack[stackPos++];
						trackPos = runtrack.Length - stack[stackPos++];
						track[--trackPos] = i;
						track[--trackPos] = 4;
						track[--trackPos] = pos;
						// Code 7 keeps the '}' alternative for when the lookahead, or anything
						// after it, fails.
						track[--trackPos] = 7;
						stack[--stackPos] = runtrack.Length - trackPos;
						stack[--stackPos] = Crawlpos();
						track[--trackPos] = 2;
						stack[--stackPos] = pos;
						track[--trackPos] = 1;
						if ((pos >= textEnd) || (Char.ToLower(text[pos++], System.Globalization.CultureInfo.InvariantCulture) != '{'))
						{
							step = Step.Backtrack;
							break;
						}
						// The lookahead is zero-width: pos returns to where it started. Restoring
						// trackPos drops the lookahead's inner entries, so it is never retried.
						track[--trackPos] = pos = stack[stackPos++];
						track[--trackPos] = 8;
						i = stack[stackPos++];
						trackPos = runtrack.Length - stack[stackPos++];
						track[--trackPos] = i;
						track[--trackPos] = 4;
						step = Step.LoopStart;
						break;

					case Step.ClosingBrace:
						if ((pos >= textEnd) || (Char.ToLower(text[pos++], System.Globalization.CultureInfo.InvariantCulture) != '}'))
						{
							step = Step.Backtrack;
							break;
						}
						step = Step.LoopStart;
						break;

					case Step.LoopStart:
						// -1 stands in as the previous iteration position, so the first LoopCheck
						// always sees it differ from pos.
						stack[--stackPos] = -1;
						track[--trackPos] = 1;
						step = Step.LoopCheck;
						break;

					case Step.NextSpaces:
						// Greedy ' '* where i counts down from the characters remaining. For
						// example, with "  {" left, j is 3 and the loop stops on '{' with i at 1.
						// That gives 2 spaces consumed, and code 9 lets backtracking hand them
						// back one at a time.
						j = textEnd - pos;
						i = j + 1;
						while (--i > 0)
						{
							if (Char.ToLower(text[pos++], System.Globalization.CultureInfo.InvariantCulture) != ' ')
							{
								pos--;
								break;
							}
						}
						if (j > i)
						{
							track[--trackPos] = j - i - 1;
							track[--trackPos] = pos - 1;
							track[--trackPos] = 9;
						}
						step = Step.NextOpeningLookbehind;
						break;

					case Step.NextOpeningLookbehind:
						stack[--stackPos] = runtrack.Length - trackPos;
						stack[--stackPos] = Crawlpos();
						track[--trackPos] = 2;
						track[--trackPos] = pos;
						track[--trackPos] = 10;
						if ((pos > textBegin) && (Char.ToLower(text[--pos], System.Globalization.CultureInfo.InvariantCulture) == '\\'))
						{
							int crawlPos = stack[stackPos++];
							trackPos = runtrack.Length - stack[stackPos++];
							while (crawlPos != Crawlpos()) Uncapture();
						}
						step = Step.Backtrack;
						break;

					case Step.NextOpeningBrace:
						i = stack[stackPos++];
						trackPos = runtrack.Length - stack[stackPos++];
						track[--trackPos] = i;
						track[--trackPos] = 4;
						if ((pos >= textEnd) || (Char.ToLower(text[pos++], System.Globalization.CultureInfo.InvariantCulture) != '{') || (1 > textEnd - pos))
						{
							step = Step.Backtrack;
							break;
						}
						pos++;
						if (Char.ToLower(text[pos - 1], System.Globalization.CultureInfo.InvariantCulture) == '\n')
						{
							step = Step.Backtrack;
							break;
						}
						if ((i = textEnd - pos) > 0)
						{
							track[--trackPos] = i - 1;
							track[--trackPos] = pos;
							track[--trackPos] = 11;
						}
						step = Step.NextClosingLookbehind;
						break;

					case Step.NextClosingLookbehind:
						stack[--stackPos] = runtrack.Length - trackPos;
						stack[--stackPos] = Crawlpos();
						track[--trackPos] = 2;
						track[--trackPos] = pos;
						track[--trackPos] = 12;
						if ((pos > textBegin) && (Char.ToLower(text[--pos], System.Globalization.CultureInfo.InvariantCulture) == '\\'))
						{
							int crawlPos = stack[stackPos++];
							trackPos = runtrack.Length - stack[stackPos++];
							while (crawlPos != Crawlpos()) Uncapture();
						}
						step = Step.Backtrack;
						break;

					case Step.NextClosingAhead:
						i = stack[stackPos++];
						trackPos = runtrack.Length - stack[stackPos++];
						track[--trackPos] = i;
						track[--trackPos] = 4;
						track[--trackPos] = pos;
						track[--trackPos] = 13;
						stack[--stackPos] = runtrack.Length - trackPos;
						stack[--stackPos] = Crawlpos();
						track[--trackPos] = 2;
						stack[--stackPos] = pos;
						track[--trackPos] = 1;
						if ((pos >= textEnd) || (Char.ToLower(text[pos++], System.Globalization.CultureInfo.InvariantCulture) != '{'))
						{
							step = Step.Backtrack;
							break;
						}
						track[--trackPos] = pos = stack[stackPos++];
						track[--trackPos] = 14;
						i = stack[stackPos++];
						trackPos = runtrack.Length - stack[stackPos++];
						track[--trackPos] = i;
						track[--trackPos] = 4;
						step = Step.LoopCheck;
						break;

					case Step.NextClosingBrace:
						if ((pos >= textEnd) || (Char.ToLower(text[pos++], System.Globalization.CultureInfo.InvariantCulture) != '}'))
						{
							step = Step.Backtrack;
							break;
						}
						step = Step.LoopCheck;
						break;

					case Step.LoopCheck:
						// i is the position where the previous iteration began. An iteration that
						// consumed nothing ends the loop, so the loop cannot repeat forever.
						i = stack[stackPos++];
						track[--trackPos] = i;
						if (i != pos)
						{
							track[--trackPos] = pos;
							stack[--stackPos] = pos;
							track[--trackPos] = 15;
							// When free room in either array reaches these limits, code 16 routes
							// through Backtrack. Its EnsureStorage call can grow the arrays before
							// matching resumes at NextSpaces.
							if (trackPos > 144 && stackPos > 108)
							{
								step = Step.NextSpaces;
								break;
							}
							track[--trackPos] = 16;
							step = Step.Backtrack;
							break;
						}
						track[--trackPos] = 17;
						step = Step.CaptureMatch;
						break;

					case Step.CaptureMatch:
						// Group 0 spans from the start saved in OpeningLookbehind to the current
						// pos.
						i = stack[stackPos++];
						Capture(0, i, pos);
						track[--trackPos] = i;
						track[--trackPos] = 18;
						runtextpos = pos;
						return;

					case Step.Backtrack:
						runtrackpos = trackPos;
						runstackpos = stackPos;
						// Every backtrack first lets the base runner resize storage. The locals
						// are then reloaded because the arrays may have been replaced.
						EnsureStorage();
						trackPos = runtrackpos;
						stackPos = runstackpos;
						track = runtrack;
						stack = runstack;
						switch (track[trackPos++])
						{
							case 1:
								stackPos++;
								break;
							case 2:
								stackPos += 2;
								break;
							case 3:
								pos = track[trackPos++];
								step = Step.OpeningBrace;
								break;
							case 4:
								{
									int crawlPos = track[trackPos++];
									while (crawlPos != Crawlpos()) Uncapture();
								}
								break;
							// Extends the lazy run by one character. A newline stops extension,
							// and backtracking continues below this entry.
							case 5:
								pos = track[trackPos++];
								j = track[trackPos++];
								if (Char.ToLower(text[pos++], System.Globalization.CultureInfo.InvariantCulture) == '\n')
									break;
								if (j > 0) { track[--trackPos] = j - 1; track[--trackPos] = pos; track[--trackPos] = 5; }
								step = Step.ClosingLookbehind;
								break;
							case 6:
								pos = track[trackPos++];
								step = Step.ClosingAhead;
								break;
							case 7:
								pos = track[trackPos++];
								step = Step.ClosingBrace;
								break;
							case 8:
								stack[--stackPos] = track[trackPos++];
								break;
							case 9:
								pos = track[trackPos++];
								i = track[trackPos++];
								if (i > 0) { track[--trackPos] = i - 1; track[--trackPos] = pos - 1; track[--trackPos] = 9; }
								step = Step.NextOpeningLookbehind;
								break;
							case 10:
								pos = track[trackPos++];
								step = Step.NextOpeningBrace;
								break;
							case 11:
								pos = track[trackPos++];
								j = track[trackPos++];
								if (Char.ToLower(text[pos++], System.Globalization.CultureInfo.InvariantCulture) == '\n')
									break;
								if (j > 0) { track[--trackPos] = j - 1; track[--trackPos] = pos; track[--trackPos] = 11; }
								step = Step.NextClosingLookbehind;
								break;
							case 12:
								pos = track[trackPos++];
								step = Step.NextClosingAhead;
								break;
							case 13:
								pos = track[trackPos++];
								step = Step.NextClosingBrace;
								break;
							case 14:
								stack[--stackPos] = track[trackPos++];
								break;
							// A further iteration failed, so the loop stops with the iterations
							// already matched, and the match is captured at the restored pos.
							case 15:
								pos = track[trackPos++];
								stackPos++;
								track[--trackPos] = 17;
								step = Step.CaptureMatch;
								break;
							case 16:
								step = Step.NextSpaces;
								break;
							case 17:
								stack[--stackPos] = track[trackPos++];
								break;
							case 18:
								stack[--stackPos] = track[trackPos++];
								Uncapture();
								break;
							// Code 0 reached: no alternative remains, so pos returns to the
							// attempt start and nothing is captured.
							default:
								pos = track[trackPos++];
								runtextpos = pos;
								return;
						}
						break;
				}
			}
		}

		/// <summary>
		/// Every match starts with '{', so the scan skips ahead to the next '{'. If none is left,
		/// runtextpos is set to the end and false is returned.
		/// </summary>
		protected override bool FindFirstChar()
		{
			String text = runtext;
			int textEnd = runtextend;
			int pos = runtextpos;
			while (pos < textEnd)
			{
				if (Char.ToLower(text[pos], System.Globalization.CultureInfo.InvariantCulture) == '{')
				{
					runtextpos = pos;
					return true;
				}
				pos++;
			}
			runtextpos = textEnd;
			return false;
		}

		protected override void InitTrackCount()
		{
			// The base runner reads this value when sizing its backtracking storage.
			runtrackcount = 36;
		}
	}

	/// <summary>
	/// Hands the Regex base a new PlaceholderRegexRunner on each CreateInstance call.
	/// </summary>
	internal class PlaceholderRegexFactory : RegexRunnerFactory
	{
		protected override RegexRunner CreateInstance()
		{
			return new PlaceholderRegexRunner();
		}
	}

	public class PlaceholderRegex : Regex
	{
		public PlaceholderRegex()
		{
			pattern = "(?<!\\\\)\\{.+?(?<!\\\\)((?=\\{)|\\})( *(?<!\\\\)\\{.+?(?<!\\\\)((?=\\{)|\\}))*";
			// IgnoreCase and CultureInvariant are why Go compares characters through Char.ToLower
			// with the invariant culture.
			roptions = (RegexOptions.CultureInvariant | RegexOptions.ExplicitCapture | RegexOptions.IgnoreCase);
			factory = new PlaceholderRegexFactory();
			// Only group 0 is counted, because ExplicitCapture makes every unnamed group
			// non-capturing.
			capsize = 1;
			InitializeReferences();
		}
	}
}
