using System.Runtime.InteropServices;
using Aspose.Words;

namespace ZenlaNia.WordProcessing.WinWord
{
	/// <summary>A document put into a running Word as Word writes at the place it goes to.</summary>
	public static class WordDocumentUtility
	{
		/// <summary>Word's answer for a size that differs within the selection.</summary>
		const float WordUndefined = 9999999;

		/// <summary>
		/// Sets every run of the document in the font of Word's selection (its name and size, where the selection has one),
		/// so the text fits where it is dropped or pasted. A document is left as it is when there is no Word or it does not answer.
		/// </summary>
		public static void MatchToWord(this Document document, object wordApplication)
		{
			string name;
			float size;
			try
			{
				var font = (wordApplication as Microsoft.Office.Interop.Word.Application)?.Selection?.Font;
				if (font == null)
					return;
				name = font.Name;
				size = font.Size;
			}
			catch (COMException)
			{
				return;
			}

			foreach (var section in document.Sections)
				foreach (var paragraph in section.Body.Paragraphs)
					foreach (var run in paragraph.Runs)
					{
						if (!string.IsNullOrEmpty(name))
							run.Font.Name = name;
						if (size > 0 && size != WordUndefined)
							run.Font.Size = size;
					}
		}
	}
}
