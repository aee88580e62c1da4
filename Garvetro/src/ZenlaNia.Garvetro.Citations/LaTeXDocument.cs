using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace ZenlaNia.Garvetro.Citations
{
	/// <summary>
	/// A TeX (LaTeX) manuscript of the TeX publication form: the citation keys that its citation commands (\cite, \citep,
	/// \nocite, \parencite, ...) use, in the order of their first use, with the files it \input's or \include's, and the
	/// BibTeX file that its \bibliography (or \addbibresource) names, where the references are exported to.
	/// </summary>
	public partial class LaTeXDocument
	{
		// A command whose name contains "cite", with up to two optional arguments, and its key list.
		static readonly Regex CitationRegex = new Regex(@"\\[A-Za-z]*cite[A-Za-z]*\*?\s*(?:\[[^\]]*\]\s*){0,2}\{(?<keys>[^}]*)\}", RegexOptions.Compiled);
		static readonly Regex BibliographyRegex = new Regex(@"\\(?:bibliography|addbibresource)\s*(?:\[[^\]]*\]\s*)?\{(?<names>[^}]*)\}", RegexOptions.Compiled);
		static readonly Regex InputRegex = new Regex(@"\\(?:input|include)\s*\{(?<name>[^}]*)\}", RegexOptions.Compiled);
		static readonly Regex CommentRegex = new Regex(@"(?<!\\)%.*$", RegexOptions.Compiled | RegexOptions.Multiline);

		readonly List<string> _citationKeys = new List<string>();

		public LaTeXDocument(string fileName)
		{
			FileName = fileName;
			BibliographyFileName = Path.ChangeExtension(fileName, ".bib");
			Read(fileName, new HashSet<string>(StringComparer.OrdinalIgnoreCase));
		}

		/// <summary>The manuscript's path.</summary>
		public string FileName { get; private set; }

		/// <summary>The BibTeX file the manuscript names (the first of its \bibliography), else &lt;manuscript&gt;.bib.</summary>
		public string BibliographyFileName { get; set; }

		/// <summary>The keys the manuscript cites, each once, in the order of first use.</summary>
		public IList<string> CitationKeys => _citationKeys.AsReadOnly();

		void Read(string fileName, HashSet<string> filesRead)
		{
			if (!filesRead.Add(Path.GetFullPath(fileName)) || !File.Exists(fileName))
				return;

			var text = CommentRegex.Replace(File.ReadAllText(fileName, Encoding.UTF8), string.Empty);
			var folder = Path.GetDirectoryName(Path.GetFullPath(FileName));

			// Keys and included files are taken in the order they stand in the text.
			var matches = CitationRegex.Matches(text).Cast<Match>()
				.Concat(InputRegex.Matches(text).Cast<Match>())
				.OrderBy(match => match.Index);

			foreach (var match in matches)
			{
				if (match.Groups["keys"].Success)
				{
					foreach (var key in match.Groups["keys"].Value.Split(','))
					{
						var trimmed = key.Trim();
						// \nocite{*} adds the whole database, not a key.
						if (trimmed.Length > 0 && trimmed != "*" && !_citationKeys.Contains(trimmed))
							_citationKeys.Add(trimmed);
					}
				}
				else
				{
					var included = Path.Combine(folder, match.Groups["name"].Value.Trim());
					if (!Path.HasExtension(included)) included += ".tex";
					Read(included, filesRead);
				}
			}

			if (BibliographyFileName == Path.ChangeExtension(FileName, ".bib"))
			{
				var bibliography = BibliographyRegex.Match(text);
				if (bibliography.Success)
				{
					var name = bibliography.Groups["names"].Value.Split(',')[0].Trim();
					if (name.Length > 0)
						BibliographyFileName = Path.Combine(folder, Path.HasExtension(name) ? name : name + ".bib");
				}
			}
		}
	}
}
