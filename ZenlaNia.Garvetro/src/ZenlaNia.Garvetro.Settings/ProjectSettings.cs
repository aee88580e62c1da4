using System;
using System.Runtime.Serialization;
using ZenlaNia.Drawing;

namespace ZenlaNia.Garvetro.Settings
{
	/// <summary>
	/// The settings of a project that all its users share. They are kept with the project: the
	/// ProjectSettings table of its database (SQLite or SQL Server) or the cloud project's settings
	/// table, under "ProjectSettings_&lt;property&gt;_1".
	/// </summary>
	[GarvetroSettings(CloudSync = true)]
	public class ProjectSettings : GarvetroSettingsBase
	{
		public ProjectSettings(Project project) : base(new GarvetroSettingsProvider(project, GarvetroSettingsType.Project)) { }

		/// <summary>
		/// Brings the project's bibliography grouping sets up to date when a project is opened. The project holds
		/// none in this build (the first commit has no grouping-set model), so there is nothing to update.
		/// </summary>
		public System.Threading.Tasks.Task CheckForBibliographyGroupingSetUpdatesAsync() => System.Threading.Tasks.Task.CompletedTask;

		/// <summary>The folder of the project's attachments; empty for the default folder beside the project.</summary>
		[DataMember]
		public string AttachmentsFolderPath { get { return GetValueOrGetDefault(string.Empty); } set { SetValue(value); } }

		/// <summary>Whether annotations made in the preview are written into the PDF file.</summary>
		[DataMember]
		public bool AutoExportPdfAnnotations { get { return GetValueOrGetDefault(false); } set { SetValue(value); } }

		/// <summary>The id of the project's local cache; made once, on first use, and kept.</summary>
		[DataMember]
		public Guid CacheId
		{
			get
			{
				var cacheId = GetValueOrGetDefault(Guid.Empty);
				if (cacheId == Guid.Empty) CacheId = cacheId = Guid.NewGuid();
				return cacheId;
			}
			set { SetValue(value); }
		}

		public ColorScheme ColorScheme => ColorSchemes.GetColorScheme(ColorSchemeIdentifier);

		[DataMember]
		public ColorSchemeIdentifier ColorSchemeIdentifier { get { return GetValueOrGetDefault(ColorSchemeIdentifier.MonochromeBlue); } set { SetValue(value); } }

		/// <summary>Whether the project's times are stored as UTC (all projects made by this version).</summary>
		[DataMember]
		public bool IsUtc { get { return GetValueOrGetDefault(false); } set { SetValue(value); } }

		/// <summary>The searches kept with the project (the search form's saved searches).</summary>
		[DataMember]
		public System.Collections.Generic.List<Search.SavedSearch> SavedSearches => GetValueOrCreateInstance<System.Collections.Generic.List<Search.SavedSearch>>();
	}
}
