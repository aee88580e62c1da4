/*
 * Combines a database permission and a license permission into one resolved permission, records
 * which side caused a restriction, and turns that into a message the user can read.
 * InitializeAsync in DesktopProjectConfiguration creates one per configuration. Setting
 * DbPermission or LicensePermission to a new value logs a trace and runs
 * EvaluatePermissionResolved, which rewrites PermissionResolved and then RestrictionReason.
 * ErrorMessage and IsReadyToOpenAsync read PermissionResolved and RestrictionMessage back. Every
 * setter traces through the configuration's ConnectionIdentifier, which goes through ProjectType.
 * So DbPermission should be set only after the configuration's project info exists, since
 * ProjectType throws when no info and no Project are present.
 */
using ZenlaNia.ApplicationInsights;
using System;
using System.Linq;
using ZenlaNia.Resources;
using System.IO;
using System.Security.Principal;
using System.Security.AccessControl;

namespace ZenlaNia.Garvetro
{
	/// <summary>
	/// Datatype to access permission information' for projects.
	/// </summary>
	public class ProjectPermissionInfo
	{
        #region Fields
        
        ProjectDbPermission _dbPermission;
		bool _ignoreLicense;
		LicensePermission _licensePermission;
		ProjectPermissionResolved _permissionResolved;
		/// <summary>
		/// Typed as Enum so it can hold a ProjectDbPermission, a LicensePermission, a
		/// ProjectPermissionResolved, or null when nothing is restricted.
		/// </summary>
		Enum _restrictionReason;

        #endregion


        #region Constructors
        
        /// <summary>
        /// The back-reference is used for the project identifier in traces and for the project type
        /// and file path in RestrictionMessage.
        /// </summary>
        internal ProjectPermissionInfo(DesktopProjectConfiguration desktopConfiguration) => DesktopProjectConfiguration = desktopConfiguration;

        #endregion


        #region Properties

        /// <summary>
        /// Gets or sets the project database already retrieved permissions.
        /// </summary>
        public ProjectDbPermission DbPermission
        {
            get => _dbPermission;
            internal set
            {
                // Setting the value it already holds returns early, with no trace and no
                // re-evaluation.
                if (value == _dbPermission)
                    return;

                _dbPermission = value;
                Telemetry.TrackTrace($"{nameof(ProjectPermissionInfo)} > Setting FilePermission", SeverityLevel.Verbose, ("FilePermission", _dbPermission), ("Project", DesktopProjectConfiguration.ConnectionIdentifier));
                EvaluatePermissionResolved();
            }
        }

        /// <summary>
        /// Gets or sets whether the license policy should be ignored.
        /// </summary>
        internal bool IgnoreLicense
        {
            // Set from the ignoreLicense argument of InitializeAsync right after construction.
            get => _ignoreLicense;
            set => _ignoreLicense = value;
        }

        /// <summary>
        /// Determines if a project is loaded with read permissions because of the user has an unlimited reader license.
        /// </summary>
        internal bool IsLicensedAsUnlimitedReader
        {
            get;
            set;
        }

        /// <summary>
        /// Gets ore sets the licensed retrieved permissions.
        /// </summary>
        public LicensePermission LicensePermission
        {
            get
            {
                return _licensePermission;
            }
            internal set
            {
                // As with DbPermission, an unchanged value skips the trace and the re-evaluation.
                if (value == _licensePermission)                
                    return;               
                else
                    _licensePermission = value;

                if (DesktopProjectConfiguration != null)
                    Telemetry.TrackTrace($"{nameof(ProjectPermissionInfo)} > Setting {nameof(LicensePermission)}", SeverityLevel.Verbose, (nameof(LicensePermission), value), ("Project", DesktopProjectConfiguration.ConnectionIdentifier));
                else
                    Telemetry.TrackTrace($"{nameof(ProjectPermissionInfo)} > Setting {nameof(LicensePermission)}", SeverityLevel.Verbose, (nameof(LicensePermission), value));

                EvaluatePermissionResolved();
            }
        }

        /// <summary>
        /// Evaluates a permission from both, db and license permission.
        /// </summary>
        public ProjectPermissionResolved PermissionResolved
        {
            get
            {
                return _permissionResolved;
            }
            private set
            {
                // Only EvaluatePermissionResolved writes this. Unlike the public setters, it
                // traces on every write, even when the value is the same.
                _permissionResolved = value;

                if (DesktopProjectConfiguration != null)
                    Telemetry.TrackTrace($"{nameof(ProjectPermissionInfo)} > Setting {nameof(PermissionResolved)}", SeverityLevel.Verbose, (nameof(PermissionResolved), value), ("Project", DesktopProjectConfiguration.ConnectionIdentifier));
                else
                    Telemetry.TrackTrace($"{nameof(ProjectPermissionInfo)} > Setting {nameof(PermissionResolved)}", SeverityLevel.Verbose, (nameof(PermissionResolved), value));
            }
        }

        /// <summary>
        /// Access to the upper level <see cref="DesktopProjectConfiguration"/>.
        /// </summary>
        public DesktopProjectConfiguration DesktopProjectConfiguration
        {
            // Assigned once in the constructor.
            get;
            private set;
        }

        /// <summary>
        /// Gets a user visible restriction message.
        /// </summary>
        public string RestrictionMessage
        {
            get
            {
                switch (PermissionResolved)
                {
                    case ProjectPermissionResolved.None:
                        // EvaluatePermissionResolved stores ProjectPermissionResolved.None as the
                        // reason when the database permission is Unknown or None. That reason
                        // matches neither type test, so those cases get the generic message in the
                        // final else.
                        if (RestrictionReason is ProjectDbPermission)
                        {
                            switch ((ProjectDbPermission)RestrictionReason)
                            {
                                case ProjectDbPermission.None:
                                    return Strings.ProjectPermissions_FilePermission_None;
                                default:
                                    return Strings.ProjectPermissions_Error_None;
                            }
                        }
                        else if (RestrictionReason is LicensePermission)
                        {
                            switch ((LicensePermission)RestrictionReason)
                            {
                                case LicensePermission.None:
                                    return Strings.ProjectPermissions_License_None;
                                default:
                                    return Strings.ProjectPermissions_Error_None;
                            }
                        }
                        else
                        {
                            return Strings.ProjectPermissions_Error_None;
                        }                        
                    case ProjectPermissionResolved.Read:
                        // Example: database Read with license Write resolves to Read with reason
                        // ProjectDbPermission.Read, so this branch then works out why the database
                        // is read-only.
                        if (RestrictionReason is ProjectDbPermission && (ProjectDbPermission)RestrictionReason == ProjectDbPermission.Read)
                        {
                            switch (DesktopProjectConfiguration.ProjectType)
                            {
                                case ProjectType.DesktopSQLite:
                                    var fileInfo = new FileInfo(DesktopProjectConfiguration.ConnectionIdentifier);
                                    // The file's read-only attribute is checked first. Then the
                                    // ACL is checked for write rights of the current Windows
                                    // identity. If neither explains it, the generic read-only text
                                    // is used.
                                    if ((fileInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                                        return Strings.ProjectPermissions_FilePermission_FileReadOnly;
                                    else if (!Path2.CheckAccess(fileInfo, WindowsIdentity.GetCurrent(), FileSystemRights.Write))
                                        return Strings.ProjectPermissions_FilePermission_AclNoWrite;
                                    else
                                        return Strings.ProjectPermissions_FilePermission_ReadOnly;
                                // SQL Server and cloud projects share one read-only message.
                                case ProjectType.DesktopSqlServer:
                                case ProjectType.DesktopCloud:
                                    return Strings.ProjectPermission_DesktopCloud_ReadOnly;
                            }
                            // Reached for any project type other than the three handled above.
                            return Strings.ProjectPermissions_FilePermission_ReadOnly;
                        }
                        else if (RestrictionReason is LicensePermission && (LicensePermission)RestrictionReason == LicensePermission.Read)
                        {
                            return Strings.ProjectPermissions_License_ReadOnly;
                        }
                        else
                        {
                            return Strings.ProjectPermissions_Error_ReadOnly;
                        }
                }
                // A Write resolution, or any other value, means no restriction, so the no-error
                // text is returned.
                return Strings.ProjectInfo_NoErrorMessage;
            }
        }

        /// <summary>
        /// Provides the first cause of a project restriction.
        /// </summary>
        public Enum RestrictionReason
        {
            get
            {
                return _restrictionReason;
            }
            private set
            {
                _restrictionReason = value;

                // Building the trace evaluates RestrictionMessage, which can touch the file system
                // for SQLite projects. That is why PermissionResolved is set before this, so the
                // message reflects the new resolution.
                if (DesktopProjectConfiguration != null)
                    Telemetry.TrackTrace($"{nameof(ProjectPermissionInfo)} > Setting {nameof(RestrictionReason)}", SeverityLevel.Verbose, (nameof(RestrictionReason), RestrictionReason), ("RestrictionMessage", RestrictionMessage), ("Project", DesktopProjectConfiguration.ConnectionIdentifier));
                else
                    Telemetry.TrackTrace($"{nameof(ProjectPermissionInfo)} > Setting {nameof(RestrictionReason)}", SeverityLevel.Verbose, (nameof(RestrictionReason), RestrictionReason), ("RestrictionMessage", RestrictionMessage));
            }
        }

        #endregion


        #region Methods

        /// <summary>
        /// Decision table. Database Unknown or None gives None whatever the license is. Database
        /// Read gives None with license None, otherwise Read. Database Write gives the license
        /// level, capped at nothing more than Write. Any combination not listed leaves both results
        /// as they were.
        /// </summary>
        internal void EvaluatePermissionResolved()
        {
            // Evaluate Resolved Permissions
            switch (_dbPermission)
            {
                case ProjectDbPermission.Unknown:
                case ProjectDbPermission.None:
                    PermissionResolved = ProjectPermissionResolved.None;
                    // Here the reason is a ProjectPermissionResolved rather than a
                    // ProjectDbPermission, which decides the message RestrictionMessage picks.
                    RestrictionReason = ProjectPermissionResolved.None;
                    return;
                case ProjectDbPermission.Read:
                    switch (_licensePermission)
                    {
                        case LicensePermission.None:
                            PermissionResolved = ProjectPermissionResolved.None;   
                            // The license is named as the cause, because a missing license blocks
                            // the project even where the database allows reading.
                            RestrictionReason = LicensePermission.None;
                            return;
                        case LicensePermission.Read:
                        case LicensePermission.Write:
                            PermissionResolved = ProjectPermissionResolved.Read;                            
                            // License Read and Write both fall to Read here, and the database is
                            // the cause because it is the tighter limit.
                            RestrictionReason = ProjectDbPermission.Read;
                            return;
                    }
                    break;
                case ProjectDbPermission.Write:
                    switch (_licensePermission)
                    {
                        case LicensePermission.None:                            
                            PermissionResolved = ProjectPermissionResolved.None;
                            RestrictionReason = LicensePermission.None;
                            return;
                        case LicensePermission.Read:
                            PermissionResolved = ProjectPermissionResolved.Read;
							// The database would allow writing, so the license is the cause of the
							// read-only state.
							RestrictionReason = LicensePermission.Read;
							return;
                        case LicensePermission.Write:
                            PermissionResolved = ProjectPermissionResolved.Write;
                            // Full access has no cause, and RestrictionMessage then returns the
                            // no-error text.
                            RestrictionReason = null;
                            return;
                    }
                    break;
            }
        }

        #endregion
    }
}
