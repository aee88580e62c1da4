namespace ZenlaNia.Garvetro
{
    public enum ElectronicAddressInfo
    {
        /// <summary>
        /// Empty is zero, so an unset field of this type reads as Empty.
        /// </summary>
        Empty,
        Attachment,
        AbsoluteFileUri,
        RelativeFileUri,
        RemoteUri,
        NotAnUri
    }
}
