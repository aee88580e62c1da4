namespace ZenlaNia.Garvetro
{
    internal enum EntityLinkTreatment
    {
        /// <summary>
        /// Include is zero, so an unset field of this type reads as Include.
        /// </summary>
        Include,
        Omit,
    }
}
