using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using ZenlaNia.Garvetro.Settings;
using ZenlaNia.ApplicationInsights;

namespace ZenlaNia.Garvetro.Shell
{
	/// <summary>
	/// The settings of the desktop program itself (not the engine's): the groups that its windows read and write
	/// (<see cref="Program.Settings"/>). They are kept as XML in the user's settings folder, loaded at the start and saved when
	/// they change and at the end.
	/// </summary>
	[XmlRoot("ShellSettings")]
	public class ShellSettings
	{
		/// <summary>%APPDATA%\Garvetro\Settings\Shell.xml.</summary>
		public static string DefaultFilePath => Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "Garvetro", "Settings", "Shell.xml");

		[XmlIgnore]
		public string FilePath { get; private set; }

		public GeneralSettings General { get; set; } = new GeneralSettings();
		public MainFormSettings MainForm { get; set; } = new MainFormSettings();
		public BackupSettings Backup { get; set; } = new BackupSettings();
		public ElectronicLocationsSettings ElectronicLocations { get; set; } = new ElectronicLocationsSettings();
		public PreviewSettings Preview { get; set; } = new PreviewSettings();
		public PublicationAssistantSettings PublicationAssistant { get; set; } = new PublicationAssistantSettings();
		public WarningsSettings Warnings { get; set; } = new WarningsSettings();
		public InitialDirectoriesSettings InitialDirectories { get; set; } = new InitialDirectoriesSettings();

		static readonly XmlSerializer Serializer = new XmlSerializer(typeof(ShellSettings));

		/// <summary>Reads the settings from the file; a missing or damaged file gives the defaults (a damaged one is logged).</summary>
		public static ShellSettings Load(string filePath)
		{
			ShellSettings settings = null;
			if (File.Exists(filePath))
			{
				try
				{
					using (var reader = XmlReader.Create(filePath))
						settings = (ShellSettings)Serializer.Deserialize(reader);
				}
				catch (Exception e) when (e is InvalidOperationException || e is XmlException || e is IOException || e is UnauthorizedAccessException)
				{
					Telemetry.TrackException(e, SeverityLevel.Warning);
				}
			}
			settings = settings ?? new ShellSettings();
			settings.FilePath = filePath;
			return settings;
		}

		/// <summary>Writes the settings to their file (through a temporary file, so a failed write leaves the old one).</summary>
		public void Save()
		{
			if (string.IsNullOrEmpty(FilePath)) return;
			try
			{
				Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
				var temporaryPath = FilePath + ".tmp";
				using (var writer = XmlWriter.Create(temporaryPath, new XmlWriterSettings { Indent = true }))
					Serializer.Serialize(writer, this);
				if (File.Exists(FilePath)) File.Delete(FilePath);
				File.Move(temporaryPath, FilePath);
			}
			catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
			{
				Telemetry.TrackException(e, SeverityLevel.Warning);
			}
		}
	}

	public class GeneralSettings
	{
		/// <summary>The documents (and sets of documents) last formatted with the format publication form.</summary>
		public Settings.MruFileCollection FormatPublicationMruFiles { get; set; } = new Settings.MruFileCollection();

		/// <summary>The manuscripts last opened in the TeX publication form.</summary>
		public Settings.MruFileCollection TeXPublicationMruFiles { get; set; } = new Settings.MruFileCollection();
	}

	public class MainFormSettings
	{
		public RightPaneTab ReferencesActiveRightPaneTab { get; set; } = RightPaneTab.Preview;
		public RightPaneTab KnowledgeOrganizerActiveRightPaneTab { get; set; } = RightPaneTab.Preview;
		/// <summary>Which of the three panes each workspace shows.</summary>
		public MainFormSplitterLayout KnowledgeActiveSplitterLayout { get; set; }
		public MainFormSplitterLayout TaskPlannerActiveSplitterLayout { get; set; }
		/// <summary>The categories (their ids) expanded in each workspace's categories editor.</summary>
		public System.Collections.Generic.List<Guid> ReferenceEditorExpandedCategories { get; set; } = new System.Collections.Generic.List<Guid>();
		public System.Collections.Generic.List<Guid> KnowledgeOrganizerExpandedCategories { get; set; } = new System.Collections.Generic.List<Guid>();
		public bool ScriptErrorsSuppressed { get; set; } = true;
		// How the preview pane's knowledge item lists compose an item (the reference editor's quotations, the knowledge organizer's items): the default composition, not kept in the settings file.
		[System.Xml.Serialization.XmlIgnore]
		public ZenlaNia.Garvetro.Composition.KnowledgeItemComposition ReferenceEditorQuotationPreviewComposition { get; set; } = new ZenlaNia.Garvetro.Composition.KnowledgeItemComposition();
		[System.Xml.Serialization.XmlIgnore]
		public ZenlaNia.Garvetro.Composition.KnowledgeItemComposition KnowledgeOrganizerPreviewComposition { get; set; } = new ZenlaNia.Garvetro.Composition.KnowledgeItemComposition();
	}

	public class BackupSettings
	{
		/// <summary>Whether a backup of a local project is made when its window closes.</summary>
		public bool CreateBackup { get; set; } = true;

		/// <summary>The folder of the backups; each project gets a subfolder.</summary>
		public string FolderPath { get; set; } = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "Garvetro", "Backup");

		/// <summary>How many backups of a project are kept; the oldest beyond are deleted.</summary>
		public int NumberOfGenerations { get; set; } = 5;
	}

	public class ElectronicLocationsSettings
	{
		/// <summary>What becomes of a local file that is attached to a reference: linked, copied or moved into the project's attachments folder.</summary>
		public AttachmentAction AttachmentAction { get; set; } = AttachmentAction.Copy;

		public bool RenameWithGarvetroShortTitle { get; set; }
	}

	public class PreviewSettings
	{
		public bool IsSidebarVisible { get; set; } = true;
		public bool IsBitmapScalingActive { get; set; }
	}

	public class PublicationAssistantSettings
	{
		public Guid DefaultBibTeXTransformerId { get; set; }
	}

	public class WarningsSettings
	{
		/// <summary>Whether to warn when a project is put into a synchronized folder (Dropbox and the like).</summary>
		public bool DropBox { get; set; } = true;
	}

	/// <summary>The folder that each kind of file or folder dialog last showed (<see cref="InitialDirectoryContext"/>).</summary>
	public class InitialDirectoriesSettings
	{
		public List<InitialDirectory> Items { get; set; } = new List<InitialDirectory>();

		/// <summary>The folder last kept for the context, if it still exists; else <paramref name="defaultDirectory"/>.</summary>
		public string GetInitialDirectory(InitialDirectoryContext context, string defaultDirectory)
		{
			var path = Items.Find(item => item.Context == context)?.Path;
			return !string.IsNullOrEmpty(path) && Directory.Exists(path) ? path : defaultDirectory;
		}

		/// <summary>Keeps the folder for the context.</summary>
		public void SetInitialDirectoryContext(InitialDirectoryContext context, string path)
		{
			Items.RemoveAll(item => item.Context == context);
			Items.Add(new InitialDirectory { Context = context, Path = path });
		}
	}

	public class InitialDirectory
	{
		public InitialDirectoryContext Context { get; set; }
		public string Path { get; set; }
	}
}
