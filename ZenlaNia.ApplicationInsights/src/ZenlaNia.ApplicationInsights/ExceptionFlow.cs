namespace ZenlaNia.ApplicationInsights
{
    /// <summary>
    /// What the caller does with a tracked exception after tracking it. It is stored with the
    /// exception as the "ExceptionFlow" property.
    /// </summary>
    public enum ExceptionFlow
    {
        None,
        Eat,
        Handled,
        Ignore,
        Rethrow,
        ReRaisedException,
        Async,
        PreviewControl,
        FundamentalGarvetroApplicationFeature,
    }
}
