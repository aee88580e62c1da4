/*
 * Links a project key to a desktop project configuration. Only ProjectKey carries DataMember, so
 * serialization covers the key alone, and DesktopProjectConfiguration is set only from inside the
 * assembly.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace ZenlaNia.Garvetro
{
	[DataContract]
	public class DesktopCloudProjectConfiguration
	{
		DesktopProjectConfiguration _desktopProject;
		string _projectKey;

		public DesktopCloudProjectConfiguration(string projectKey)
		{
			ProjectKey = projectKey;
		}

		public DesktopProjectConfiguration DesktopProjectConfiguration
		{
			get       { return _desktopProject;     }
			internal set { _desktopProject = value; }
		}

		[DataMember]
		public string ProjectKey
		{
			get        { return _projectKey;  }
			private set { _projectKey = value;  }
		}
	}
}
