namespace ZenlaNia.Garvetro.Citations.Rtf
{
    internal enum ControlWordType
    {
        /// <summary>
        /// The default value of this type is Bin, not Unspecific, so an unset field reads as Bin.
        /// </summary>
        Bin,
        Bullet,
        Cell,
        /// <summary>
        /// A destination is not normally displayed as text yet there are some exceptions like "\cell" and "*".
        /// </summary>
        Destination,
        F,
        Hex,
        Hidden,
        Line,
        Par,
        Pict,
        /// <summary>
        /// Restores the default font properties.
        /// </summary>
        Plain,
        Row,
        SpecialChar,
        Tab,
        U,
        Unspecific
    }
}
