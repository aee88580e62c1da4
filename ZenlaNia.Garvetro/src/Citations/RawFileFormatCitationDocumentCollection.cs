using System;
using System.Collections.ObjectModel;

namespace ZenlaNia.Garvetro.Citations
{
  /// <summary>
  ///   Represents a collection <see cref="RawFileFormatCitationDocument">raw file format documents</see>.
  /// </summary>
  public class RawFileFormatCitationDocumentCollection : Collection<RawFileFormatCitationDocument>
  {
    #region Constructors

    /// <summary>
    ///   Initializes a new instance of the <see cref="RawFileFormatCitationDocumentCollection" /> class.
    /// </summary>
    public RawFileFormatCitationDocumentCollection() { }

    /// <summary>
    ///   Initializes a new instance of the <see cref="RawFileFormatCitationDocumentCollection" /> class.
    /// </summary>
    internal RawFileFormatCitationDocumentCollection(RawFileFormatPublication parent)
    {
    }

    #endregion

    #region Methods

    /// <summary>
    ///   Gets a <see cref="RawFileFormatCitationDocument" /> whose <see cref="RawFileFormatCitationDocument.FileName" /> property matches the
    ///   one provided.
    /// </summary>
    /// <param name="fileName">The name of the document to find.</param>
    /// <returns>The <see cref="RawFileFormatCitationDocument" /> whose <see cref="RawFileFormatCitationDocument.FileName" /> property is equal to <c>fileName</c>.</returns>
    public RawFileFormatCitationDocument FindFileName(string fileName)
    {
      // Return the document
      foreach (var document in this)
      {
        // Compared ordinally and case-insensitively. The first match is returned, or null if there
        // is none.
        if (StringComparer.OrdinalIgnoreCase.Compare(document.FileName, fileName) != 0) continue;
        return document;
      }

      return null;
    }

    /// <summary>
    /// Throws if the document is not in the collection. The index is a position after removal:
    /// moving to Count - 1 puts the document last. The current index, or one out of range,
    /// does nothing.
    /// </summary>
    public void Move(int index, RawFileFormatCitationDocument document)
    {
      if (!Contains(document))
      {
        throw new ArgumentOutOfRangeException("document", document, "This collection does not contain this document.");
      }
      var oldIndex = IndexOf(document);
      if (index == oldIndex || index < 0 || index >= Count) return;

      RemoveAt(oldIndex);
      Insert(index, document);
    }

    #endregion
  }
}
