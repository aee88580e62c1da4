using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace ZenlaNia.Garvetro.Citations
{
	/// <summary>The BibTeX side of a TeX publication: which of the project's references the manuscript's keys stand for.</summary>
	public static partial class BibTeXDocument
	{
		/// <summary>
		/// Maps each key the manuscript cites to the project's reference with that BibTeX key (keys compare as BibTeX does,
		/// case-sensitively), or to null where no reference has it. Progress is reported per key, with the key as state.
		/// </summary>
		public static Dictionary<string, Reference> AnalyzeBibliography(BackgroundWorker worker, LaTeXDocument document, IEnumerable<Reference> references)
		{
			var referencesByKey = new Dictionary<string, Reference>();
			foreach (var reference in references)
			{
				if (!string.IsNullOrEmpty(reference.BibTeXKey) && !referencesByKey.ContainsKey(reference.BibTeXKey))
					referencesByKey.Add(reference.BibTeXKey, reference);
			}

			var result = new Dictionary<string, Reference>();
			var keys = document.CitationKeys;

			for (var i = 0; i < keys.Count; i++)
			{
				Reference reference;
				referencesByKey.TryGetValue(keys[i], out reference);
				result[keys[i]] = reference;

				if (worker != null && worker.WorkerReportsProgress)
					worker.ReportProgress((i + 1) * 100 / keys.Count, keys[i]);
			}

			return result;
		}
	}
}
