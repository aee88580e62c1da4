/*
 * Matches the constructor's pattern case-insensitively by subclassing the Regex runtime types
 * directly. The Regex supplies a factory that creates runners. Each runner first uses
 * FindFirstChar to skip to a candidate "public", then Go matches the five words with spacing
 * between them and records group 0.
 */
using System;
using System.Globalization;
using System.Reflection.Emit;
using System.Text.RegularExpressions;

namespace ZenlaNia.RegularExpressions
{
    public class TemplateMacroRegex : Regex
    {
        public TemplateMacroRegex()
        {
            pattern    =    "public\\s+class\\s+TemplateMacro\\s+:\\s+ITemplateMacro";
            roptions   =    RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.CultureInvariant;
            factory    =    new TemplateMacroRegexFactory();
            // Only group 0, the whole match, is captured, which fits the single Capture call in
            // Go.
            capsize    =    1;
            InitializeReferences();
        }
    }

    internal class TemplateMacroRegexFactory : RegexRunnerFactory
    {
		protected override RegexRunner CreateInstance()
		{
			return new TemplateMacroRegexRunner();
		}
	}

    internal class TemplateMacroRegexRunner : RegexRunner
	{
        private const string SpaceClass = "\0\0\u0001d";

        private static readonly string[] Words = { "public", "class", "templatemacro", ":", "itemplatemacro" };

		protected override void Go()
        {
            int start = runtextpos;
            int end = MatchWord(0, start);
            if (end >= 0)
            {
                // On success the match spans start to end, and the scan resumes at end.
                Capture(0, start, end);
                runtextpos = end;
            }
            else
            {
                runtextpos = start;
            }
		}

        // Matches the word at the given index and, greedily with backtracking, the whitespace after it
        private int MatchWord(int index, int position)
        {
            string word = Words[index];
            if (runtextend - position < word.Length)
                return -1;

            for (int k = 0; k < word.Length; k++)
            {
                // The text is lowercased before comparing, so the entries in Words must stay
                // lowercase; for example, "Public" matches "public".
                if (char.ToLower(runtext[position + k], CultureInfo.InvariantCulture) != word[k])
                    return -1;
            }
            position += word.Length;

            // The last word needs no spacing after it, so the match ends right after it.
            if (index == Words.Length - 1)
                return position;

            int spaceEnd = position;
            while (spaceEnd < runtextend && CharInClass(char.ToLower(runtext[spaceEnd], CultureInfo.InvariantCulture), SpaceClass))
                spaceEnd++;

            // The longest run of spacing is tried first and then shortened, keeping \s+ greedy.
            // The loop stops before position, so at least one spacing character is required.
            for (int next = spaceEnd; next > position; next--)
            {
                int result = MatchWord(index + 1, next);
                if (result >= 0)
                    return result;
            }
            return -1;
        }

        protected override bool FindFirstChar()
        {
            const string prefix = "public";
            // Looks first at where the 'c' of a "public" starting at runtextpos would sit.
            int position = runtextpos + 5;

            while (position < runtextend)
            {
                char current = char.ToLower(runtext[position], CultureInfo.InvariantCulture);
                if (current != 'c')
                {
                    position += GetShift(current);
                    continue;
                }

                int start = position - 5;
                int k = 4;
                // After a 'c', the five characters before it are compared right to left against
                // "publi".
                while (k >= 0 && char.ToLower(runtext[start + k], CultureInfo.InvariantCulture) == prefix[k])
                    k--;

                if (k < 0)
                {
                    runtextpos = start;
                    return true;
                }
                position += 1;
            }

            // With no candidate left, runtextpos is set to the end.
            runtextpos = runtextend;
            return false;
		}

        private static int GetShift(char current)
        {
            // Each shift is the distance from the letter's place in "public" to the final 'c'. For
            // example, 'b' is at index 2, so a shift of 3 lines it up. Letters not in the prefix
            // skip all six.
            switch (current)
            {
                case 'b':
                    return 3;
                case 'i':
                    return 1;
                case 'l':
                    return 2;
                case 'p':
                    return 5;
                case 'u':
                    return 4;
                default:
                    return 6;
            }
        }

        protected override void InitTrackCount()
        {
            runtrackcount = 7;
        }

		public TemplateMacroRegexRunner()
        {
		}
	}
}
