namespace ZenlaNia.RegularExpressions {
    using System;
    using System.Text.RegularExpressions;
    using System.Globalization;
    
    
    /// <summary>
    /// This is the class returned by the factory.
    /// </summary>
    internal partial class BibliographyDocumentUrlRegexRunner106 : RegexRunner {
        
        /// <summary>
        /// The optimized starting-character search routine.
        /// </summary>
        protected override bool FindFirstChar() {
            string text;
            int pos;
            pos = runtextpos;
            text = runtext;
            for (int remaining = (runtextend - pos); (remaining > 0); remaining = (remaining - 1)) {
                // Characters are lowercased with the current culture, so which ones pass the class
                // test can vary with the thread's culture.
                if (CharInClass(char.ToLower(text[pos++], CultureInfo.CurrentCulture), "\0\u000E\0cdfjlopqtuvxz{")) {
                    // pos was already moved past the tested character, so stepping back one
                    // puts runtextpos on the candidate itself.
                    pos = (pos - 1);
                    runtextpos = pos;
                    return true;
                }
            }
            // When no character qualifies, pos has reached runtextend.
            runtextpos = pos;
            return false;
        }
        
        /// <summary>
        /// Set up the automaton's tracking variables.
        /// </summary>
        protected override void InitTrackCount() {
            // Starting size of the backtrack storage. It grows on demand.
            runtrackcount = 998;
        }
    }
    
    /// <summary>
    /// This is the RegexRunnerFactory returned by BibliographyDocumentUrlRegex().Factory
    /// </summary>
    internal class BibliographyDocumentUrlRegexFactory106 : RegexRunnerFactory {
        
        protected override RegexRunner CreateInstance() {
            return new BibliographyDocumentUrlRegexRunner106();
        }
    }
}
