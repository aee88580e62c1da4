using System.Collections.Generic;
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

        internal static string GetPersons(Reference reference, string separator)
        {
            var names = reference.Authors == null ? new List<string>() : reference.Authors.Select(person => person.LastName).Where(name => !string.IsNullOrEmpty(name)).ToList();
            return string.Join(separator, names);
        }

        internal static string GetYear(Reference reference)
        {
            return string.IsNullOrEmpty(reference.YearResolved) ? "o.J." : reference.YearResolved;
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
