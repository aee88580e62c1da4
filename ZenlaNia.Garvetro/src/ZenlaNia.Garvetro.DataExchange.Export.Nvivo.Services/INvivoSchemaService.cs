using System.Threading.Tasks;

namespace ZenlaNia.Garvetro.DataExchange.Export.Nvivo.Services
{
	/// <summary>The schema of a project's NVivo database. Its implementation is the cloud host's.</summary>
	public interface INvivoSchemaService
	{
		Task DropSchemaAsync(string projectKey);
		Task CreateSchemaAsync(string projectKey);
	}
}
