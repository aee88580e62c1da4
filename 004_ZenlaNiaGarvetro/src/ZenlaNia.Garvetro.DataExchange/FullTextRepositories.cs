using System;
using System.Threading;
using System.Threading.Tasks;
using ZenlaNia.Garvetro.BackOffice;

namespace ZenlaNia.Garvetro.DataExchange
{
	/// <summary>
	/// The source a reference's full text was found in.
	/// </summary>
	public enum FullTextProvider
	{
		None,
		LocalOpenUrlResolver,
		EBSCO,
		HAL,
		JSTOR,
		RightFind,
		ScienceDirect
	}

	/// <summary>
	/// Where transformers are looked up by id.
	/// </summary>
	public interface ITransformerRepository
	{
		Task<Transformer> GetByIdAsync(Guid id, CancellationToken cancellationToken);
	}
}
