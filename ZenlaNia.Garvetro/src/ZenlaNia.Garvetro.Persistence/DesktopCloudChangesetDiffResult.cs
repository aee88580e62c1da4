using ZenlaNia.Azure.Storage;

namespace ZenlaNia.Garvetro.Persistence
{
	/// <summary>
	/// The web API's answer to a changeset diff of a cloud project that is too large to come inline: the changeset it
	/// reaches, and where its pieces lie (gzipped JSON blobs).
	/// </summary>
	public class DesktopCloudChangesetDiffResult
	{
		public DesktopCloudChangesetDiffInfo DesktopCloudChangesetDiffInfo { get; set; }

		public long Changeset { get; set; }
	}

	/// <summary>The blob container that holds the pieces of a changeset diff, with the access the web API granted to it.</summary>
	public class DesktopCloudChangesetDiffInfo
	{
		public AzureBlobAccess TemporaryContainerAccess { get; set; }
	}
}
