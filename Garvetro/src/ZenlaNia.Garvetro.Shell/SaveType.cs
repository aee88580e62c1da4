namespace ZenlaNia.Garvetro.Shell
{
	/// <summary>Why a project is saved: by the auto-save timer and on closing (Auto), or by the user's command (User).</summary>
	public enum SaveType
	{
		Auto,
		User
	}
}
