/*
 * Gives a manager the project it works on, taken either directly or from a ProjectSaver passed in
 * at construction.
 */
namespace ZenlaNia.Garvetro.Persistence
{
	internal abstract class MultiUserManager
	{
		private Project _project;

		internal MultiUserManager( Project project )
		{
			Project = project;
		}

		internal MultiUserManager( ProjectSaver projectSaver )
		{
			ProjectSaver = projectSaver;
		}

		internal Project Project
		{
			get
			{
				// The saver's project wins over the stored field, even one set later through the
				// setter.
				if( ProjectSaver != null )
					return ProjectSaver.Project;

				return _project;
			}
			set { _project = value; }
		}

		public ProjectSaver ProjectSaver { get; private set; }
	}
}
