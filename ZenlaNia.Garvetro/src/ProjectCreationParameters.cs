namespace ZenlaNia.Garvetro
{
    #region Using Directives

    using System.IO;

    #endregion Using Directives

    /// <summary>
    /// A class that allows to configuration a project before opening or creating
    /// </summary>
    public class ProjectCreationParameters
    {
        #region Private Fields

        private string _connectionString;
        private bool _addToKnownProjects;
        private ProjectType _projectType;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// Construction without paramters. Project type will be desktop SQLite.
        /// </summary>
        public ProjectCreationParameters()
        {
            // Defaults to a desktop SQLite project that is added to the known projects.
            _projectType = ProjectType.DesktopSQLite;
            _addToKnownProjects = true;
        }

        #endregion Public Constructors

        #region Public Properties

        /// <summary>
        ///Gets or sets a value that indicates whether the project is added to the known projects
        /// </summary>
        public bool AddToKnownProjects
        {
            get
            {
                return _addToKnownProjects;
            }

            set
            {
                _addToKnownProjects = value;
            }
        }

        /// <summary>
        /// Gets or set the connectionstring which should be used for creating the project
        /// </summary>
        public string ConnectionString
        {
            get { return _connectionString; }
            // Validated against the current project type before it is stored, so an invalid value
            // is never kept.
            set
            {
                Validate(ProjectType, value);
                _connectionString = value;
            }
        }

        /// <summary>
        /// Gets or sets the project type that should be used for creating the project
        /// </summary>
        public ProjectType ProjectType
        {
            get
            {
                return _projectType;
            }
            // The type is checked against the stored connection string, so changing the type can
            // throw if that string does not fit the new type.
            set
            {
                Validate(value, ConnectionString);
                _projectType = value;
            }
        }

        #endregion Public Properties

        #region Private Methods

        /// <summary>
        /// For desktop SQLite, a non-empty connection string must be accepted as a file path by
        /// FileInfo, which throws on malformed paths. Null or empty passes, and other project types
        /// are not checked.
        /// </summary>
        private static void Validate(ProjectType projectType, string connectionString)
        {
            switch (projectType)
            {
                case ProjectType.DesktopSQLite:
                    if (string.IsNullOrEmpty(connectionString))
                        break;

                    FileInfo fileInfo = new FileInfo(connectionString);
                    break;
                default:
                    break;
            }
        }
        #endregion Private Methods
    }
}
