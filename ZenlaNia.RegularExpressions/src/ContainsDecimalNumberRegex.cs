/*
 * Matches an optionally negative number with an optional decimal part by hard-coding the steps of
 * the shown pattern as a state machine. ContainsDecimalNumberRegex fills the Regex fields, and its
 * factory hands out runners. In each runner, FindFirstChar picks a start position and Go walks the
 * steps from there, pushing undo codes on track and saved positions on stack. The capture numbers
 * Go writes (1 Minus, 2 Number, 3 DecimalPlaces, 0 whole match) must agree with capnames.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;

namespace ZenlaNia.RegularExpressions
{
    /// <summary>
    /// Both arrays grow downward, since every push pre-decrements its index. Each track entry is a
    /// numeric code placed above the operands that code needs, so a pop reads the code first and
    /// then its operands.
    /// </summary>
    internal class ContainsDecimalNumberRegexRunner : RegexRunner
    {
        private const int StepStart = 0;
        private const int StepMinus = 1;
        private const int StepMinusCaptured = 2;
        private const int StepNumber = 3;
        private const int StepNumberCaptured = 4;
        private const int StepDecimal = 5;
        private const int StepDecimalCaptured = 6;
        private const int StepLoopCheck = 7;
        private const int StepFinish = 8;
        private const int StepBacktrack = 9;

        protected override void Go()
        {
            string text = runtext;
            int textBegin = runtextbeg;
            int textEnd = runtextend;
            int pos = runtextpos;
            int[] track = runtrack;
            int trackPos = runtrackpos;
            int[] stack = runstack;
            int stackPos = runstackpos;
            int remaining;
            int count;
            int start;
            int step = StepStart;

            while (true)
            {
                switch (step)
                {
                    case StepStart:
                        // Pushes pos under code 0, which lands in the default branch of the
                        // backtrack switch. Once every alternative is exhausted, Go returns there
                        // without capturing group 0, so this start yields no match.
                        track[--trackPos] = pos;
                        track[--trackPos] = 0;
                        // The match start stays on stack until StepFinish pops it for Capture(0),
                        // and code 1 discards it if the attempt unwinds.
                        stack[--stackPos] = pos;
                        track[--trackPos] = 1;
                        // Code 2 with pos records the second alternative. If the boundary test
                        // fails here or anything later fails, backtracking restores pos and
                        // retries through StepMinus.
                        track[--trackPos] = pos;
                        track[--trackPos] = 2;
                        step = IsBoundary(pos, textBegin, textEnd) ? StepNumber : StepBacktrack;
                        break;

                    case StepMinus:
                        stack[--stackPos] = pos;
                        track[--trackPos] = 1;
                        // A literal minus is required. On failure the two code 1 entries drop both
                        // saved starts, and code 0 ends the attempt.
                        if (pos >= textEnd || text[pos++] != '-')
                        {
                            step = StepBacktrack;
                            break;
                        }
                        // Greedy run after the minus. Count starts at remaining + 1 and drops once
                        // per test, so after the loop remaining - count is the number of
                        // characters taken. With remaining 5 and two matching characters, count
                        // ends at 3 and the entry pushed below is 1 with pos - 1.
                        remaining = textEnd - pos;
                        count = remaining + 1;
                        while (--count > 0)
                        {
                            if (!CharInClass(text[pos++], "\0\0\u0001\f"))
                            {
                                pos--;
                                break;
                            }
                        }
                        // Nothing is pushed when no character was taken. Each code 3 pop hands
                        // back one character and re-pushes itself while its counter stays above
                        // zero.
                        if (remaining > count)
                        {
                            track[--trackPos] = remaining - count - 1;
                            track[--trackPos] = pos - 1;
                            track[--trackPos] = 3;
                        }
                        step = StepMinusCaptured;
                        break;

                    case StepMinusCaptured:
                        start = stack[stackPos++];
                        // Code 4 with start lets backtracking call Uncapture and put start back on
                        // stack for the step before to reuse.
                        Capture(1, start, pos);
                        track[--trackPos] = start;
                        track[--trackPos] = 4;
                        step = StepNumber;
                        break;

                    case StepNumber:
                        stack[--stackPos] = pos;
                        track[--trackPos] = 1;
                        // The first character of the Number run is mandatory and lies outside the
                        // give-back counter, so backtracking through code 5 never shrinks the run
                        // below one character.
                        if (1 > textEnd - pos || !CharInClass(text[pos++], "\0\0\u0001\t"))
                        {
                            step = StepBacktrack;
                            break;
                        }
                        remaining = textEnd - pos;
                        count = remaining + 1;
                        while (--count > 0)
                        {
                            if (!CharInClass(text[pos++], "\0\0\u0001\t"))
                            {
                                pos--;
                                break;
                            }
                        }
                        if (remaining > count)
                        {
                            track[--trackPos] = remaining - count - 1;
                            track[--trackPos] = pos - 1;
                            track[--trackPos] = 5;
                        }
                        step = StepNumberCaptured;
                        break;

                    case StepNumberCaptured:
                        start = stack[stackPos++];
                        Capture(2, start, pos);
                        track[--trackPos] = start;
                        track[--trackPos] = 4;
                        // Sets up a loop marker for the optional decimal part, holding start -1
                        // and iteration count 0; code 6 drops the pair on backtrack.
                        stack[--stackPos] = -1;
                        stack[--stackPos] = 0;
                        track[--trackPos] = 6;
                        step = StepLoopCheck;
                        break;

                    case StepDecimal:
                        // The separator is consumed before the DecimalPlaces start is saved, so
                        // group 3 excludes it. A failing separator or a missing first character
                        // unwinds to code 8, which finishes without the decimal part.
                        if (pos >= textEnd || !CharInClass(text[pos++], "\0\u0004\0,-./"))
                        {
                            step = StepBacktrack;
                            break;
                        }
                        stack[--stackPos] = pos;
                        track[--trackPos] = 1;
                        if (1 > textEnd - pos || !CharInClass(text[pos++], "\0\0\u0001\t"))
                        {
                            step = StepBacktrack;
                            break;
                        }
                        remaining = textEnd - pos;
                        count = remaining + 1;
                        while (--count > 0)
                        {
                            if (!CharInClass(text[pos++], "\0\0\u0001\t"))
                            {
                                pos--;
                                break;
                            }
                        }
                        if (remaining > count)
                        {
                            track[--trackPos] = remaining - count - 1;
                            track[--trackPos] = pos - 1;
                            track[--trackPos] = 7;
                        }
                        step = StepDecimalCaptured;
                        break;

                    case StepDecimalCaptured:
                        start = stack[stackPos++];
                        Capture(3, start, pos);
                        track[--trackPos] = start;
                        track[--trackPos] = 4;
                        step = StepLoopCheck;
                        break;

                    case StepLoopCheck:
                        count = stack[stackPos++];
                        start = stack[stackPos++];
                        track[--trackPos] = start;
                        // The body runs only while count is below 1, so the optional part gets at
                        // most one pass, and start != pos stops a pass that consumed nothing. For
                        // 3,25 the first visit has count 0 and start -1 and enters, while the
                        // second has count 1 and goes to StepFinish.
                        if ((start != pos || count < 0) && count < 1)
                        {
                            stack[--stackPos] = pos;
                            stack[--stackPos] = count + 1;
                            track[--trackPos] = 8;
                            // Continues only while track and stack positions stay above these
                            // limits. Otherwise code 9 is pushed, so the backtrack branch calls
                            // EnsureStorage and then resumes at StepDecimal.
                            if (trackPos > 68 && stackPos > 51)
                            {
                                step = StepDecimal;
                                break;
                            }
                            track[--trackPos] = 9;
                            step = StepBacktrack;
                            break;
                        }
                        track[--trackPos] = count;
                        track[--trackPos] = 10;
                        step = StepFinish;
                        break;

                    case StepFinish:
                        start = stack[stackPos++];
                        Capture(0, start, pos);
                        track[--trackPos] = start;
                        track[--trackPos] = 4;
                        // runtextpos becomes the match end, and returning with group 0 captured is
                        // what tells a success apart from the code 0 exit.
                        runtextpos = pos;
                        return;

                    case StepBacktrack:
                        // EnsureStorage may replace runtrack and runstack, so the indexes are
                        // written back first, and arrays and indexes are reloaded afterwards.
                        runtrackpos = trackPos;
                        runstackpos = stackPos;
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
                                pos = track[trackPos++];
                                step = StepMinus;
                                break;
                            case 3:
                                pos = track[trackPos++];
                                count = track[trackPos++];
                                if (count > 0)
                                {
                                    track[--trackPos] = count - 1;
                                    track[--trackPos] = pos - 1;
                                    track[--trackPos] = 3;
                                }
                                step = StepMinusCaptured;
                                break;
                            case 4:
                                stack[--stackPos] = track[trackPos++];
                                Uncapture();
                                break;
                            case 5:
                                pos = track[trackPos++];
                                count = track[trackPos++];
                                if (count > 0)
                                {
                                    track[--trackPos] = count - 1;
                                    track[--trackPos] = pos - 1;
                                    track[--trackPos] = 5;
                                }
                                step = StepNumberCaptured;
                                break;
                            case 6:
                                stackPos += 2;
                                break;
                            case 7:
                                pos = track[trackPos++];
                                count = track[trackPos++];
                                if (count > 0)
                                {
                                    track[--trackPos] = count - 1;
                                    track[--trackPos] = pos - 1;
                                    track[--trackPos] = 7;
                                }
                                step = StepDecimalCaptured;
                                break;
                            // Skips the optional decimal part. Count is the stored count+1 minus
                            // 1, so on a first pass it is 0, pos returns to where the loop was
                            // entered and the match finishes there. For 3. this gives Number 3
                            // without the dot.
                            case 8:
                                count = stack[stackPos++] - 1;
                                if (count >= 0)
                                {
                                    pos = stack[stackPos++];
                                    track[--trackPos] = count;
                                    track[--trackPos] = 10;
                                    step = StepFinish;
                                }
                                else
                                {
                                    stack[stackPos] = track[trackPos++];
                                    stack[--stackPos] = count;
                                }
                                break;
                            case 9:
                                step = StepDecimal;
                                break;
                            case 10:
                                count = track[trackPos++];
                                stack[--stackPos] = track[trackPos++];
                                stack[--stackPos] = count;
                                break;
                            // Code 0, the bottom entry from StepStart, exits with pos reset to the
                            // attempt's start and nothing captured for group 0.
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
        /// Scans forward to the first character in its class and leaves runtextpos there for Go. If
        /// none is found, runtextpos ends at runtextend and false is returned, and an empty span
        /// returns false without moving.
        /// </summary>
        protected override bool FindFirstChar()
        {
            int pos = runtextpos;
            string text = runtext;
            int remaining = runtextend - pos;
            if (remaining > 0)
            {
                bool found = false;
                while (remaining > 0)
                {
                    remaining--;
                    if (RegexRunner.CharInClass(text[pos++], "\0\u0002\u0001-.\t"))
                    {
                        pos--;
                        found = true;
                        break;
                    }
                }

                runtextpos = pos;
                return found;
            }

            return false;
        }

        protected override void InitTrackCount() { runtrackcount = 17; }
    }

    /// <summary>
    /// Regex calls CreateInstance whenever it needs a runner, so every runner for this pattern is a
    /// ContainsDecimalNumberRegexRunner.
    /// </summary>
    internal class ContainsDecimalNumberRegexFactory : RegexRunnerFactory
    {
        protected override RegexRunner CreateInstance() { return new ContainsDecimalNumberRegexRunner(); }
    }

    public class ContainsDecimalNumberRegex : Regex
    {
        /// <summary>
        /// The protected Regex fields are set directly, without passing the pattern to the base
        /// constructor. The runner's Go executes its own hard-coded steps rather than this string,
        /// so changing one without the other makes them disagree.
        /// </summary>
        public ContainsDecimalNumberRegex()
        {
            pattern = @"(?:\b | (?<Minus>-\p{Zs}*))
(?<Number>\d+)
(?:(?:,|\.)(?<DecimalPlaces>\d+))?";
            roptions = RegexOptions.IgnorePatternWhitespace | RegexOptions.CultureInvariant;
            factory = new ContainsDecimalNumberRegexFactory();
            // capnames maps each group name to the number Go passes to Capture, and capslist lists
            // the names by that number. capsize 4 covers groups 0 to 3.
            capnames = new Hashtable();
            capnames.Add("DecimalPlaces", 3);
            capnames.Add("0", 0);
            capnames.Add("Number", 2);
            capnames.Add("Minus", 1);
            capslist = new String[] {
                    "0",
                    "Minus",
                    "Number",
                    "DecimalPlaces"
                    };
            capsize = 4;
            InitializeReferences();
        }
    }
}
