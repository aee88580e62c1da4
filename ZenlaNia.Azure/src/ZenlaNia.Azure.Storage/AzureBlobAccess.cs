using System;

namespace ZenlaNia.Azure.Storage
{
    /// <summary>
    /// Access to one blob container as the web API grants it: the container's address, its name,
    /// and a shared access signature (a query string starting with "?") that is the only
    /// credential.
    /// </summary>
    public class AzureBlobAccess
    {
        public Uri Uri { get; set; }
        public string ContainerName { get; set; }
        public string SharedAccessSignature { get; set; }
    }
}
