namespace ZenlaNia.Garvetro.Persistence
{
	/// <summary>The options of a save of a desktop project.</summary>
	public class DesktopDatabaseSaveOptions : SaveOptions
	{
		/// <summary>Asks for the multi-user update of the save even when there is nothing local to save (ProjectCollection: a cloud project opened from its cache catches up with the cloud).</summary>
		public bool ForceMultiUserUpdate { get; set; }
	}
}
