namespace ZenlaNia.RegularExpressions {
    using System;
    using System.Collections;
    using System.Text.RegularExpressions;
    using System.Globalization;
    
    
    /// <summary>
    /// This is the class returned by the factory.
    /// </summary>
    internal class UrnRegexRunner107 : RegexRunner {
        
        private enum GoStep {
            LeadingSpaces,
            AfterLookbehind,
            AfterNid,
            AfterNss,
            Backtrack
        }
        
        /// <summary>
        /// The match method.
        /// </summary>
        protected override void Go() {
            string CajoleString = runtext;
            int CajoleBeginind = runtextbeg;
            int CajoleEndind = runtextend;
            int CajoleCurpos = runtextpos;
            int[] CajoleTrack = runtrack;
            int CajoleTrackpos = runtrackpos;
            int[] CajoleStack = runstack;
            int CajoleStackpos = runstackpos;
            int CajoleTransferViaStackVariable;
            int CajoleBacktrackCountVariable;
            int CajoleTemp06;
            CajoleTrack[--CajoleTrackpos] = CajoleCurpos;
            CajoleTrack[--CajoleTrackpos] = 0;
            CajoleStack[--CajoleStackpos] = CajoleCurpos;
            CajoleTrack[--CajoleTrackpos] = 1;
            CajoleStack[--CajoleStackpos] = CajoleCurpos;
            CajoleTrack[--CajoleTrackpos] = 1;
            CajoleStack[--CajoleStackpos] = (runtrack.Length - CajoleTrackpos);
            CajoleStack[--CajoleStackpos] = Crawlpos();
            CajoleTrack[--CajoleTrackpos] = 2;
            CajoleStack[--CajoleStackpos] = CajoleCurpos;
            CajoleTrack[--CajoleTrackpos] = 1;
            CajoleTrack[--CajoleTrackpos] = CajoleCurpos;
            CajoleTrack[--CajoleTrackpos] = 3;
            // The lookbehind for start-of-text or whitespace runs first. When the scan already
            // starts at the beginning of the text, the start-of-text branch holds at once.
            // Otherwise the failure jumps to the track code 3 entry pushed just above, which
            // retries at the same position through the whitespace branch.
            GoStep CajoleStep = (CajoleCurpos > CajoleBeginind) ? GoStep.Backtrack : GoStep.AfterLookbehind;
            while (true) {
                switch (CajoleStep) {
                    case GoStep.LeadingSpaces:
                        CajoleStep = GoStep.Backtrack;
                        // The whitespace branch reads backwards, so it needs at least one
                        // character before the current position.
                        if ((1 > (CajoleCurpos - CajoleBeginind))) {
                            break;
                        }
                        CajoleCurpos = (CajoleCurpos - 1);
                        if ((CharInClass(char.ToLower(CajoleString[CajoleCurpos], CultureInfo.InvariantCulture), "\0\0\u0001d") == false)) {
                            break;
                        }
                        // Greedily extend the backward run over whitespace, at most back to
                        // runtextbeg.
                        CajoleTransferViaStackVariable = (CajoleCurpos - CajoleBeginind);
                        CajoleBacktrackCountVariable = (CajoleTransferViaStackVariable + 1);
                        while ((--CajoleBacktrackCountVariable > 0)) {
                            CajoleCurpos = (CajoleCurpos - 1);
                            if ((CharInClass(char.ToLower(CajoleString[CajoleCurpos], CultureInfo.InvariantCulture), "\0\0\u0001d") == false)) {
                                CajoleCurpos = (CajoleCurpos + 1);
                                break;
                            }
                        }
                        // If the run took more than one character, record a code 4 entry.
                        // Backtracking can then give characters back one at a time, moving the
                        // start of the run forward.
                        if ((CajoleTransferViaStackVariable > CajoleBacktrackCountVariable)) {
                            CajoleTrack[--CajoleTrackpos] = ((CajoleTransferViaStackVariable - CajoleBacktrackCountVariable) - 1);
                            CajoleTrack[--CajoleTrackpos] = (CajoleCurpos + 1);
                            CajoleTrack[--CajoleTrackpos] = 4;
                        }
                        CajoleStep = GoStep.AfterLookbehind;
                        break;
                    case GoStep.AfterLookbehind:
                        // A lookbehind consumes nothing, so the position returns to where it was
                        // before the backward scan.
                        CajoleTrack[--CajoleTrackpos] = (CajoleCurpos = CajoleStack[CajoleStackpos++]);
                        CajoleTrack[--CajoleTrackpos] = 5;
                        CajoleTemp06 = CajoleStack[CajoleStackpos++];
                        // Resetting the track position drops every backtrack entry the lookbehind
                        // pushed, so a later failure never retries other whitespace splits. The
                        // code 6 entry only undoes captures made since Crawlpos was saved.
                        CajoleTrackpos = (runtrack.Length - CajoleStack[CajoleStackpos++]);
                        CajoleTrack[--CajoleTrackpos] = CajoleTemp06;
                        CajoleTrack[--CajoleTrackpos] = 6;
                        CajoleStep = GoStep.Backtrack;
                        // Needs three characters left, matched against "urn" without regard to
                        // case. For example, "URN:isbn:x" passes.
                        if ((3 > (CajoleEndind - CajoleCurpos))
                            || (char.ToLower(CajoleString[CajoleCurpos], CultureInfo.InvariantCulture) != 'u')
                            || (char.ToLower(CajoleString[(CajoleCurpos + 1)], CultureInfo.InvariantCulture) != 'r')
                            || (char.ToLower(CajoleString[(CajoleCurpos + 2)], CultureInfo.InvariantCulture) != 'n')) {
                            break;
                        }
                        CajoleCurpos = (CajoleCurpos + 3);
                        CajoleTemp06 = CajoleStack[CajoleStackpos++];
                        // Group 1 (Protocol) covers just the three scheme characters, from the
                        // position saved on the stack.
                        Capture(1, CajoleTemp06, CajoleCurpos);
                        CajoleTrack[--CajoleTrackpos] = CajoleTemp06;
                        CajoleTrack[--CajoleTrackpos] = 7;
                        if ((CajoleCurpos >= CajoleEndind)
                            || (char.ToLower(CajoleString[CajoleCurpos++], CultureInfo.InvariantCulture) != ':')) {
                            break;
                        }
                        // Push two start positions: the outer one is for URN (group 2), the inner
                        // one for NID (group 3).
                        CajoleStack[--CajoleStackpos] = CajoleCurpos;
                        CajoleTrack[--CajoleTrackpos] = 1;
                        CajoleStack[--CajoleStackpos] = CajoleCurpos;
                        CajoleTrack[--CajoleTrackpos] = 1;
                        // The first NID character is required. At least one more must follow,
                        // because the repeat below has a minimum of one.
                        if ((CajoleCurpos >= CajoleEndind)
                            || (CharInClass(char.ToLower(CajoleString[CajoleCurpos++], CultureInfo.InvariantCulture), "\0\u0004\00:a{") == false)
                            || (1 > (CajoleEndind - CajoleCurpos))) {
                            break;
                        }
                        CajoleCurpos = (CajoleCurpos + 1);
                        if ((CharInClass(char.ToLower(CajoleString[(CajoleCurpos - 1)], CultureInfo.InvariantCulture), "\0\u0006\0-.0;a{") == false)) {
                            break;
                        }
                        CajoleTransferViaStackVariable = (CajoleEndind - CajoleCurpos);
                        // The second character is already taken, so at most 30 more are allowed,
                        // within the 1..31 range. A full NID is then 1 + 1 + 30 = 32 characters.
                        if (((CajoleEndind - CajoleCurpos) >= 30)) {
                            CajoleTransferViaStackVariable = 30;
                        }
                        CajoleBacktrackCountVariable = (CajoleTransferViaStackVariable + 1);
                        while ((--CajoleBacktrackCountVariable > 0)) {
                            if ((CharInClass(char.ToLower(CajoleString[CajoleCurpos++], CultureInfo.InvariantCulture), "\0\u0006\0-.0;a{") == false)) {
                                CajoleCurpos = (CajoleCurpos - 1);
                                break;
                            }
                        }
                        // Record how many extra characters can be given back. Code 8 returns them
                        // one at a time, never going below the required two-character minimum.
                        if ((CajoleTransferViaStackVariable > CajoleBacktrackCountVariable)) {
                            CajoleTrack[--CajoleTrackpos] = ((CajoleTransferViaStackVariable - CajoleBacktrackCountVariable) - 1);
                            CajoleTrack[--CajoleTrackpos] = (CajoleCurpos - 1);
                            CajoleTrack[--CajoleTrackpos] = 8;
                        }
                        CajoleStep = GoStep.AfterNid;
                        break;
                    case GoStep.AfterNid:
                        CajoleTemp06 = CajoleStack[CajoleStackpos++];
                        // Close NID (group 3) at the current position. The code 7 entry restores
                        // the start and uncaptures it on backtrack.
                        Capture(3, CajoleTemp06, CajoleCurpos);
                        CajoleTrack[--CajoleTrackpos] = CajoleTemp06;
                        CajoleTrack[--CajoleTrackpos] = 7;
                        CajoleStep = GoStep.Backtrack;
                        if ((CajoleCurpos >= CajoleEndind)
                            || (char.ToLower(CajoleString[CajoleCurpos++], CultureInfo.InvariantCulture) != ':')) {
                            break;
                        }
                        CajoleStack[--CajoleStackpos] = CajoleCurpos;
                        CajoleTrack[--CajoleTrackpos] = 1;
                        // The NSS needs at least one character.
                        if ((1 > (CajoleEndind - CajoleCurpos))) {
                            break;
                        }
                        CajoleCurpos = (CajoleCurpos + 1);
                        if ((CharInClass(char.ToLower(CajoleString[(CajoleCurpos - 1)], CultureInfo.InvariantCulture), "\0\u0010\0!\"$&'/0<=>@A_`a{") == false)) {
                            break;
                        }
                        // The NSS repeat has no upper bound, so it can run to runtextend.
                        CajoleTransferViaStackVariable = (CajoleEndind - CajoleCurpos);
                        CajoleBacktrackCountVariable = (CajoleTransferViaStackVariable + 1);
                        while ((--CajoleBacktrackCountVariable > 0)) {
                            if ((CharInClass(char.ToLower(CajoleString[CajoleCurpos++], CultureInfo.InvariantCulture), "\0\u0010\0!\"$&'/0<=>@A_`a{") == false)) {
                                CajoleCurpos = (CajoleCurpos - 1);
                                break;
                            }
                        }
                        // Code 9 gives NSS characters back one at a time if a later step fails.
                        if ((CajoleTransferViaStackVariable > CajoleBacktrackCountVariable)) {
                            CajoleTrack[--CajoleTrackpos] = ((CajoleTransferViaStackVariable - CajoleBacktrackCountVariable) - 1);
                            CajoleTrack[--CajoleTrackpos] = (CajoleCurpos - 1);
                            CajoleTrack[--CajoleTrackpos] = 9;
                        }
                        CajoleStep = GoStep.AfterNss;
                        break;
                    case GoStep.AfterNss:
                        // Groups close innermost first: NSS (4), then URN (2), then the whole
                        // match (0). Each pops the start it pushed earlier.
                        CajoleTemp06 = CajoleStack[CajoleStackpos++];
                        Capture(4, CajoleTemp06, CajoleCurpos);
                        CajoleTrack[--CajoleTrackpos] = CajoleTemp06;
                        CajoleTrack[--CajoleTrackpos] = 7;
                        CajoleTemp06 = CajoleStack[CajoleStackpos++];
                        Capture(2, CajoleTemp06, CajoleCurpos);
                        CajoleTrack[--CajoleTrackpos] = CajoleTemp06;
                        CajoleTrack[--CajoleTrackpos] = 7;
                        CajoleTemp06 = CajoleStack[CajoleStackpos++];
                        Capture(0, CajoleTemp06, CajoleCurpos);
                        CajoleTrack[--CajoleTrackpos] = CajoleTemp06;
                        CajoleTrack[--CajoleTrackpos] = 7;
                        // runtextpos marks the end of the match for the caller.
                        runtextpos = CajoleCurpos;
                        return;
                    case GoStep.Backtrack:
                        runtrackpos = CajoleTrackpos;
                        runstackpos = CajoleStackpos;
                        // EnsureStorage can replace runtrack and runstack, so the local copies are
                        // refreshed afterwards.
                        EnsureStorage();
                        CajoleTrackpos = runtrackpos;
                        CajoleStackpos = runstackpos;
                        CajoleTrack = runtrack;
                        CajoleStack = runstack;
                        // Each track code undoes one kind of step: 1 and 2 drop stack slots, 3
                        // retries the lookbehind, and 4, 8 and 9 give back a character. Code 5
                        // restores a saved position, while 6 and 7 undo captures.
                        switch (CajoleTrack[CajoleTrackpos++]) {
                            case 1:
                                CajoleStackpos++;
                                break;
                            case 2:
                                CajoleStackpos = (CajoleStackpos + 2);
                                break;
                            case 3:
                                CajoleCurpos = CajoleTrack[CajoleTrackpos++];
                                CajoleStep = GoStep.LeadingSpaces;
                                break;
                            case 4:
                                CajoleCurpos = CajoleTrack[CajoleTrackpos++];
                                CajoleBacktrackCountVariable = CajoleTrack[CajoleTrackpos++];
                                if ((CajoleBacktrackCountVariable > 0)) {
                                    CajoleTrack[--CajoleTrackpos] = (CajoleBacktrackCountVariable - 1);
                                    CajoleTrack[--CajoleTrackpos] = (CajoleCurpos + 1);
                                    CajoleTrack[--CajoleTrackpos] = 4;
                                }
                                CajoleStep = GoStep.AfterLookbehind;
                                break;
                            case 5:
                                CajoleStack[--CajoleStackpos] = CajoleTrack[CajoleTrackpos++];
                                break;
                            case 6:
                                CajoleTemp06 = CajoleTrack[CajoleTrackpos++];
                                while ((CajoleTemp06 != Crawlpos())) {
                                    Uncapture();
                                }
                                break;
                            case 7:
                                CajoleStack[--CajoleStackpos] = CajoleTrack[CajoleTrackpos++];
                                Uncapture();
                                break;
                            case 8:
                                CajoleCurpos = CajoleTrack[CajoleTrackpos++];
                                CajoleBacktrackCountVariable = CajoleTrack[CajoleTrackpos++];
                                if ((CajoleBacktrackCountVariable > 0)) {
                                    CajoleTrack[--CajoleTrackpos] = (CajoleBacktrackCountVariable - 1);
                                    CajoleTrack[--CajoleTrackpos] = (CajoleCurpos - 1);
                                    CajoleTrack[--CajoleTrackpos] = 8;
                                }
                                CajoleStep = GoStep.AfterNid;
                                break;
                            case 9:
                                CajoleCurpos = CajoleTrack[CajoleTrackpos++];
                                CajoleBacktrackCountVariable = CajoleTrack[CajoleTrackpos++];
                                if ((CajoleBacktrackCountVariable > 0)) {
                                    CajoleTrack[--CajoleTrackpos] = (CajoleBacktrackCountVariable - 1);
                                    CajoleTrack[--CajoleTrackpos] = (CajoleCurpos - 1);
                                    CajoleTrack[--CajoleTrackpos] = 9;
                                }
                                CajoleStep = GoStep.AfterNss;
                                break;
                            // Only the entry pushed first with code 0 lands here. It holds the
                            // start position, so a failed match leaves runtextpos unchanged.
                            default:
                                runtextpos = CajoleTrack[CajoleTrackpos++];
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
            string CajoleString = runtext;
            int CajoleEndind = runtextend;
            int CajoleShift;
            // Tests the third character of a possible "urn" first, so indexing two places back
            // always stays within the text. For example, from runtextpos 0 the first check is at
            // index 2.
            for (int CajoleStartingPos = (runtextpos + 2); (CajoleStartingPos < CajoleEndind); CajoleStartingPos = (CajoleShift + CajoleStartingPos)) {
                switch (char.ToLower(CajoleString[CajoleStartingPos], CultureInfo.InvariantCulture)) {
                    // Only an 'n' preceded by "ur" (ignoring case) is a candidate. The match
                    // attempt then starts two characters back.
                    case 'n':
                        if ((char.ToLower(CajoleString[(CajoleStartingPos - 1)], CultureInfo.InvariantCulture) != 'r')
                            || (char.ToLower(CajoleString[(CajoleStartingPos - 2)], CultureInfo.InvariantCulture) != 'u')) {
                            CajoleShift = 1;
                            break;
                        }
                        runtextpos = (CajoleStartingPos - 2);
                        return true;
                    // An 'r' could be the middle of "urn", so the scan moves only one place.
                    case 'r':
                        CajoleShift = 1;
                        break;
                    // A 'u' could start "urn", so the scan moves two places to reach its 'n'.
                    case 'u':
                        CajoleShift = 2;
                        break;
                    // No other character can sit in the last three places of "urn", so the scan
                    // skips three.
                    default:
                        CajoleShift = 3;
                        break;
                }
            }
            // On no candidate, runtextpos is set to the end of the text.
            runtextpos = runtextend;
            return false;
        }
        
        /// <summary>
        /// Set up the automaton's tracking variables.
        /// </summary>
        protected override void InitTrackCount() {
            // Starting size of the backtrack storage. EnsureStorage grows it as needed.
            runtrackcount = 20;
        }
    }
    
    /// <summary>
    /// This is the RegexRunnerFactory returned by UrnRegex().Factory
    /// </summary>
    internal class UrnRegexFactory107 : RegexRunnerFactory {
        
        protected override RegexRunner CreateInstance() {
            return new UrnRegexRunner107();
        }
    }
    
    public class UrnRegex : Regex {
        
        public UrnRegex() {
            // ExplicitCapture keeps the unnamed lookbehind group from capturing. IgnoreCase
            // applies to "urn" and both character classes.
            pattern = "(?<Protocol>(?<=(^|\\s+))urn):(?<URN>(?<NID>[a-z0-9][:a-z0-9-]{1,31}" +
                "):(?<NSS>[a-z0-9%\\(\\)+,-.:=@;\\$_!*\']+))";
            roptions = ((RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture) 
                        | RegexOptions.CultureInvariant);
            factory = new UrnRegexFactory107();
            capnames = new Hashtable();
            // The group numbers must match the Capture calls in Go: Protocol 1, URN 2, NID 3, NSS
            // 4.
            capnames.Add("0", 0);
            capnames.Add("Protocol", 1);
            capnames.Add("URN", 2);
            capnames.Add("NSS", 4);
            capnames.Add("NID", 3);
            capslist = new String[] {
                    "0",
                    "Protocol",
                    "URN",
                    "NID",
                    "NSS"};
            capsize = 5;
            InitializeReferences();
        }
    }
}
