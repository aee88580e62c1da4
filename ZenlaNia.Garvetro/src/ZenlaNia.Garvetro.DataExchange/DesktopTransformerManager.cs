using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ZenlaNia.Garvetro.DataExchange
{
	/// <summary>
	/// The desktop engine's transformer manager: the transformer catalogue of TransformerManager,
	/// with the lookups the program's windows and the full-text search ask for.
	/// </summary>
	public class DesktopTransformerManager : TransformerManager, ITransformerRepository
	{
		internal DesktopTransformerManager(GarvetroEngine engine)
			: base(engine)
		{
		}

		/// <summary>
		/// The transformers that export BibTeX (TeX record format with export settings).
		/// </summary>
		public IEnumerable<Transformer> BibTeXExportTransformers => AllTransformers.Where(transformer => transformer.FileExportSettings != null && transformer.RecordLayout?.Format == ImportRecordFormat.TeX);

		public Transformer GetTransformer(Guid id) => GetById(id);

		Task<Transformer> ITransformerRepository.GetByIdAsync(Guid id, CancellationToken cancellationToken) => GetByIdAsync(id);
	}
}
