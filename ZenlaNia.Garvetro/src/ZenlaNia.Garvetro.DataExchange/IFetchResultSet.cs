using System.Threading;
using System.Threading.Tasks;

namespace ZenlaNia.Garvetro.DataExchange
{
	/// <summary>
	/// The records a fetcher found, each one as the raw record text that the transformer's mapping
	/// reads.
	/// </summary>
	public interface IFetchResultSet
	{
		int Count { get; }

		Task<string> GetRecordAsync(int index, CancellationToken token);
	}
}
