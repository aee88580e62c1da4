using System.Linq;
using ZenlaNia.Drawing;

namespace ZenlaNia.Garvetro.Citations
{
    /// <summary>
    /// A reference formatted as text units. The formats: in the text "(Miller/Smith 2019, 12–14)",
    /// in a footnote "Miller/Smith 2019: Title, 12–14.", in the bibliography
    /// "Miller, Smith (2019): Title." with the title in italics.
    /// </summary>
    public abstract class Citation
    {
        protected Citation(Reference reference)
        {
            Reference = reference;
        }

        public Reference Reference { get; private set; }

        /// <summary>
        /// The authors' last names, else the editors' (an edited book), else the organizations'.
        /// </summary>
        internal static string GetPersons(Reference reference, string separator)
        {
            var persons = reference.Authors.Any() ? reference.Authors : reference.Editors.Any() ? reference.Editors : reference.Organizations;
            var names = persons.Select(person => person.LastName).Where(name => !string.IsNullOrEmpty(name)).ToList();
            return string.Join(separator, names);
        }

        /// <summary>
        /// The year field, else the first four-digit year of the date, else the parent reference's (a chapter's book), else "n.d.".
        /// </summary>
        internal static string GetYear(Reference reference)
        {
            var year = YearResolvedHelper.BuildYearResolved(reference, false, Reference.YearResolvedFilter);
            return string.IsNullOrEmpty(year) ? "n.d." : year;
        }

        internal static string GetTitle(Reference reference)
        {
            return string.IsNullOrEmpty(reference.Title) ? reference.ShortTitle : reference.Title;
        }

        /// <summary>
        /// The bibliography entry; the final full stop is left out when includeFinalCharacter is
        /// false, so a separator can take its place.
        /// </summary>
        internal static TextUnitCollection GetBibliographyTextUnits(Reference reference, bool includeFinalCharacter)
        {
            var textUnits = new TextUnitCollection();
            var persons = GetPersons(reference, ", ");
            if (!string.IsNullOrEmpty(persons)) textUnits.Add(new LiteralTextUnit(persons + " ", FontStyle.Regular));
            textUnits.Add(new LiteralTextUnit("(" + GetYear(reference) + "): ", FontStyle.Regular));
            textUnits.Add(new LiteralTextUnit(GetTitle(reference), FontStyle.Italic));
            if (includeFinalCharacter) textUnits.Add(new LiteralTextUnit(".", FontStyle.Regular));
            return textUnits;
        }
    }
}
