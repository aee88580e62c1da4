namespace ZenlaNia.Garvetro.Persistence
{
	/// <summary>
	/// Options passed when saving; the creation and modification info is updated unless this is
	/// switched off.
	/// </summary>
	public class SaveOptions
	{
		private bool _updateCreationAndModificationInfo = true;

		/// <summary>
		/// Do  not use this. This will update the creaton and modification info for all modified entities.
		/// If this flag is present, you have to set it before you make any changes.
		/// </summary>
		public bool UpdateCreationAndModificationInfo { get { return _updateCreationAndModificationInfo; } set { _updateCreationAndModificationInfo = value; } }
	}
}
