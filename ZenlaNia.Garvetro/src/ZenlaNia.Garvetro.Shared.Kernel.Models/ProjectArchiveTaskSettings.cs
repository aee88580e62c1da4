namespace ZenlaNia.Garvetro.Shared.Kernel.Models
{
	/// <summary>What a project archive holds besides the project's data.</summary>
	public enum AttachmentArchiveMode
	{
		/// <summary>Only the addresses: the linked files stay where they are.</summary>
		LinksOnly,
		/// <summary>The addresses, and the linked files copied into the archive project's attachments.</summary>
		AttachmentsAndLinks
	}

	/// <summary>
	/// How <see cref="CreateProjectArchiveTask"/> archives a project: into which folder and file, under which
	/// project name, with or without the attachments. Null names mean "&lt;project&gt; Archive &lt;date&gt;".
	/// </summary>
	public class ProjectArchiveTaskSettings
	{
		/// <summary>The defaults: the engine's Archive folder, a zip file, with attachments, no overwriting.</summary>
		public ProjectArchiveTaskSettings(GarvetroEngine engine)
		{
			ArchiveDirectory = engine.DesktopEngineConfiguration.GetFolderPath(GarvetroFolder.Archive);
		}

		public bool AllowOverride { get; set; }

		public string ArchiveDirectory { get; set; }

		/// <summary>The archive's file name; only its name without extension is used, <see cref="FileExtension"/> is added.</summary>
		public string ArchiveFileName { get; set; }

		public AttachmentArchiveMode AttachmentArchiveMode { get; set; } = AttachmentArchiveMode.AttachmentsAndLinks;

		public string FileExtension { get; set; } = ".zip";

		/// <summary>The name of the project inside the archive, without extension.</summary>
		public string NewProjectName { get; set; }
	}
}
