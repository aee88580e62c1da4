/*
 * Defines a regex runner whose FindFirstChar scans the input forward for the first character
 * passing a character-class test and records that position in runtextpos. A factory hands out a
 * new runner on each CreateInstance call.
 */
namespace ZenlaNia.RegularExpressions {
    using System.Text.RegularExpressions;

    internal partial class ContainsGeneralDateRegexRunner46 : System.Text.RegularExpressions.RegexRunner {
        protected override bool FindFirstChar() {
            int position = runtextpos;
            string text = runtext;
            int remaining = runtextend - position;
            if (remaining > 0) {
                bool found = false;
                while (remaining > 0) {
                    remaining--;
                    if (System.Text.RegularExpressions.RegexRunner.CharInClass(text[position++], "")) {
                        found = true;
                        break;
                    }
                }
                if (found) {
                    position--;
                }
                // When nothing matches, the loop has advanced to runtextend, so the next search
                // starts at the end.
                runtextpos = position;
                return found;
            }
            // An empty range returns false and leaves runtextpos unchanged.
            return false;
        }

        protected override void InitTrackCount() {
            runtrackcount = 323;
        }

        public ContainsGeneralDateRegexRunner46() {
        }
    }

    internal class ContainsGeneralDateRegexFactory46 : System.Text.RegularExpressions.RegexRunnerFactory {
        /// <summary>
        /// Each call builds a separate runner.
        /// </summary>
        protected override System.Text.RegularExpressions.RegexRunner CreateInstance() {
            return new ContainsGeneralDateRegexRunner46();
        }

        public ContainsGeneralDateRegexFactory46() {
        }
    }
}
