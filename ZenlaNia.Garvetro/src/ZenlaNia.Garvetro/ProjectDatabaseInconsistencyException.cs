using System;

namespace ZenlaNia.Garvetro
{
	/// <summary>Thrown when loaded project data contradicts itself (e.g. an entity refers to one that is not in the project).</summary>
	[Serializable]
	public class ProjectDatabaseInconsistencyException : Exception
	{
		public ProjectDatabaseInconsistencyException(string message) : base(message) { }

		public ProjectDatabaseInconsistencyException(string message, Exception innerException) : base(message, innerException) { }
	}
}
