using System;

namespace ZenlaNia.Garvetro.Citations.Rtf.ControlWords
{
    /// <summary>
    /// \fN selects font N of the font table for the text that follows.
    /// </summary>
    [Serializable]
    internal class F : CharacterFormat
    {
        internal F(Groups.Group parent) : base(parent) { }

        internal override ControlWordType ControlWordType
        {
            get { return ControlWordType.F; }
        }

        internal override string Keyword
        {
            get { return "f"; }
            set { throw new InvalidOperationException("Cannot set the Keyword of this ControlWordType."); }
        }

        /// <summary>
        /// The font group with this word's number; an unknown number gives the default font.
        /// </summary>
        internal Groups.F FGroup
        {
            get
            {
                Groups.F fGroup;
                var fonttbl = Root.FonttblGroup;

                if (fonttbl != null && fonttbl.FGroups != null && fonttbl.FGroups.TryGetValue(Parameter, out fGroup))
                {
                    return fGroup;
                }
                return Root.DefaultFont;
            }
        }
    }
}
