using System;

namespace ZenlaNia.Garvetro.Shared.Kernel.Models
{
	/// <summary>The ArchiveInfo.json that a project archive carries beside the project.</summary>
	public class ProjectArchiveInfo
	{
		public DateTime ArchiveDateTime { get; set; }

		public string OriginalProjectName { get; set; }
	}
}
