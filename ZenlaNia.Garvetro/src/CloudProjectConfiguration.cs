/*
 * Holds the settings for a cloud project: filter options, operation, query string, subset and key.
 * Only the DataMember properties are serialized, so an attached Project is left out.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace ZenlaNia.Garvetro
{
	[DataContract]
	public class CloudProjectConfiguration
	{
		CloudProjectFilterOptions _filterOptions;
		CloudProjectOperation _operation;
		Project _project;
		string                _projectKey;
		string                _queryString;
		CloudProjectSubset    _subset;
		
		public CloudProjectConfiguration(string projectKey)
		{
			_projectKey = projectKey;
		}

		[DataMember]
		public CloudProjectFilterOptions FilterOptions
		{
			get { return _filterOptions;  }
			set { _filterOptions = value; }
		}

		[DataMember]
		public CloudProjectOperation Operation
		{
			get { return _operation;  }
			set { _operation = value; }
		}

		public Project Project
		{
			get       { return _project;     }
			internal set { _project = value; }
		}

		[DataMember]
		public string ProjectKey
		{
			// Once a Project is attached, its Key replaces the key given to the constructor, so
			// both reads and serialization follow the Project.
			get        { return Project == null ? _projectKey : Project.Key.ToString(); }
			private set { _projectKey = value;  }
		}

		[DataMember]
		public string QueryString
		{
			get       { return _queryString;     }
			set { _queryString = value; }
		}

		[DataMember]
		public CloudProjectSubset Subset
		{
			get       { return _subset;     }
			set { _subset = value; }
		}

		#region Constructors

		/// <summary>
		/// Json.NET uses this parameterless constructor when deserializing. It leaves every field
		/// unset until the serializer fills it.
		/// </summary>
		[JsonConstructor]
		internal CloudProjectConfiguration()
		{
		}
		#endregion
	}
}
