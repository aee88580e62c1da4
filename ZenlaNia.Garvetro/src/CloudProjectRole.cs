/*
 * Represents a user's role on a cloud project, serialized through data contract attributes, which
 * Json.NET also honours. The embedded CloudProjectEntry is not a data member itself. Instead,
 * private properties expose its name, key, colour scheme and data center under flat member names,
 * so they read and write the entry's fields during serialization.
 */
using Newtonsoft.Json;
using ZenlaNia.Azure;
using ZenlaNia.Drawing;
using System.Runtime.Serialization;

namespace ZenlaNia.Garvetro
{
    [DataContract]
    public class CloudProjectRole
    {
        #region Constructors
        /// <summary>
        /// Json.NET builds instances through this constructor; it creates the entry first so the
        /// flattened setters below have a target.
        /// </summary>
        [JsonConstructor]
        private CloudProjectRole() 
        {
            ProjectEntry = new CloudProjectEntry();
        }
        #endregion

        #region Properties
        #region Common
        [DataMember]
        public bool Confirmed { get; set; }

        [DataMember]
        public string Key { get; private set; }

        [DataMember]
        public ProjectRoleType? ProjectRoleType { get; private set; }

        public CloudProjectEntry ProjectEntry { get; private set; }
        #endregion

        #region Compatibility
        #region ColorSchemeIdentifier
        [DataMember(Name = "ColorSchemeIdentifier")]
        private ColorSchemeIdentifier? DataContractProjectColorSchemeIdentifier
        {
            get
            {
                return ProjectEntry.ColorSchemeIdentifier;
            }
            set
            {
                // A missing or null scheme in the data falls back to Blue, so the entry always
                // ends up with a concrete value.
                ProjectEntry.ColorSchemeIdentifier = value ?? Drawing.ColorSchemeIdentifier.Blue;
            }
        }
        #endregion

        #region DataCenter
        [DataMember(Name = "ProjectDataCenter")]
        private DataCenter? DataContractProjectDataCenter
        {
            get { return ProjectEntry.DataCenter; }
            set { ProjectEntry.DataCenter = value; }
        }
        #endregion

        #region Key
        [DataMember(Name = "ProjectKey")]
        private string DataContractProjectKey
        {
            get { return ProjectEntry.Key; }
            set { ProjectEntry.Key = value; }
        }
        #endregion

        #region Name
        [DataMember(Name = "ProjectName")]
        private string DataContractProjectName
        {
            get
            {
                return ProjectEntry.Name;
            }
            set
            {
                ProjectEntry.Name = value;
            }
        }
        #endregion
        #endregion
        #endregion
    }
}
