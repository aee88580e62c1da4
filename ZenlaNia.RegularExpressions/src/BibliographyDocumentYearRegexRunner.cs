/*
 * Matches four-character years that begin with 19 or 20. FindFirstChar moves runtextpos to the
 * next candidate character, and Go then tries "19" and, after backtracking, "20". Each prefix must
 * be followed by two characters that pass the DigitClass test, and Go records captures for group 1
 * and group 0.
 */
using System.Text.RegularExpressions;

namespace ZenlaNia.RegularExpressions {
	internal class BibliographyDocumentYearRegexRunner : RegexRunner {
		private const string DigitClass = "\0\0\u0001\t";
		private const string FirstCharClass = "\0\u0002\013";

		protected override void Go() {
			string text = runtext;
			int end = runtextend;
			int pos = runtextpos;
			int[] track = runtrack;
			int trackPos = runtrackpos;
			int[] stack = runstack;
			int stackPos = runstackpos;
			// Seeds the backtrack log, which is read from the top down: code 2 with a position
			// restarts there with "20", code 1 drops a pushed start, and code 0 with a position
			// ends without a match.
			track[--trackPos] = pos;
			track[--trackPos] = 0;
			stack[--stackPos] = pos;
			track[--trackPos] = 1;
			stack[--stackPos] = pos;
			track[--trackPos] = 1;
			track[--trackPos] = pos;
			track[--trackPos] = 2;

			bool nineteenHundreds = true;
			while (true) {
				char centuryFirst = nineteenHundreds ? '1' : '2';
				char centurySecond = nineteenHundreds ? '9' : '0';
				if (2 <= end - pos && text[pos] == centuryFirst && text[pos + 1] == centurySecond) {
					pos += 2;
					int start = stack[stackPos++];
					Capture(1, start, pos);
					track[--trackPos] = start;
					track[--trackPos] = 3;
					// A failed test leaves pos advanced, but every retry path reloads pos from the
					// track array.
					if (pos < end && CharInClass(text[pos++], DigitClass) && pos < end && CharInClass(text[pos++], DigitClass)) {
						start = stack[stackPos++];
						Capture(0, start, pos);
						track[--trackPos] = start;
						track[--trackPos] = 3;
						runtextpos = pos;
						return;
					}
				}

				while (true) {
					runtrackpos = trackPos;
					runstackpos = stackPos;
					// EnsureStorage can replace runtrack and runstack, so the locals are reloaded
					// from the fields.
					EnsureStorage();
					trackPos = runtrackpos;
					stackPos = runstackpos;
					track = runtrack;
					stack = runstack;
					int operation = track[trackPos++];
					if (operation == 1) {
						stackPos++;
						continue;
					}
					if (operation == 3) {
						stack[--stackPos] = track[trackPos++];
						Uncapture();
						continue;
					}
					pos = track[trackPos++];
					if (operation == 2) {
						break;
					}
					runtextpos = pos;
					return;
				}
				nineteenHundreds = false;
			}
		}
		protected override bool FindFirstChar() {
			int pos = runtextpos;
			string text = runtext;
			int remaining = runtextend - pos;
			if (remaining > 0) {
				bool found;
				while (true) {
					remaining--;
					if (CharInClass(text[pos++], FirstCharClass)) {
						// Steps back over the post-increment so runtextpos lands on the matching
						// character itself.
						pos--;
						found = true;
						break;
					}
					if (remaining <= 0) {
						found = false;
						break;
					}
				}
				runtextpos = pos;
				return found;
			}
			return false;
		}
		protected override void InitTrackCount() {
			runtrackcount = 7;
		}
	}
}
