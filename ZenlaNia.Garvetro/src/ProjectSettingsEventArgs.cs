/*
 * Event arguments that carry one ProjectSettingsType, fixed at construction and exposed read-only.
 */
using ZenlaNia.Garvetro;
using System;

namespace ZenlaNia.Garvetro
{
    public class ProjectSettingsEventArgs : EventArgs
    {
        ProjectSettingsType _projectSettingsType;

        public ProjectSettingsEventArgs(ProjectSettingsType projectSettingsType)
        {
            _projectSettingsType = projectSettingsType;
        }

        public ProjectSettingsType ProjectSettingsType
        {
            get { return _projectSettingsType; }
        }
    }
}
