using System;

namespace ZenlaNia.Garvetro.Persistence
{
    /// <summary>
    /// Holds references for saving a cloud attachment's full text extract along with its BLOB URI and Location ID. 
    /// </summary>
    public class CloudFullTextExtractInfo
    {
        public Guid LocationId { get; set; }
        public string BlobUri { get; set; }

        public CloudFullTextExtractInfo()
        {
            // Default constructor
        }

        public CloudFullTextExtractInfo(Guid locationId) : this()
        {
            LocationId = locationId;
            // With no URI supplied, the location id in its default GUID format is used as the BLOB
            // URI.
            BlobUri = locationId.ToString();
        }

        public CloudFullTextExtractInfo(Guid locationId, string blobUri) : this(locationId)
        {
            BlobUri = blobUri;
        }
    }
}
