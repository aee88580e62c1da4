using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ZenlaNia.Garvetro.DataExchange.Export.Nvivo.Models;

namespace ZenlaNia.Garvetro.DataExchange.Export.Nvivo.Services
{
	/// <summary>Writes the project's categories and a classification's layout into its NVivo database. Its implementation is the cloud host's.</summary>
	public interface ICategoryService
	{
		Task CreateAllCategoriesAsync(IEnumerable<Category> categories, Guid parentFolderId, Project project);
		Task CreateCategoryLayoutAsync(Guid classificationFolderId, CategoryLayout categoryLayout, string projectKey);
	}
}
