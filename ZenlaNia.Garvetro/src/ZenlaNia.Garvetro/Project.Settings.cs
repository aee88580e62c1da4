using ZenlaNia.Garvetro.Settings;

namespace ZenlaNia.Garvetro
{
	public sealed partial class Project
	{
		ProjectSettings _projectSettings;
		ProjectUserSettings _projectUserSettings;

		/// <summary>The settings the project's users share (kept with the project); read by ProjectSettings.LoadAsync when the project opens.</summary>
		public ProjectSettings ProjectSettings => _projectSettings ?? (_projectSettings = new ProjectSettings(this));

		/// <summary>The current user's settings of the project.</summary>
		public ProjectUserSettings ProjectUserSettings => _projectUserSettings ?? (_projectUserSettings = new ProjectUserSettings(this));
	}
}
