namespace ZenlaNia.Garvetro.Persistence
{
	/// <summary>What a project repair found and did.</summary>
	public class ProjectRepairResult
	{
		/// <summary>Data inconsistencies (orphaned links, duplicates, bad values...) were found and fixed.</summary>
		public bool InconsistenciesFound { get; set; }

		/// <summary>The report of the data repair, one block per kind of inconsistency.</summary>
		public string Log { get; set; }

		/// <summary>The file itself was damaged and had to be rebuilt.</summary>
		public bool CorruptionFound { get; set; }

		public string CorruptFilePath { get; set; }

		public string BackupFilePath { get; set; }

		public string RepairedFilePath { get; set; }
	}
}
