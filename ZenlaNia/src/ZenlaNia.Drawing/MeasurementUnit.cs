using System;

namespace ZenlaNia.Drawing
{
    /// <summary>
    /// A unit of length, defined by its size in millimetres.
    /// </summary>
    public class MeasurementUnit
    {
        /// <summary>
        /// There are 1440 twips to the inch and 25.4 mm to the inch, so one twip is about 0.01764
        /// mm.
        /// </summary>
        public static readonly MeasurementUnit Twips = new MeasurementUnit(MeasurementUnitType.Twips, "twip", 25.4 / 1440);
        public static readonly MeasurementUnit Millimeter = new MeasurementUnit(MeasurementUnitType.Millimeter, "mm", 1);
        public static readonly MeasurementUnit Centimeter = new MeasurementUnit(MeasurementUnitType.HorizontalSpacing, "cm", 10);

        readonly double _millimeters;

        MeasurementUnit(MeasurementUnitType measurementUnitType, string abbreviation, double millimeters)
        {
            MeasurementUnitType = measurementUnitType;
            Abbreviation = abbreviation;
            _millimeters = millimeters;
        }

        public string Abbreviation { get; private set; }

        public MeasurementUnitType MeasurementUnitType { get; private set; }

        /// <summary>
        /// Converts a value given in this unit into the target unit, e.g. 1440 twips into 2.54 cm.
        /// </summary>
        public float ConvertValue(float value, MeasurementUnitType targetType)
        {
            // The value goes through millimetres and is rounded to four decimals. For example, 1
            // twip becomes 0.0018 cm.
            return (float)Math.Round(value * _millimeters / FindMeasurementUnitType(targetType)._millimeters, 4);
        }

        public static MeasurementUnit FindMeasurementUnitType(MeasurementUnitType measurementUnitType)
        {
            switch (measurementUnitType)
            {
                case MeasurementUnitType.Twips:
                    return Twips;
                case MeasurementUnitType.Millimeter:
                    return Millimeter;
                // Every type other than Twips and Millimeter converts as centimetres.
                default:
                    return Centimeter;
            }
        }
    }
}
