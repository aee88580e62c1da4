using System.Collections.Generic;
using System.Linq;
using ZenlaNia.Garvetro.Citations;

namespace ZenlaNia.Garvetro.Settings
{
	/// <summary>The LaTeX cite commands the user keeps (<see cref="BibTeXCitationKeySettings.LaTeXCiteCommands"/>), one of them active.</summary>
	public class LaTeXCiteCommandCollection : List<CiteCommand>
	{
		/// <summary>The command marked active; \cite where none is.</summary>
		public CiteCommand ActiveTeXCommand => this.FirstOrDefault(command => command.IsActive) ?? new CiteCommand { IsActive = true };
	}
}
