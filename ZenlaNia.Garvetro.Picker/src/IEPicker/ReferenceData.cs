/*
 * Builds a display summary of a reference from XML. It walks every element, joins the last name of
 * each Person into one author string, and keeps the Id, Title, Year and ReferenceTypeId text. From
 * these it derives a validity flag and a short title, which is trimmed so that it and the
 * reference type id together fit within 70 characters. ReadXml shares the same parsing, and
 * WriteXml writes RawData back verbatim. Any exception during parsing is traced and marks the
 * object invalid.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;

namespace ZenlaNia.Garvetro.IEPicker
{
    [ComVisible( false )]
    class ReferenceData
    {
        #region CTOR
        public ReferenceData()
        {
        }

        /// <summary>
        /// Parsing happens at once and reads the reader through to its end.
        /// </summary>
        internal ReferenceData( XmlReader reader )
        {
            Load( reader );
        }
        #endregion

        #region Properties
        internal String Author { get; set; }
        internal Boolean Checked { get; set; }
        internal String Id { get; set; }
        internal Boolean IsValid { get; set; }
        internal String RawData { get; set; }
        internal String ShortTitle { get; set; }
        internal String Title { get; set; }
        internal String Year { get; set; }
        #endregion

        #region Methods
        internal void Load( XmlReader xmlReader )
        {
            try
            {
                // Used only to limit the short title's length; it is not kept on the object.
                String referenceTypeId = String.Empty;

                StringBuilder sb = new StringBuilder();

                //Find all persons (aka authors)
                while( xmlReader.Read() )
                {
                    // Only element nodes are inspected, and the loop runs until the reader is
                    // exhausted.
                    if( xmlReader.NodeType == XmlNodeType.Element )
                    {
                        switch( xmlReader.Name )
                        {
                            case "Person":
                                // The subtree confines the LastName search to this Person, so only
                                // its first LastName counts, and a Person without one adds
                                // nothing.
                                using( XmlReader r = xmlReader.ReadSubtree() )
                                {
                                    if( r.ReadToFollowing( "LastName" ) )
                                    {
                                        if( sb.Length > 0 ) sb.Append( ";" );
                                        // Each name gets a leading space, so the persons Smith and
                                        // Jones give " Smith; Jones".
                                        sb.AppendFormat( " {0}", r.ReadString() );
                                    }
                                }
                                break;
                            case "Id":
                                this.Id = xmlReader.ReadString();
                                break;
                            // The element's content is ignored because ShortTitle is derived
                            // below.
                            case "ShortTitle":
                                break;
                            case "ReferenceTypeId":
                                referenceTypeId = xmlReader.ReadString();
                                break;
                            case "Title":
                                this.Title = xmlReader.ReadString();
                                break;
                            case "Year":
                                this.Year = xmlReader.ReadString();
                                break;
                        }
                    }
                }

                this.Author = sb.ToString();
                // Author or Title alone makes the reference valid, while Year alone does not.
                this.IsValid = ( String.IsNullOrEmpty( this.Author ) == false || String.IsNullOrEmpty( this.Title ) == false );

                // The richest available combination wins. For example, author " Smith", year 2001
                // and title Foo give " Smith (2001):Foo". With one field or none, ShortTitle keeps
                // its previous value.
                if( String.IsNullOrEmpty( this.Author ) == false && String.IsNullOrEmpty( this.Title ) == false && String.IsNullOrEmpty( this.Year ) == false )
                {
                    this.ShortTitle = $"{this.Author} ({this.Year}):{this.Title}";
                }
                else if( String.IsNullOrEmpty( this.Author ) == false && String.IsNullOrEmpty( this.Year ) == false )
                {
                    this.ShortTitle = $"{this.Author} ({this.Year})";
                }
                else if( String.IsNullOrEmpty( this.Author ) == false && String.IsNullOrEmpty( this.Title ) == false )
                {
                    this.ShortTitle = $"{this.Author} :{this.Title}";
                }
                else if( String.IsNullOrEmpty( this.Year ) == false && String.IsNullOrEmpty( this.Title ) == false )
                {
                    this.ShortTitle = $"({this.Year}) :{this.Title}";
                }

                if( String.IsNullOrEmpty( referenceTypeId ) == false )
                {
                    // For example, with a 10-character type id and a 65-character short title,
                    // passes cut it to 63, 61 and then 59. At 59 plus 10 the total is within 70,
                    // and the ellipsis makes it 62.
                    Boolean tooShort = false;
                    //Truncate the short title so that it fits with the reference type into 70 characters
                    while( this.ShortTitle != null && this.ShortTitle.Length + referenceTypeId.Length > 70 )
                    {
                        this.ShortTitle = this.ShortTitle.Substring( 0, this.ShortTitle.Length - 2 );
                        tooShort        = true;
                    }

                    if( tooShort )
                    {
                        this.ShortTitle += "...";
                    }
                }
            }
            catch( Exception ex )
            {
                // Fields set before the exception keep their values.
                PickerEngine.Trace( ex, nameof( Load ) );
                this.IsValid = false;
            }
        }

        void Save( XmlWriter writer )
        {
            // The text is written without escaping, and Load never assigns RawData.
            writer.WriteRaw( RawData );
        }

        public void ReadXml( XmlReader reader )
        {
            // A repeated call rebuilds Author, but keeps any Id, Title or Year value the new input
            // lacks.
            Load( reader );
        }

        public void WriteXml( XmlWriter writer )
        {
            Save( writer );
        }
        #endregion
    }
}
