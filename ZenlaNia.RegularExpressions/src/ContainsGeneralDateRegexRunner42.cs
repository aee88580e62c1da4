/*
 * A regex runner that moves runtextpos forward to the first character matching a character class,
 * paired with a factory that builds a new runner on each CreateInstance call.
 */
namespace ZenlaNia.RegularExpressions {
    using System.Text.RegularExpressions;

    internal partial class ContainsGeneralDateRegexRunner42 : RegexRunner {
        protected override bool FindFirstChar() {
            int pos = runtextpos;
            string runtext = this.runtext;
            int remaining = runtextend - pos;
            if (remaining > 0) {
                do {
                    --remaining;
                    if (CharInClass(runtext[pos++], "\0")) {
                        // pos was post-incremented past the match, so step back to leave
                        // runtextpos on the matching character.
                        --pos;
                        runtextpos = pos;
                        return true;
                    }
                } while (remaining > 0);
                // No match found, so runtextpos ends at runtextend.
                runtextpos = pos;
                return false;
            }
            // Empty range: runtextpos is left unchanged.
            return false;
        }

        protected override void InitTrackCount() {
            runtrackcount = 323;
        }
    }

    internal class ContainsGeneralDateRegexFactory42 : RegexRunnerFactory {
        protected override RegexRunner CreateInstance() {
            return new ContainsGeneralDateRegexRunner42();
        }
    }
}
