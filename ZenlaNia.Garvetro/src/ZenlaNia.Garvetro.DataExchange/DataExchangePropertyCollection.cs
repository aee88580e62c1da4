using System;
using System.Collections.ObjectModel;

namespace ZenlaNia.Garvetro.DataExchange
{
	/// <summary>The engine's saved data exchanges (e.g. a TeX publication's automatic .bib export).</summary>
	public class DataExchangePropertyCollection : Collection<DataExchangeProperty>
	{
		/// <summary>A new exchange of the kind for the project (not yet added).</summary>
		public DataExchangeProperty CreateDataExchangeProperty(DataExchangeType type, Project project)
		{
			switch (type)
			{
				case DataExchangeType.File: return new FileExportDataExchangeProperty { ProjectName = project?.Name };
				default: throw new ArgumentOutOfRangeException(nameof(type));
			}
		}
	}
}
