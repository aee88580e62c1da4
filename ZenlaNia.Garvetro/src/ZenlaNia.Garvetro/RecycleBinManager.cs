namespace ZenlaNia.Garvetro
{
	/// <summary>The project's recycle bin of deleted entities (cloud projects: kept on the server, see <see cref="ProcessRecycleBinItemsTask"/>).</summary>
	public sealed class RecycleBinManager
	{
		/// <summary>
		/// While set, the bin takes deleted entities beyond its capacity; a multi-user sync sets it for a batch whose
		/// deletions are to go to the bin, and clears it at the batch's end.
		/// </summary>
		public bool IgnoreCapacity { get; set; }
	}

	public sealed partial class Project
	{
		/// <summary>The project's recycle bin.</summary>
		public RecycleBinManager RecycleBinManager { get; } = new RecycleBinManager();
	}
}
