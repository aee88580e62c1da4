using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ZenlaNia.Collections;
using ZenlaNia.Garvetro.Citations;

namespace ZenlaNia.Garvetro.Settings
{
	/// <summary>
	/// The settings of a project that each of its users has for himself: the ProjectUserSettings
	/// table of the project's database, or the cloud project's table of the signed-in user.
	/// </summary>
	[GarvetroSettings(DesktopUserSpecific = true)]
	public class ProjectUserSettings : GarvetroSettingsBase
	{
		readonly Project _project;

		public ProjectUserSettings(Project project) : base(new GarvetroSettingsProvider(project, GarvetroSettingsType.ProjectUser))
		{
			_project = project;
		}

		/// <summary>The style the user formats the project's publications with: the engine's default style while none is chosen or the chosen one is not known.</summary>
		public CitationStyle CitationStyle
		{
			get
			{
				var citationStyleManager = _project.Engine?.CitationStyleManager;
				if (citationStyleManager == null) return null;
				return (CitationStyleId == Guid.Empty ? null : citationStyleManager.Get(CitationStyleId)) ?? citationStyleManager.GarvetroDefaultCitationStyle;
			}
		}

		[DataMember]
		public Guid CitationStyleId { get { return GetValueOrGetDefault(Guid.Empty); } set { SetValue(value); } }

		/// <summary>The order of the project's reference list: by short title, the references' own order (no screen of this program chooses another).</summary>
		public IEnumerable<PropertySortDescriptor<Reference>> SortOrder => ReferenceComparer.ShortTitleAscending.GetSortDescriptors();

		/// <summary>Chooses the user's citation style; null chooses the default style.</summary>
		public void ChangeCitationStyle(KnownCitationStyle knownCitationStyle)
		{
			CitationStyleId = knownCitationStyle?.Id ?? Guid.Empty;
			OnPropertyChanged(nameof(CitationStyle));
		}
	}
}
