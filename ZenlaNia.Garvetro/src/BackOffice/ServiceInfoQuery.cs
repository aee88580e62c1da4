namespace ZenlaNia.Garvetro.BackOffice
{
    /// <summary>
    ///     Base class for BackOffice Service queries.
    /// </summary>
    public abstract class ServiceInfoQuery
    {
        #region Methods

        /// <summary>
        /// Returns the query part without a leading '?', pairs joined by '&amp;'.
        /// </summary>
        internal abstract string BuildQueryString();
        #endregion
    }
}
