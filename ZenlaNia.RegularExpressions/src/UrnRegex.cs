/*
 * Finds URNs in text. The match must be at the start of the text or right after whitespace, and it
 * captures the Protocol, URN, NID and NSS groups. UrnRegex stores the pattern, options and group
 * tables, and hands the engine a UrnRegexFactory, which creates UrnRegexRunner instances. For each
 * attempt the runner's FindFirstChar jumps to the next case-insensitive "urn", then Go matches
 * there. Go drives its matching with runtrack and runstack. Each step pushes a code onto runtrack,
 * and the Backtrack step later pops that code to undo the step or retry it with a shorter run.
 */
namespace ZenlaNia.RegularExpressions {
    using System;
    using System.Collections;
    using System.Text.RegularExpressions;
    using System.Globalization;
    
    
    /// <summary>
    /// This is the class returned by the factory.
    /// </summary>
    internal class UrnRegexRunner : RegexRunner {
        
        /// <summary>
        /// States of the loop in Go. Each one marks where matching resumes, either by moving
        /// forward or because a popped backtrack code redirects to it.
        /// </summary>
        private enum GoStep {
            /// <summary>
            /// The whitespace alternative of the lookbehind, scanned right to left from the
            /// candidate start.
            /// </summary>
            LeadingSpaces,
            /// <summary>
            /// The lookbehind has passed. Next come "urn:" and the greedy NID run.
            /// </summary>
            AfterLookbehind,
            /// <summary>
            /// The NID length is now fixed. Next come ':' and the greedy NSS run.
            /// </summary>
            AfterNid,
            /// <summary>
            /// Records the last three captures and reports success.
            /// </summary>
            AfterNss,
            /// <summary>
            /// Pops the top track code and acts on it.
            /// </summary>
            Backtrack
        }
        
        /// <summary>
        /// The match method.
        /// </summary>
        protected override void Go() {
            string text = runtext;
            int textBegin = runtextbeg;
            int textEnd = runtextend;
            int pos = runtextpos;
            int[] track = runtrack;
            int trackPos = runtrackpos;
            int[] stack = runstack;
            int stackPos = runstackpos;
            int limit;
            int count;
            int saved;
            // Bottom entry: code 0 with the start position. It is reached only after every
            // alternative has failed. The default case then restores runtextpos and returns with
            // nothing captured.
            track[--trackPos] = pos;
            track[--trackPos] = 0;
            // Start of group 0. Code 1 pops this stack entry again if backtracking passes it.
            stack[--stackPos] = pos;
            track[--trackPos] = 1;
            stack[--stackPos] = pos;
            track[--trackPos] = 1;
            // Saves the track depth, measured from the end of runtrack, and the capture count for
            // the lookbehind. Code 2 pops both.
            stack[--stackPos] = (runtrack.Length - trackPos);
            stack[--stackPos] = Crawlpos();
            track[--trackPos] = 2;
            // Saves the candidate start, because the lookbehind reads leftward but must not move
            // the match position.
            stack[--stackPos] = pos;
            track[--trackPos] = 1;
            // Code 3 with pos. Backtracking into it restarts the lookbehind at the same position,
            // this time on the whitespace branch.
            track[--trackPos] = pos;
            track[--trackPos] = 3;
            // The ^ branch holds only when pos equals textBegin, so control goes straight on.
            // Otherwise ^ fails, and the first Backtrack pops code 3 and moves to LeadingSpaces.
            GoStep step = (pos > textBegin) ? GoStep.Backtrack : GoStep.AfterLookbehind;
            while (true) {
                switch (step) {
                    case GoStep.LeadingSpaces:
                        step = GoStep.Backtrack;
                        // \s+ needs at least one character to the left.
                        if ((1 > (pos - textBegin))) {
                            break;
                        }
                        // Steps left before testing, because the lookbehind reads right to left.
                        pos = (pos - 1);
                        if ((CharInClass(char.ToLower(text[pos], CultureInfo.InvariantCulture), "\0\0\u0001d") == false)) {
                            break;
                        }
                        // Greedy leftward run. Example: text "a   urn:x:y" starts at index 4.
                        // Index 3 matches, limit is 3, and indexes 2 and 1 match before 'a' stops
                        // the loop, so count ends at 1 and two extra spaces were taken.
                        limit = (pos - textBegin);
                        count = (limit + 1);
                        while ((--count > 0)) {
                            pos = (pos - 1);
                            if ((CharInClass(char.ToLower(text[pos], CultureInfo.InvariantCulture), "\0\0\u0001d") == false)) {
                                pos = (pos + 1);
                                break;
                            }
                        }
                        // Code 4 records how many extra characters can be given back. Each retry
                        // moves pos one character to the right.
                        if ((limit > count)) {
                            track[--trackPos] = ((limit - count) - 1);
                            track[--trackPos] = (pos + 1);
                            track[--trackPos] = 4;
                        }
                        step = GoStep.AfterLookbehind;
                        break;
                    case GoStep.AfterLookbehind:
                        // Restores pos to the candidate start. Code 5 pushes it back onto the
                        // stack if backtracking passes this point.
                        track[--trackPos] = (pos = stack[stackPos++]);
                        track[--trackPos] = 5;
                        saved = stack[stackPos++];
                        // Cuts runtrack back to the saved depth. This drops every entry pushed
                        // inside the lookbehind, including code 3, so once the lookbehind passes
                        // it is never re-entered.
                        trackPos = (runtrack.Length - stack[stackPos++]);
                        // Code 6 uncaptures back to this count.
                        track[--trackPos] = saved;
                        track[--trackPos] = 6;
                        step = GoStep.Backtrack;
                        // Needs three characters that lowercase to "urn".
                        if ((3 > (textEnd - pos))
                            || (char.ToLower(text[pos], CultureInfo.InvariantCulture) != 'u')
                            || (char.ToLower(text[(pos + 1)], CultureInfo.InvariantCulture) != 'r')
                            || (char.ToLower(text[(pos + 2)], CultureInfo.InvariantCulture) != 'n')) {
                            break;
                        }
                        pos = (pos + 3);
                        saved = stack[stackPos++];
                        // Protocol capture. Code 7 puts the group start back on the stack and
                        // uncaptures.
                        Capture(1, saved, pos);
                        track[--trackPos] = saved;
                        track[--trackPos] = 7;
                        // pos++ inside the test consumes the ':'.
                        if ((pos >= textEnd)
                            || (char.ToLower(text[pos++], CultureInfo.InvariantCulture) != ':')) {
                            break;
                        }
                        // Starts of URN and NID, each undone by code 1.
                        stack[--stackPos] = pos;
                        track[--trackPos] = 1;
                        stack[--stackPos] = pos;
                        track[--trackPos] = 1;
                        // The first NID character must match. At least one more character must
                        // remain, because the second part needs one to 31 characters.
                        if ((pos >= textEnd)
                            || (CharInClass(char.ToLower(text[pos++], CultureInfo.InvariantCulture), "\0\u0004\00:a{") == false)
                            || (1 > (textEnd - pos))) {
                            break;
                        }
                        // That second character is mandatory. Only up to 30 optional ones follow,
                        // so NID is 2 to 32 characters long.
                        pos = (pos + 1);
                        if ((CharInClass(char.ToLower(text[(pos - 1)], CultureInfo.InvariantCulture), "\0\u0006\0-.0;a{") == false)) {
                            break;
                        }
                        // Example: with 50 characters left the limit is 30; with 5 left it is 5.
                        limit = (textEnd - pos);
                        if (((textEnd - pos) >= 30)) {
                            limit = 30;
                        }
                        count = (limit + 1);
                        // pos++ has already passed a failing character, so pos steps back onto it.
                        while ((--count > 0)) {
                            if ((CharInClass(char.ToLower(text[pos++], CultureInfo.InvariantCulture), "\0\u0006\0-.0;a{") == false)) {
                                pos = (pos - 1);
                                break;
                            }
                        }
                        // Code 8 saves the remaining give-backs and the position one character
                        // shorter. For "urn:isbn:123" the NID class accepts ':', so NID first
                        // takes "isbn:123". AfterNid then finds no ':', and code 8 shortens NID
                        // one character at a time until it is "isbn".
                        if ((limit > count)) {
                            track[--trackPos] = ((limit - count) - 1);
                            track[--trackPos] = (pos - 1);
                            track[--trackPos] = 8;
                        }
                        step = GoStep.AfterNid;
                        break;
                    case GoStep.AfterNid:
                        // Pops the NID start pushed in AfterLookbehind.
                        saved = stack[stackPos++];
                        Capture(3, saved, pos);
                        track[--trackPos] = saved;
                        track[--trackPos] = 7;
                        step = GoStep.Backtrack;
                        if ((pos >= textEnd)
                            || (char.ToLower(text[pos++], CultureInfo.InvariantCulture) != ':')) {
                            break;
                        }
                        // Start of NSS.
                        stack[--stackPos] = pos;
                        track[--trackPos] = 1;
                        // NSS uses +, so at least one character is required.
                        if ((1 > (textEnd - pos))) {
                            break;
                        }
                        pos = (pos + 1);
                        if ((CharInClass(char.ToLower(text[(pos - 1)], CultureInfo.InvariantCulture), "\0\u0010\0!\"$&'/0<=>@A_`a{") == false)) {
                            break;
                        }
                        // NSS has no upper bound, so the greedy run may reach textEnd.
                        limit = (textEnd - pos);
                        count = (limit + 1);
                        while ((--count > 0)) {
                            if ((CharInClass(char.ToLower(text[pos++], CultureInfo.InvariantCulture), "\0\u0010\0!\"$&'/0<=>@A_`a{") == false)) {
                                pos = (pos - 1);
                                break;
                            }
                        }
                        // Code 9 gives back NSS characters one at a time, as code 8 does for NID.
                        if ((limit > count)) {
                            track[--trackPos] = ((limit - count) - 1);
                            track[--trackPos] = (pos - 1);
                            track[--trackPos] = 9;
                        }
                        step = GoStep.AfterNss;
                        break;
                    case GoStep.AfterNss:
                        // Stack entries come off in reverse push order: NSS, then URN, then group
                        // 0.
                        saved = stack[stackPos++];
                        Capture(4, saved, pos);
                        track[--trackPos] = saved;
                        track[--trackPos] = 7;
                        saved = stack[stackPos++];
                        Capture(2, saved, pos);
                        track[--trackPos] = saved;
                        track[--trackPos] = 7;
                        saved = stack[stackPos++];
                        Capture(0, saved, pos);
                        track[--trackPos] = saved;
                        track[--trackPos] = 7;
                        // runtextpos becomes the end of the match.
                        runtextpos = pos;
                        return;
                    case GoStep.Backtrack:
                        // Writes the locals back before EnsureStorage, which may replace runtrack
                        // or runstack. Both arrays and positions are reread afterwards.
                        runtrackpos = trackPos;
                        runstackpos = stackPos;
                        EnsureStorage();
                        trackPos = runtrackpos;
                        stackPos = runstackpos;
                        track = runtrack;
                        stack = runstack;
                        // Codes 1 and 2 drop one or two stack entries. Codes 5 and 7 push saved
                        // values back, and code 7 also uncaptures. Codes 3, 4, 8 and 9 restore a
                        // position and re-enter matching.
                        switch (track[trackPos++]) {
                            case 1:
                                stackPos++;
                                break;
                            case 2:
                                stackPos = (stackPos + 2);
                                break;
                            case 3:
                                pos = track[trackPos++];
                                step = GoStep.LeadingSpaces;
                                break;
                            case 4:
                                // Shorter runs are re-queued while count stays above zero.
                                pos = track[trackPos++];
                                count = track[trackPos++];
                                if ((count > 0)) {
                                    track[--trackPos] = (count - 1);
                                    track[--trackPos] = (pos + 1);
                                    track[--trackPos] = 4;
                                }
                                step = GoStep.AfterLookbehind;
                                break;
                            case 5:
                                stack[--stackPos] = track[trackPos++];
                                break;
                            case 6:
                                saved = track[trackPos++];
                                // Undoes every capture made after the saved count.
                                while ((saved != Crawlpos())) {
                                    Uncapture();
                                }
                                break;
                            case 7:
                                stack[--stackPos] = track[trackPos++];
                                Uncapture();
                                break;
                            case 8:
                                pos = track[trackPos++];
                                count = track[trackPos++];
                                if ((count > 0)) {
                                    track[--trackPos] = (count - 1);
                                    track[--trackPos] = (pos - 1);
                                    track[--trackPos] = 8;
                                }
                                step = GoStep.AfterNid;
                                break;
                            case 9:
                                pos = track[trackPos++];
                                count = track[trackPos++];
                                if ((count > 0)) {
                                    track[--trackPos] = (count - 1);
                                    track[--trackPos] = (pos - 1);
                                    track[--trackPos] = 9;
                                }
                                step = GoStep.AfterNss;
                                break;
                            default:
                                // Code 0: no way remains to match at this start.
                                runtextpos = track[trackPos++];
                                return;
                        }
                        break;
                }
            }
        }
        
        /// <summary>
        /// The optimized starting-character search routine.
        /// </summary>
        protected override bool FindFirstChar() {
            string text = runtext;
            int textEnd = runtextend;
            int shift;
            // Tests the third character of a possible "urn" first and skips ahead based on it.
            // Example: in "xurn" from 0, index 2 is 'r', shift 1; index 3 is 'n' with "ur" before
            // it, so runtextpos is 1.
            for (int startingPos = (runtextpos + 2); (startingPos < textEnd); startingPos = (shift + startingPos)) {
                switch (char.ToLower(text[startingPos], CultureInfo.InvariantCulture)) {
                    // An 'n' is a hit only when "ur" precedes it. Otherwise the search moves one
                    // place.
                    case 'n':
                        if ((char.ToLower(text[(startingPos - 1)], CultureInfo.InvariantCulture) != 'r')
                            || (char.ToLower(text[(startingPos - 2)], CultureInfo.InvariantCulture) != 'u')) {
                            shift = 1;
                            break;
                        }
                        runtextpos = (startingPos - 2);
                        return true;
                    // This 'r' may be the middle letter, so the next character may be 'n'.
                    case 'r':
                        shift = 1;
                        break;
                    // This 'u' may start "urn", whose 'n' would be two characters ahead.
                    case 'u':
                        shift = 2;
                        break;
                    // Any other character can't belong to an "urn" that ends at or after it, so
                    // the search skips three.
                    default:
                        shift = 3;
                        break;
                }
            }
            // No candidate found: the position is set to the end of the text.
            runtextpos = runtextend;
            return false;
        }
        
        /// <summary>
        /// Set up the automaton's tracking variables.
        /// </summary>
        protected override void InitTrackCount() {
            // Initial backtrack size. EnsureStorage in Go grows the arrays when more is needed.
            runtrackcount = 20;
        }
    }
    
    /// <summary>
    /// This is the RegexRunnerFactory returned by UrnRegex().Factory
    /// </summary>
    internal class UrnRegexFactory : RegexRunnerFactory {
        
        /// <summary>
        /// Each runner holds its own state for a match.
        /// </summary>
        protected override RegexRunner CreateInstance() {
            return new UrnRegexRunner();
        }
    }
    
    public class UrnRegex : Regex {
        
        public UrnRegex() {
            // The unnamed group (^|\s+) is not numbered, because the options include
            // ExplicitCapture.
            pattern = "(?<Protocol>(?<=(^|\\s+))urn):(?<URN>(?<NID>[a-z0-9][:a-z0-9-]{1,31}" +
                "):(?<NSS>[a-z0-9%\\(\\)+,-.:=@;\\$_!*\']+))";
            // IgnoreCase together with CultureInvariant is why the runner lowercases every
            // character with the invariant culture.
            roptions = ((RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture) 
                        | RegexOptions.CultureInvariant);
            factory = new UrnRegexFactory();
            // Maps names to group numbers. NID is 3 and NSS is 4, matching the Capture calls in
            // Go.
            capnames = new Hashtable();
            capnames.Add("0", 0);
            capnames.Add("Protocol", 1);
            capnames.Add("URN", 2);
            capnames.Add("NSS", 4);
            capnames.Add("NID", 3);
            // Each index in capslist equals the group number.
            capslist = new String[] {
                    "0",
                    "Protocol",
                    "URN",
                    "NID",
                    "NSS"};
            // Groups 0 to 4.
            capsize = 5;
            InitializeReferences();
        }
    }
}
