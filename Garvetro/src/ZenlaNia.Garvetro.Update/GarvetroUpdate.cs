// Plain stand-in for the maker's update service (which tells of new versions and downloads them): it cannot be had here,
// so a check always ends with UpdateInfoState.ServiceUnavailable and nothing is ever downloaded.
namespace ZenlaNia.Garvetro.Update
{
	/// <summary>Where the program's update stands.</summary>
	public enum UpdateInfoState
	{
		None,
		ServiceUnavailable,
		Downloaded
	}

	/// <summary>The program's update: checked on request; a downloaded update is installed when the program quits.</summary>
	public class GarvetroUpdate
	{
		public UpdateInfoState State { get; private set; }

		/// <summary>Asks the update service for a newer version.</summary>
		public UpdateInfoState Check()
		{
			return State = UpdateInfoState.ServiceUnavailable;
		}
	}
}
