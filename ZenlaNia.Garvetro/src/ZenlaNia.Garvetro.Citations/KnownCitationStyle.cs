using System;

namespace ZenlaNia.Garvetro.Citations
{
    /// <summary>
    /// A citation style the style manager knows of, by its file; the style itself is loaded on
    /// demand.
    /// </summary>
    public class KnownCitationStyle
    {
        internal KnownCitationStyle(CitationStyle citationStyle)
        {
            Id = citationStyle.Id;
            Name = citationStyle.Name;
            FileName = citationStyle.FileName;
        }

        public Guid Id { get; private set; }

        public string Name { get; private set; }

        public string FileName { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
