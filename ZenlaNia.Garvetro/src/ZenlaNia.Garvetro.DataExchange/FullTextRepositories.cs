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
	/// A full-text source that finds the PDF of a reference from its electronic locations (HAL, Elsevier).
	/// </summary>
	public interface IFullTextRepository
	{
		string Name { get; }

		/// <summary>How many lookups may run at once; -1 for no limit.</summary>
		int MaxDegreeOfParallelism { get; }

		bool IgnoreOpenAccessResults { get; }

		void BeforeLookupStarts();

		/// <summary>The PDF link found for the reference; null if there is none.</summary>
		Task<OpenUrlResolveResultInfo> GetAsync(Reference reference, OpenUrlFullTextHelper helper, bool downloadPdf, CancellationToken token, IProgress<PercentageAndTextProgressInfo> progress);
	}

	/// <summary>
	/// Where transformers are looked up by id.
	/// </summary>
	public interface ITransformerRepository
	{
		Task<Transformer> GetByIdAsync(Guid id, CancellationToken cancellationToken);
	}
}
