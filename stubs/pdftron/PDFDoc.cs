// Stand-in for PDFTron's PDFNet SDK (commercial, not served): a PDF document as OpenUrlFullTextHelper uses it to merge
// downloaded parts into one file. Written from that caller; PDFsharp reads, joins and writes the files.
using System;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

namespace pdftron.PDF
{
	public class PDFDoc : IDisposable
	{
		public enum InsertFlag
		{
			e_none
		}

		readonly PdfDocument _document;

		/// <summary>A new, empty document.</summary>
		public PDFDoc()
		{
			_document = new PdfDocument();
		}

		/// <summary>The document in the file, opened for taking its pages.</summary>
		public PDFDoc(string path)
		{
			_document = PdfReader.Open(path, PdfDocumentOpenMode.Import);
		}

		/// <summary>The files here carry no encryption that needs a handler.</summary>
		public void InitSecurityHandler()
		{
		}

		public int GetPageCount() => _document.PageCount;

		/// <summary>Copies the pages <paramref name="startPage"/> to <paramref name="endPage"/> (from 1) of <paramref name="source"/> to page index <paramref name="index"/> (the end at most).</summary>
		public void InsertPages(int index, PDFDoc source, int startPage, int endPage, InsertFlag flag)
		{
			index = Math.Max(0, Math.Min(index, _document.PageCount));
			for (var page = startPage; page <= endPage; page++)
				_document.Pages.Insert(index++, source._document.Pages[page - 1]);
		}

		public void Save(string path, SDF.SDFDoc.SaveOptions options)
		{
			_document.Save(path);
		}

		public void Dispose()
		{
			_document.Dispose();
		}
	}
}

namespace pdftron.SDF
{
	public class SDFDoc
	{
		[Flags]
		public enum SaveOptions
		{
			e_remove_unused = 1
		}
	}
}
