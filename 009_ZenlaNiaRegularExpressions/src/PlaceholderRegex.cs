using System;
using System.Text.RegularExpressions;

namespace ZenlaNia.RegularExpressions
{
	internal class PlaceholderRegexRunner84 : RegexRunner
	{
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
		/// Hand-built backtracking matcher for the PlaceholderRegex pattern. Each case pushes an
		/// undo code onto runtrack before it tries to advance, and Backtrack pops that code to
		/// resume the right step.
		/// </summary>
		protected override void Go()
		{
			PlaceholderRegexRunner84 lr = this;
			String runtext1 = runtext;
			int runtextbeg2 = runtextbeg;
			int runtextend2 = runtextend;
			int runtextpos3 = runtextpos;
			int[] runtrack3 = runtrack;
			int runtrackpos3 = runtrackpos;
			int[] runstack3 = runstack;
			int runstackpos3 = runstackpos;
			int i3;
			int j3;
			Step step = Step.OpeningLookbehind;

			while (true)
			{
				switch (step)
				{
					// The pushed stack and track frames let a failed lookbehind roll back cleanly.
					// A backslash just before "{" rejects the match, so "\{" is never an opening.
					case Step.OpeningLookbehind:
						runtrack3[--runtrackpos3] = runtextpos3;
						runtrack3[--runtrackpos3] = 0;
						runstack3[--runstackpos3] = runtextpos3;
						runtrack3[--runtrackpos3] = 1;
						runstack3[--runstackpos3] = runtrack.Length - runtrackpos3;
						runstack3[--runstackpos3] = lr.Crawlpos();
						runtrack3[--runtrackpos3] = 2;
						runtrack3[--runtrackpos3] = runtextpos3;
						runtrack3[--runtrackpos3] = 3;
						// Reading the previous character moves the position back by one. Codes 3,
						// 6, 10 and 12 restore the position before the matching goes on.
						if ((runtextpos3 > runtextbeg2) && (Char.ToLower(runtext1[--runtextpos3], System.Globalization.CultureInfo.InvariantCulture) == '\\'))
						{
							int ix3 = runstack3[runstackpos3++];
							runtrackpos3 = runtrack.Length - runstack3[runstackpos3++];
							while (ix3 != lr.Crawlpos()) lr.Uncapture();
						}
						// The lookbehind always leaves through Backtrack. When no backslash was
						// found, code 3 resumes at OpeningBrace with the position restored.
						step = Step.Backtrack;
						break;

					case Step.OpeningBrace:
						i3 = runstack3[runstackpos3++];
						runtrackpos3 = runtrack.Length - runstack3[runstackpos3++];
						runtrack3[--runtrackpos3] = i3;
						runtrack3[--runtrackpos3] = 4;
						// Requires "{" followed by at least one more character, so "{" at the end
						// of the text fails here.
						if ((runtextpos3 >= runtextend2) || (Char.ToLower(runtext1[runtextpos3++], System.Globalization.CultureInfo.InvariantCulture) != '{') || (1 > runtextend2 - runtextpos3))
						{
							step = Step.Backtrack;
							break;
						}
						runtextpos3++;
						// ".+?" takes one character, and it may not be a newline.
						if (Char.ToLower(runtext1[runtextpos3 - 1], System.Globalization.CultureInfo.InvariantCulture) == '\n')
						{
							step = Step.Backtrack;
							break;
						}
						// Records how many more characters the lazy body may still take. Code 5
						// grows it by one character at a time, and a newline stops it.
						if ((i3 = runtextend2 - runtextpos3) > 0)
						{
							runtrack3[--runtrackpos3] = i3 - 1;
							runtrack3[--runtrackpos3] = runtextpos3;
							runtrack3[--runtrackpos3] = 5;
						}
						step = Step.ClosingLookbehind;
						break;

					case Step.ClosingLookbehind:
						runstack3[--runstackpos3] = runtrack.Length - runtrackpos3;
						runstack3[--runstackpos3] = lr.Crawlpos();
						runtrack3[--runtrackpos3] = 2;
						runtrack3[--runtrackpos3] = runtextpos3;
						runtrack3[--runtrackpos3] = 6;
						if ((runtextpos3 > runtextbeg2) && (Char.ToLower(runtext1[--runtextpos3], System.Globalization.CultureInfo.InvariantCulture) == '\\'))
						{
							int ix3 = runstack3[runstackpos3++];
							runtrackpos3 = runtrack.Length - runstack3[runstackpos3++];
							while (ix3 != lr.Crawlpos()) lr.Uncapture();
						}
						step = Step.Backtrack;
						break;

					// The closing is "(?=\{)|\}". The lookahead branch is tried first, so "{a{b}"
					// ends the first placeholder before the second "{" without using it up.
					case Step.ClosingAhead:
						i3 = runstack3[runstackpos3++];
						runtrackpos3 = runtrack.Length - runstack3[runstackpos3++];
						runtrack3[--runtrackpos3] = i3;
						runtrack3[--runtrackpos3] = 4;
						runtrack3[--runtrackpos3] = runtextpos3;
						runtrack3[--runtrackpos3] = 7;
						runstack3[--runstackpos3] = runtrack.Length - runtrackpos3;
						runstack3[--runstackpos3] = lr.Crawlpos();
						runtrack3[--runtrackpos3] = 2;
						runstack3[--runstackpos3] = runtextpos3;
						runtrack3[--runtrackpos3] = 1;
						// The lookahead consumes "{" only to test for it. Line 152 resets the
						// position to where the lookahead started.
						if ((runtextpos3 >= runtextend2) || (Char.ToLower(runtext1[runtextpos3++], System.Globalization.CultureInfo.InvariantCulture) != '{'))
						{
							step = Step.Backtrack;
							break;
						}
						// Code 8 puts the saved position back if this branch is undone.
						runtrack3[--runtrackpos3] = runtextpos3 = runstack3[runstackpos3++];
						runtrack3[--runtrackpos3] = 8;
						i3 = runstack3[runstackpos3++];
						runtrackpos3 = runtrack.Length - runstack3[runstackpos3++];
						runtrack3[--runtrackpos3] = i3;
						runtrack3[--runtrackpos3] = 4;
						step = Step.LoopStart;
						break;

					case Step.ClosingBrace:
						if ((runtextpos3 >= runtextend2) || (Char.ToLower(runtext1[runtextpos3++], System.Globalization.CultureInfo.InvariantCulture) != '}'))
						{
							step = Step.Backtrack;
							break;
						}
						step = Step.LoopStart;
						break;

					// A sentinel of -1 means the loop has made no iteration yet, so the first
					// LoopCheck always differs from the position.
					case Step.LoopStart:
						runstack3[--runstackpos3] = -1;
						runtrack3[--runtrackpos3] = 1;
						step = Step.LoopCheck;
						break;

					// Greedy " *" takes every space it can. Code 9 gives them back one at a time,
					// keeping at least zero.
					case Step.NextSpaces:
						j3 = runtextend2 - runtextpos3;
						i3 = j3 + 1;
						while (--i3 > 0)
						{
							if (Char.ToLower(runtext1[runtextpos3++], System.Globalization.CultureInfo.InvariantCulture) != ' ')
							{
								runtextpos3--;
								break;
							}
						}
						// A track frame is pushed only when at least one space was taken.
						if (j3 > i3)
						{
							runtrack3[--runtrackpos3] = j3 - i3 - 1;
							runtrack3[--runtrackpos3] = runtextpos3 - 1;
							runtrack3[--runtrackpos3] = 9;
						}
						step = Step.NextOpeningLookbehind;
						break;

					// These steps repeat the opening, body and closing for each further
					// placeholder joined by spaces.
					case Step.NextOpeningLookbehind:
						runstack3[--runstackpos3] = runtrack.Length - runtrackpos3;
						runstack3[--runstackpos3] = lr.Crawlpos();
						runtrack3[--runtrackpos3] = 2;
						runtrack3[--runtrackpos3] = runtextpos3;
						runtrack3[--runtrackpos3] = 10;
						if ((runtextpos3 > runtextbeg2) && (Char.ToLower(runtext1[--runtextpos3], System.Globalization.CultureInfo.InvariantCulture) == '\\'))
						{
							int px3 = runstack3[runstackpos3++];
							runtrackpos3 = runtrack.Length - runstack3[runstackpos3++];
							while (px3 != lr.Crawlpos()) lr.Uncapture();
						}
						step = Step.Backtrack;
						break;

					case Step.NextOpeningBrace:
						i3 = runstack3[runstackpos3++];
						runtrackpos3 = runtrack.Length - runstack3[runstackpos3++];
						runtrack3[--runtrackpos3] = i3;
						runtrack3[--runtrackpos3] = 4;
						if ((runtextpos3 >= runtextend2) || (Char.ToLower(runtext1[runtextpos3++], System.Globalization.CultureInfo.InvariantCulture) != '{') || (1 > runtextend2 - runtextpos3))
						{
							step = Step.Backtrack;
							break;
						}
						runtextpos3++;
						if (Char.ToLower(runtext1[runtextpos3 - 1], System.Globalization.CultureInfo.InvariantCulture) == '\n')
						{
							step = Step.Backtrack;
							break;
						}
						if ((i3 = runtextend2 - runtextpos3) > 0)
						{
							runtrack3[--runtrackpos3] = i3 - 1;
							runtrack3[--runtrackpos3] = runtextpos3;
							runtrack3[--runtrackpos3] = 11;
						}
						step = Step.NextClosingLookbehind;
						break;

					case Step.NextClosingLookbehind:
						runstack3[--runstackpos3] = runtrack.Length - runtrackpos3;
						runstack3[--runstackpos3] = lr.Crawlpos();
						runtrack3[--runtrackpos3] = 2;
						runtrack3[--runtrackpos3] = runtextpos3;
						runtrack3[--runtrackpos3] = 12;
						if ((runtextpos3 > runtextbeg2) && (Char.ToLower(runtext1[--runtextpos3], System.Globalization.CultureInfo.InvariantCulture) == '\\'))
						{
							int kx3 = runstack3[runstackpos3++];
							runtrackpos3 = runtrack.Length - runstack3[runstackpos3++];
							while (kx3 != lr.Crawlpos()) lr.Uncapture();
						}
						step = Step.Backtrack;
						break;

					case Step.NextClosingAhead:
						i3 = runstack3[runstackpos3++];
						runtrackpos3 = runtrack.Length - runstack3[runstackpos3++];
						runtrack3[--runtrackpos3] = i3;
						runtrack3[--runtrackpos3] = 4;
						runtrack3[--runtrackpos3] = runtextpos3;
						runtrack3[--runtrackpos3] = 13;
						runstack3[--runstackpos3] = runtrack.Length - runtrackpos3;
						runstack3[--runstackpos3] = lr.Crawlpos();
						runtrack3[--runtrackpos3] = 2;
						runstack3[--runstackpos3] = runtextpos3;
						runtrack3[--runtrackpos3] = 1;
						if ((runtextpos3 >= runtextend2) || (Char.ToLower(runtext1[runtextpos3++], System.Globalization.CultureInfo.InvariantCulture) != '{'))
						{
							step = Step.Backtrack;
							break;
						}
						runtrack3[--runtrackpos3] = runtextpos3 = runstack3[runstackpos3++];
						runtrack3[--runtrackpos3] = 14;
						i3 = runstack3[runstackpos3++];
						runtrackpos3 = runtrack.Length - runstack3[runstackpos3++];
						runtrack3[--runtrackpos3] = i3;
						runtrack3[--runtrackpos3] = 4;
						step = Step.LoopCheck;
						break;

					case Step.NextClosingBrace:
						if ((runtextpos3 >= runtextend2) || (Char.ToLower(runtext1[runtextpos3++], System.Globalization.CultureInfo.InvariantCulture) != '}'))
						{
							step = Step.Backtrack;
							break;
						}
						step = Step.LoopCheck;
						break;

					// An iteration that consumed nothing ends the loop. This stops "( *...)*" from
					// spinning forever on an empty match.
					case Step.LoopCheck:
						i3 = runstack3[runstackpos3++];
						runtrack3[--runtrackpos3] = i3;
						if (i3 != runtextpos3)
						{
							runtrack3[--runtrackpos3] = runtextpos3;
							runstack3[--runstackpos3] = runtextpos3;
							runtrack3[--runtrackpos3] = 15;
							// Another iteration runs only while both stacks have headroom.
							// Otherwise code 16 is pushed and control goes to Backtrack, where
							// EnsureStorage grows the arrays before NextSpaces resumes.
							if (runtrackpos3 > 144 && runstackpos3 > 108)
							{
								step = Step.NextSpaces;
								break;
							}
							runtrack3[--runtrackpos3] = 16;
							step = Step.Backtrack;
							break;
						}
						// Code 17 restores the loop marker if the capture is later undone.
						runtrack3[--runtrackpos3] = 17;
						step = Step.CaptureMatch;
						break;

					// Group 0 runs from the start position saved at the first step to the current
					// position.
					case Step.CaptureMatch:
						i3 = runstack3[runstackpos3++];
						lr.Capture(0, i3, runtextpos3);
						runtrack3[--runtrackpos3] = i3;
						runtrack3[--runtrackpos3] = 18;
						runtextpos = runtextpos3;
						return;

					// Storage must be grown before either array is reused. The local copies are
					// reloaded because EnsureStorage may replace both arrays.
					case Step.Backtrack:
						runtrackpos = runtrackpos3;
						runstackpos = runstackpos3;
						lr.EnsureStorage();
						runtrackpos3 = runtrackpos;
						runstackpos3 = runstackpos;
						runtrack3 = runtrack;
						runstack3 = runstack;
						switch (runtrack3[runtrackpos3++])
						{
							case 1:
								runstackpos3++;
								break;
							case 2:
								runstackpos3 += 2;
								break;
							case 3:
								runtextpos3 = runtrack3[runtrackpos3++];
								step = Step.OpeningBrace;
								break;
							case 4:
								{
									int cx3 = runtrack3[runtrackpos3++];
									while (cx3 != lr.Crawlpos()) lr.Uncapture();
								}
								break;
							case 5:
								runtextpos3 = runtrack3[runtrackpos3++];
								j3 = runtrack3[runtrackpos3++];
								if (Char.ToLower(runtext1[runtextpos3++], System.Globalization.CultureInfo.InvariantCulture) == '\n')
									break;
								if (j3 > 0) { runtrack3[--runtrackpos3] = j3 - 1; runtrack3[--runtrackpos3] = runtextpos3; runtrack3[--runtrackpos3] = 5; }
								step = Step.ClosingLookbehind;
								break;
							case 6:
								runtextpos3 = runtrack3[runtrackpos3++];
								step = Step.ClosingAhead;
								break;
							case 7:
								runtextpos3 = runtrack3[runtrackpos3++];
								step = Step.ClosingBrace;
								break;
							case 8:
								runstack3[--runstackpos3] = runtrack3[runtrackpos3++];
								break;
							case 9:
								runtextpos3 = runtrack3[runtrackpos3++];
								i3 = runtrack3[runtrackpos3++];
								if (i3 > 0) { runtrack3[--runtrackpos3] = i3 - 1; runtrack3[--runtrackpos3] = runtextpos3 - 1; runtrack3[--runtrackpos3] = 9; }
								step = Step.NextOpeningLookbehind;
								break;
							case 10:
								runtextpos3 = runtrack3[runtrackpos3++];
								step = Step.NextOpeningBrace;
								break;
							case 11:
								runtextpos3 = runtrack3[runtrackpos3++];
								j3 = runtrack3[runtrackpos3++];
								if (Char.ToLower(runtext1[runtextpos3++], System.Globalization.CultureInfo.InvariantCulture) == '\n')
									break;
								if (j3 > 0) { runtrack3[--runtrackpos3] = j3 - 1; runtrack3[--runtrackpos3] = runtextpos3; runtrack3[--runtrackpos3] = 11; }
								step = Step.NextClosingLookbehind;
								break;
							case 12:
								runtextpos3 = runtrack3[runtrackpos3++];
								step = Step.NextClosingAhead;
								break;
							case 13:
								runtextpos3 = runtrack3[runtrackpos3++];
								step = Step.NextClosingBrace;
								break;
							case 14:
								runstack3[--runstackpos3] = runtrack3[runtrackpos3++];
								break;
							// Backing out of a loop iteration keeps the match made so far and
							// captures it. The loop is lazy about failing and greedy about
							// continuing.
							case 15:
								runtextpos3 = runtrack3[runtrackpos3++];
								runstackpos3++;
								runtrack3[--runtrackpos3] = 17;
								step = Step.CaptureMatch;
								break;
							case 16:
								step = Step.NextSpaces;
								break;
							case 17:
								runstack3[--runstackpos3] = runtrack3[runtrackpos3++];
								break;
							case 18:
								runstack3[--runstackpos3] = runtrack3[runtrackpos3++];
								lr.Uncapture();
								break;
							// The bottom frame holds the start position. Reaching it means no
							// match from this start, and the engine then tries the next candidate.
							default:
								runtextpos3 = runtrack3[runtrackpos3++];
								runtextpos = runtextpos3;
								return;
						}
						break;
				}
			}
		}

		/// <summary>
		/// Skips ahead to the next "{", because every match begins with one. On false the position
		/// is set to the end of the text, so the search stops.
		/// </summary>
		protected override bool FindFirstChar()
		{
			String runtext1 = runtext;
			int runtextend3 = runtextend;
			int runtextpos3 = runtextpos + 0;
			while (runtextpos3 < runtextend3)
			{
				if (Char.ToLower(runtext1[runtextpos3], System.Globalization.CultureInfo.InvariantCulture) == '{')
				{
					runtextpos = runtextpos3;
					return true;
				}
				runtextpos3++;
			}
			runtextpos = runtextend3;
			return false;
		}

		protected override void InitTrackCount()
		{
			// Starting size hint for the backtrack stack. EnsureStorage grows it when needed.
			runtrackcount = 36;
		}
	}

	internal class PlaceholderRegexFactory84 : RegexRunnerFactory
	{
		protected override RegexRunner CreateInstance()
		{
			return new PlaceholderRegexRunner84();
		}
	}

	public class PlaceholderRegex : Regex
	{
		public PlaceholderRegex()
		{
			// A placeholder is "{...}" or "{..." that runs into the next "{". Braces preceded by a
			// backslash count as neither an opening nor a closing, and further placeholders may
			// follow after spaces.
			pattern = "(?<!\\\\)\\{.+?(?<!\\\\)((?=\\{)|\\})( *(?<!\\\\)\\{.+?(?<!\\\\)((?=\\{)|\\}))*";
			// With ExplicitCapture the parentheses capture nothing, so only group 0 exists, which
			// matches capsize 1.
			roptions = (RegexOptions.CultureInvariant | RegexOptions.ExplicitCapture | RegexOptions.IgnoreCase);
			factory = new PlaceholderRegexFactory84();
			capsize = 1;
			InitializeReferences();
		}
	}
}
