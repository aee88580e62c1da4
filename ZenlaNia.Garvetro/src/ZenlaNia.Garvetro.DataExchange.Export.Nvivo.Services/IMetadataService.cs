using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ZenlaNia.Garvetro.DataExchange.Export.Nvivo.Models;

namespace ZenlaNia.Garvetro.DataExchange.Export.Nvivo.Services
{
	/// <summary>
	/// Writes the attributes of the references' classification (ListAttributes) and their values into a project's
	/// NVivo database. Its implementation is the cloud host's.
	/// </summary>
	public interface IMetadataService
	{
		Task CreateAllAttributesAsync(Guid classificationFolderId, string projectKey);

		/// <summary>The layout columns of the classification, one for each attribute.</summary>
		List<CategoryLayoutRow> CreateCategoryLayoutColumnAttributesAsync();

		/// <summary>
		/// Writes the sources' attribute values. A list value is written once: listValueAlreadyExisted keeps the id of
		/// each (attribute, value) written so far, for all sources of the export.
		/// </summary>
		Task AssignListAttributeValueToSourcesAsync(List<MetaData> sourceMetaData, string projectKey, Dictionary<(Guid attributeId, string value), Guid> listValueAlreadyExisted, Guid memoId);
	}
}
