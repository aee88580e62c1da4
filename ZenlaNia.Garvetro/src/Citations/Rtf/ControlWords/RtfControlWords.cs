/*
 * Models individual RTF control words whose keyword, type and output text are fixed by the class
 * or derived from the keyword. Plain reports the root's default font as its font. Row and Tab add
 * a line break and a tab to body text. SpecialChar maps symbol keywords to Unicode text.
 * Unspecific covers any other keyword, adds no text, and decides from its keyword whether it marks
 * a destination. Classes with a fixed keyword throw on keyword assignment, and the Text setters
 * discard their value, so text always comes from the keyword.
 */
using System;
using ZenlaNia.Garvetro.Citations.Rtf.Groups;

namespace ZenlaNia.Garvetro.Citations.Rtf.ControlWords
{
    using Group = ZenlaNia.Garvetro.Citations.Rtf.Groups.Group; // the RTF group, not the entity ZenlaNia.Garvetro.Group
    #region Plain

    /// <summary>
    /// Character-format control word for "plain". Its font comes from Root.DefaultFont rather than
    /// from a font set on the word, so reading Font needs a font table whose dictionary has been
    /// built.
    /// </summary>
    [Serializable]
    internal class Plain : CharacterFormat
	{
        #region Constructors

        internal Plain(Group parent) : base(parent) { }

        #endregion

        #region Properties

        internal override ControlWordType ControlWordType
        {
            get { return ControlWordType.Plain; }
        }

        internal override Groups.F Font
        {
            get { return Root.DefaultFont; }
        }

        internal override string Keyword
        {
            get { return "plain"; }
            // The keyword is fixed by the class, so assignment is rejected rather than silently
            // ignored.
            set { throw new InvalidOperationException("Cannot set the Keyword of this ControlWordType."); }
        }

        #endregion
	}

    #endregion

    #region Row

    /// <summary>
    /// Control word "row". It contributes CRLF to body text, so each row's content ends on its own
    /// line.
    /// </summary>
    [Serializable]
    internal class Row : ControlWord
	{
        #region Constructors

        internal Row(Group parent) : base(parent) { }

        #endregion

        internal override ControlWordType ControlWordType
        {
            get { return ControlWordType.Row; }
        }

        internal override string Keyword
        {
            get { return "row"; }
            set { throw new InvalidOperationException("Cannot set the Keyword of this ControlWordType."); }
        }

        #region Properties

        public override bool IsDestination
        {
            get { return false; }
        }

        internal override string Text
        {
            #region Get

            get { return "\r\n"; }
            #endregion
            #region Set
            // Assignments are discarded; the text stays the fixed CRLF.
            set { }
            #endregion
        }

        #endregion
    }
    #endregion

    #region SpecialChar

    /// <summary>
    /// Control word whose keyword is supplied at construction and whose Text is the character that
    /// the keyword stands for.
    /// </summary>
    [Serializable]
    internal class SpecialChar : ControlWord
	{
        #region Constructors

        internal SpecialChar(Group parent, string keyword) : base(parent, keyword) { }

        #endregion

        internal override ControlWordType ControlWordType
        {
            get { return ControlWordType.SpecialChar; }
        }

        #region Properties

        public override bool IsDestination
        {
            get
            {
                return false;
            }
        }

        internal override string Text
        {
            #region Get

            get
            {
                // Symbol keywords map to literal characters, and "-", ":" and "|" yield empty text
                // so they add nothing to body text. Em and en spaces map to a non-breaking space,
                // not to their own code points. An unlisted keyword falls to the default case and
                // returns the keyword itself, so a keyword "abc" would add the text "abc".
                switch (Keyword)
                {
                    case "_":
                        return '\u2011'.ToString(); // Non‐breaking hyphen
                    case "-":
                        return String.Empty;
                    case "~":
                        return '\u00A0'.ToString(); // 0xa0 Non-breaking space (hexadecimal a0).
                    case "\\":
                        return "\\";
                    case "{":
                        return "{";
                    case "}":
                        return "}";
                    case ":":
                        return String.Empty;
                    case "|":
                        return String.Empty;
                    case "emdash":
                        return '\u2014'.ToString(); // U+2014
                    case "emspace":
                        return '\u00A0'.ToString(); // (\u2003) em space
                    case "endash":
                        return '\u2013'.ToString(); // U+2013
                    case "enspace":
                        return '\u00A0'.ToString(); // (\u2002) en space
                    case "ldblquote":
                        return "\u201C"; // U+201C
                    case "lquote":
                        return "\u2018"; // U+2018
                    case "qmspace":
                        return " "; // not sure, but assume soft space.
                    case "rdblquote":
                        return "\u201D"; // U+201D
                    case "rquote":
                        return "\u2019"; // U+2019
                    default:
                        return Keyword;
                }
            }

            #endregion

            #region Set
            set { }
            #endregion
        }

        /// <summary>
        /// Length of the mapped text: 1 for "emdash" or "\\", 0 for "-" or ":", and the full
        /// keyword length for an unlisted keyword.
        /// </summary>
        internal override int UcTextLength
        {
            get { return Text.Length; }
        }

        #endregion
    }

    #endregion

    #region Tab

    [Serializable]
    internal class Tab : ControlWord
    {
        #region Constructors

        internal Tab(Group parent) : base(parent) { }

        #endregion

        #region Properties

        internal override ControlWordType ControlWordType
        {
            get { return ControlWordType.Tab; }
        }

        internal override string Keyword
        {
            get { return "tab"; }
            set { throw new InvalidOperationException("Cannot set the Keyword of this ControlWordType."); }
        }

        public override bool IsDestination
        {
            get { return false; }
        }

        internal override string Text
        {
            #region Get
            get { return "\t"; }
            #endregion

            #region Set
            set { }
            #endregion
        }

        #endregion
    }

    #endregion

    #region Unspecific

    /// <summary>
    /// Control word for any keyword without a dedicated class. It contributes no text and only
    /// reports whether its keyword is one of the listed destination keywords.
    /// </summary>
    [Serializable]
    internal class Unspecific : ControlWord
    {
        #region Constructors

        internal Unspecific(Group parent, string keyword) : base(parent, keyword) { }

        #endregion

        internal override ControlWordType ControlWordType
        {
            get { return ControlWordType.Unspecific; }
        }

        #region Properties

        public override bool IsDestination
        {
            #region Get

            get
            {
                // Returns true only for the keywords listed here. Any other keyword reports false,
                // whatever it means in RTF.
                switch (Keyword)
                {
                    case "colortbl":
                    case "header":
                    case "headerf":
                    case "headerl":
                    case "headerr":
                    case "field":
                    case "footer":
                    case "footerf":
                    case "footerl":
                    case "footerr":
                    case "info":
                    case "listtext":
                    case "pict":
                    case "stylesheet":
                        return true;

                    default:
                        return false;
                }
            }

            #endregion
        }

        internal override string Text
        {
            #region Get
            get { return string.Empty; }
            #endregion

            #region Set
            set { }
            #endregion
        }

        #endregion
    }
    #endregion
}
