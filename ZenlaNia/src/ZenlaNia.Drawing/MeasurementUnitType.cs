namespace ZenlaNia.Drawing
{
    public enum MeasurementUnitType
    {
        Twips,
        Millimeter,
        /// <summary>
        /// The unit in which horizontal spacing such as indents is given to a document: centimetres.
        /// </summary>
        HorizontalSpacing
    }
}
