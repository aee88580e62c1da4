namespace ZenlaNia.Garvetro.Citations
{
    /// <summary>
    /// The file format of a document with placeholders, found from its extension. The Shell names
    /// the same formats OfficeOpenXml, OpenOffice and RichTextFormat.
    /// </summary>
    public enum DocumentFileFormat
    {
        Unknown,
        Doc,
        Docx,
        Odt,
        Rtf,
        /// <summary>A document open in Word (add-in).</summary>
        Word,
        OfficeOpenXml = Docx,
        OfficeOpenXmlTemplate = Docx,
        OpenOffice = Odt,
        RichTextFormat = Rtf
    }
}
