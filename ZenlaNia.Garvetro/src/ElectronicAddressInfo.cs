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
        NotAnUri,
        // Named by the Shell's address bar (BrowserAddressEditor) and its drop-down, which show only the host for the
        // first two and only the file name for the last two; appended so that the values above keep their numbers.
        FoundHostingSystemLocation,
        NotFoundHostingSystemLocation,
        RelativePath,
        FileNotFound
    }
}
