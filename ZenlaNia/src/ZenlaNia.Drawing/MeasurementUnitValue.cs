namespace ZenlaNia.Drawing
{
    /// <summary>
    /// A length: a number and the unit it is given in.
    /// </summary>
    public struct MeasurementUnitValue
    {
        public MeasurementUnitValue(float numericValue, MeasurementUnitType measurementUnitType)
        {
            NumericValue = numericValue;
            MeasurementUnitType = measurementUnitType;
        }

        public float NumericValue { get; private set; }

        public MeasurementUnitType MeasurementUnitType { get; private set; }

        public float GetValue(MeasurementUnitType measurementUnitType)
        {
            // Because of the rounding to four decimals, converting the result back may not give
            // NumericValue exactly.
            return MeasurementUnit.FindMeasurementUnitType(MeasurementUnitType).ConvertValue(NumericValue, measurementUnitType);
        }
    }
}
