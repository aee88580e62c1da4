using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ZenlaNia.Garvetro.DataExchange;

namespace ZenlaNia.Garvetro.Citations
{
	public static partial class BibTeXDocument
	{
		/// <summary>
		/// Writes the BibTeX entries of the references that the manuscript cites, in the order of first citation (with crossref the books after their chapters), to its
		/// bibliography file, in the transformer's encoding (UTF-8 by default). False, with no file written, when none of
		/// the manuscript's keys is a reference's.
		/// </summary>
		public static bool Create(LaTeXDocument document, Transformer transformer, IEnumerable<Reference> references)
		{
			var cited = BibTeXHelper.InExportOrder(AnalyzeBibliography(null, document, references).Values.Where(reference => reference != null).Distinct(), transformer?.BibTeXExportSettings);
			if (cited.Count == 0) return false;

			var text = new StringBuilder();
			var keysWritten = new Dictionary<Reference, string>();
			foreach (var reference in cited)
			{
				if (text.Length > 0) text.Append(transformer?.BibTeXExportSettings?.UseUnixFormat == true ? "\n" : "\r\n");
				text.Append(BibTeXHelper.CreateBibTeXEntry(reference, transformer, keysWritten, cited));
			}
			var encoding = transformer?.RecordLayout?.EncodingResolved ?? new UTF8Encoding(false);
			File.WriteAllText(document.BibliographyFileName, text.ToString(), encoding is UTF8Encoding ? new UTF8Encoding(false) : encoding);
			return true;
		}
	}
}
