/*
 * Defines the application exceptions raised around projects, saving, licensing, attachments and
 * background tasks. Most override Message so the text is computed on each read, either as a fixed
 * string, from resources, or from a value captured at construction. Each derives from a framework
 * base type, which decides which existing catch blocks will also catch it.
 */
using System;
using ZenlaNia.Resources;

namespace ZenlaNia.Garvetro
{
    public class BackgroundTaskConcatenationException : ApplicationException
    {
        public override string Message
        {
            get { return Strings.BackgroundTaskConcatenationExceptionMessage; }
        }
    }

    /// <summary>
    /// Deriving from UnauthorizedAccessException means handlers for access errors also catch this,
    /// and they can read ProjectKey to learn which project failed.
    /// </summary>
    public class CloudProjectNotFoundException : UnauthorizedAccessException
    {
        public CloudProjectNotFoundException(string projectKey)
        {
            ProjectKey = projectKey;
        }

        public override string Message
        {
            get { return "Cloud project not found."; }
        }

        public string ProjectKey
        { get; }
    }

    public class CloudSaveForbiddenException : ApplicationException
    {
        public override string Message
        {
            get { return "Save forbidden."; }
        }
    }

    public class DetachedEntitiesFoundException : InvalidOperationException
    {
        public override string Message
        {
            get { return "Project can't be copied when there are detached entities!"; }
        }
    }

    public class FreeLicenseLimitationExceededException : Exception
    {
        #region Variables
        private ProjectType _projectType;
        #endregion

        public override string Message
        {
            get
            {
                // Only DesktopSqlServer gets the database-server text; every other project type,
                // cloud included, gets the local-project text.
                if (_projectType == ProjectType.DesktopSqlServer)
                {
                    return ZenlaNia.Resources.Strings.LicenseLimitationExceededFreeDBServerProject;
                }
                else
                {
                    return ZenlaNia.Resources.Strings.LicenseLimitationExceededFreeLocalProject;
                }
            }
        }

        public FreeLicenseLimitationExceededException(ProjectType projectType) 
        {
            _projectType = projectType;
        }
    }
    public class LocationIsDirectoryException : Exception
    {
    }

    public class MaxAttachmentSizeExceededException : InvalidOperationException
    {
        /// <summary>
        /// The message is formatted from maxSize alone; the size argument does not appear in it.
        /// </summary>
        public MaxAttachmentSizeExceededException(double maxSize, double size) : base(StringUtility.FormatString(Strings.ExceptionMaxAttachmentSizeExceeded, maxSize))
        {
        }
    }

    public class NotAllProjectsClosedException : InvalidOperationException
    {
        #region Variables
        /// <summary>
        /// Used by the parameterless constructor; the other constructor lets callers supply their
        /// own text.
        /// </summary>
        private const string _message = "You need to close all projects before performing this action.";
        #endregion
        #region Constructors
        public NotAllProjectsClosedException() : base(_message)
        { }

        public NotAllProjectsClosedException(string message) : base(message)
        { }
        #endregion
    }

    public class ProjectSaveDisabledByAnotherUserException : ApplicationException
    {
        #region Constructors
        public ProjectSaveDisabledByAnotherUserException(string userName)
        {
            UserName = userName;
        }
        #endregion

        #region Properties
        public override string Message
        {
            // UserName can change after construction, and the message always shows its current
            // value.
            get { return "Saving the project is currently disabled by " + UserName; }
        }

        public string UserName { get; set; }
        #endregion
    }

    public class SaveTaskAlreadyRunningException : ApplicationException
    {
        public override string Message
        {
            get { return "A SaveProjectBackgroundTask is already running!"; }
        }
    }
}
