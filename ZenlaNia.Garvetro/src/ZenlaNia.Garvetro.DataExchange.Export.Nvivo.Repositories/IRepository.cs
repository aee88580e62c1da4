using System.Threading.Tasks;

namespace ZenlaNia.Garvetro.DataExchange.Export.Nvivo.Repositories
{
	/// <summary>Writes items of one kind into a project's NVivo database. Its implementation is the cloud host's.</summary>
	public interface IRepository<T>
	{
		Task CreateAsync(T item, string projectKey);
	}
}
