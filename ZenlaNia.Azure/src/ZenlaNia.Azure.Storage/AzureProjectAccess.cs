namespace ZenlaNia.Azure.Storage
{
    /// <summary>
    /// The storage access the web API grants for one cloud project: the project's shared settings
    /// and the current user's settings for it.
    /// </summary>
    public class AzureProjectAccess
    {
        public AzureBlobAccess ProjectSettings { get; set; }
        public AzureBlobAccess ProjectUserSettings { get; set; }
    }
}
