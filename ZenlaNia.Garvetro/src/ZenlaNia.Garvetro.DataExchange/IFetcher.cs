using System;
using System.Threading;
using System.Threading.Tasks;

namespace ZenlaNia.Garvetro.DataExchange
{
	/// <summary>
	/// Reads records from one source (a file, a catalogue, a database) as the transformer describes
	/// it. Context is an object the fetcher owns while it runs and disposes with itself.
	/// </summary>
	public interface IFetcher : IDisposable
	{
		IDisposable Context { get; set; }

		DataExchangeProperty DataExchangeProperty { get; set; }

		string Query { get; set; }

		Transformer Transformer { get; set; }

		IFetchResultSet Fetch();

		Task<IFetchResultSet> FetchAsync(CancellationToken token);
	}
}
