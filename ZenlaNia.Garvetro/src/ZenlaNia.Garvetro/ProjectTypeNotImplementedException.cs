using System;

namespace ZenlaNia.Garvetro
{
	/// <summary>The operation is not available for the project's <see cref="ProjectType"/>.</summary>
	public class ProjectTypeNotImplementedException : NotImplementedException
	{
		public ProjectTypeNotImplementedException()
			: base("The operation is not implemented for this project type.")
		{
		}
	}
}
