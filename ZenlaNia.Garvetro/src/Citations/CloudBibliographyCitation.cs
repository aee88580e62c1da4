/*
 * Holds a formatted bibliography as an array of heading text units and an array of placeholder
 * citations. Each Add method copies the current array, treating null as empty, into a new list,
 * appends one item and stores a new array, so insertion order is kept and every call allocates a
 * fresh array.
 */
using System.Collections.Generic;

namespace ZenlaNia.Garvetro.Citations
{
    public class CloudBibliographyCitation
    {
        #region Properties
        public CloudTextUnit[] BibliographyHeading { get; set; }
        public CloudPlaceholderCitation[] PlaceholderCitations { get; set; }
        #endregion

        #region Methods
        public void AddHeadingTextUnit( CloudTextUnit textUnit )
        {
            List<CloudTextUnit> textUnits = new List<CloudTextUnit>();
            if( this.BibliographyHeading != null )
            {
                textUnits.AddRange( this.BibliographyHeading );
            }
            textUnits.Add( textUnit );
            this.BibliographyHeading = textUnits.ToArray( );
        }

        public void AddPlaceholderCitation( CloudPlaceholderCitation citation )
        {
            List<CloudPlaceholderCitation> placeholderCitations = new List<CloudPlaceholderCitation>();
            if( this.PlaceholderCitations != null )
            {
                placeholderCitations.AddRange( this.PlaceholderCitations );
            }
            placeholderCitations.Add( citation );
            this.PlaceholderCitations = placeholderCitations.ToArray( );
        }
        #endregion
    }
}
