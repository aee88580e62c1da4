/*
 * Holds the settings for an export: a project name, a transformer id and a reference selection,
 * plus reference and project lists that Json.NET skips when serializing.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Persistence;
using System.Xml;

namespace ZenlaNia.Garvetro.DataExchange
{
	public class CommonExportDataExchangeProperty : DataExchangeProperty, IExportDataExchangeProperty
	{
		[JsonConstructor]
		public CommonExportDataExchangeProperty()
		{
		}

		[JsonIgnore]
		public IEnumerable<Reference> ExportReferences { get; set; }
		[JsonIgnore]
		public IEnumerable<UserProject> UserProjects { get; set; }
		public ReferenceSelection ReferenceSelection { get; set; }

		/// <summary>
		/// The copy carries only the three serialized values, so ExportReferences and UserProjects
		/// stay unset on the clone.
		/// </summary>
		public override DataExchangeProperty Clone()
		{
			return new CommonExportDataExchangeProperty()
			{
				ProjectName = this.ProjectName,
				TransformerId = this.TransformerId,
				ReferenceSelection = this.ReferenceSelection
			};
		}
		protected override void LoadDetails(XmlReader r)
		{
		}
	}
}
