using System.Collections.Generic;
using System.Threading.Tasks;
using ZenlaNia.Garvetro.DataExchange.Export.Nvivo.Models;

namespace ZenlaNia.Garvetro.DataExchange.Export.Nvivo.Services
{
	/// <summary>Writes folders into a project's NVivo database. Its implementation is the cloud host's.</summary>
	public interface IFolderService
	{
		Task CreateFolderRangeAsync(IEnumerable<Folder> folders, string projectKey);
	}
}
