// Stand-in for the product's WPF PDF view over PDFTron's PDFNet (a renderer, not rebuilt): the event arguments,
// selection contents and search data that the preview pane takes from the view. Written from the preview's calls
// (001 PreviewControl*.cs); only the members it reads.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using PdfSharp.Pdf.Advanced;
using PdfSharp.Pdf.Content;
using PdfSharp.Pdf.Content.Objects;
using System.IO;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

namespace ZenlaNia.Garvetro.Controls.Wpf
{
	/// <summary>What the user asked to make of a selection or a marker in the PDF.</summary>
	public enum AnnotationCreatingType
	{
		CreateReference,
		CreateIdea,
		CreateTask,
		CreateBookmarksToc,
		CreateBookmarkKeywords,
		CreateKnowledgeItemColor
	}

	/// <summary>What is selected in the view.</summary>
	public enum ContentType
	{
		/// <summary>Nothing is selected.</summary>
		None,
		/// <summary>Text selected with the quotation tool.</summary>
		QuotationSelection
	}

	/// <summary>The tool the view's pointer works with.</summary>
	public enum ToolType
	{
		TextSelection
	}

	public class Tool
	{
		internal Tool(ToolType toolType)
		{
			ToolType = toolType;
		}

		public ToolType ToolType { get; }
	}

	/// <summary>A selection of the PDF: the annotation that marks it, the page range it spans and the annotations it covers.</summary>
	public class Content
	{
		internal Content(Annotation annotation, string pageRange, IEnumerable<Annotation> sources)
		{
			Annotation = annotation;
			PageRange = pageRange;
			Sources = sources ?? new Annotation[0];
		}

		public Annotation Annotation { get; }

		public string PageRange { get; }

		public IEnumerable<Annotation> Sources { get; }
	}

	/// <summary>The layer that draws an annotation over the page; a higher ZIndex lies on top.</summary>
	public class AdornmentCanvas
	{
		internal AdornmentCanvas(Annotation annotation, int zIndex)
		{
			Annotation = annotation;
			ZIndex = zIndex;
		}

		public Annotation Annotation { get; }

		public int ZIndex { get; }
	}

	/// <summary>A text search in the PDF.</summary>
	public class PdfSearchInfo
	{
		public PdfSearchInfo(string text, bool matchCase, bool matchWholeWord)
		{
			Text = text;
			MatchCase = matchCase;
			MatchWholeWord = matchWholeWord;
		}

		public string Text { get; }

		public bool MatchCase { get; }

		public bool MatchWholeWord { get; }
	}

	/// <summary>The document open in the view, read with PDFsharp: its title, pages and the permissions its security denies.</summary>
	public class PdfViewDocument
	{
		PdfViewDocument(string path, PdfDocument document)
		{
			Path = path;
			Title = string.IsNullOrEmpty(document.Info.Title) ? System.IO.Path.GetFileName(path) : document.Info.Title;
			PageCount = document.PageCount;
			if (PageCount > 0)
			{
				PageWidth = document.Pages[0].Width.Point;
				PageHeight = document.Pages[0].Height.Point;
			}
			_pageLabels = ReadPageLabels(document);
			var security = document.SecuritySettings;
			IsAnyPermissionDenied = !(security.PermitPrint && security.PermitModifyDocument && security.PermitExtractContent
				&& security.PermitAnnotations && security.PermitFormsFill && security.PermitAssembleDocument);
		}

		/// <summary>Reads the file at <paramref name="path"/>, giving <paramref name="password"/> if the file asks for one; null when the file
		/// is protected and the password is missing or wrong.</summary>
		internal static PdfViewDocument Open(string path, string password)
		{
			var passwordGiven = false;
			var passwordRefused = false;
			PdfDocument document;
			try
			{
				document = PdfReader.Open(path, PdfDocumentOpenMode.InformationOnly, args =>
				{
					if (password is null || passwordGiven)
					{
						passwordRefused = true;
						args.Abort = true;
						return;
					}
					passwordGiven = true;
					args.Password = password;
				});
			}
			catch (PdfReaderException) when (passwordRefused)
			{
				return null;
			}
			if (document is null) return null;
			using (document) return new PdfViewDocument(path, document) { Password = passwordGiven ? password : null };
		}

		public string Path { get; }

		public string Title { get; }

		public int PageCount { get; }

		/// <summary>The first page's size in points.</summary>
		internal double PageWidth { get; } = 595;

		internal double PageHeight { get; } = 842;

		public bool IsAnyPermissionDenied { get; }

		/// <summary>The label of the page <paramref name="pageNumber"/> (from 1) that the document gives it, such as "iv" or "A-3"; null if it gives none.</summary>
		public string GetPageLabel(int pageNumber)
		{
			if (_pageLabels.Count == 0 || pageNumber < 1 || pageNumber > PageCount) return null;
			var index = pageNumber - 1;
			var range = _pageLabels.LastOrDefault(r => r.StartIndex <= index);
			if (range.Style is null && range.Prefix is null) return null;
			var number = range.Start + index - range.StartIndex;
			return (range.Prefix ?? string.Empty) + FormatNumber(number, range.Style);
		}

		readonly List<(int StartIndex, string Style, string Prefix, int Start)> _pageLabels;

		// The /PageLabels number tree of the catalog: page index ranges with a numbering style, a prefix and a first number.
		static List<(int StartIndex, string Style, string Prefix, int Start)> ReadPageLabels(PdfDocument document)
		{
			var ranges = new List<(int, string, string, int)>();
			var nums = new List<PdfItem>();
			CollectNums(document.Internals.Catalog.Elements.GetDictionary("/PageLabels"), nums, 0);
			for (var i = 0; i + 1 < nums.Count; i += 2)
			{
				if (!(nums[i] is PdfInteger startIndex)) continue;
				var label = (nums[i + 1] as PdfReference)?.Value as PdfDictionary ?? nums[i + 1] as PdfDictionary;
				if (label is null) continue;
				var style = label.Elements.GetName("/S");
				ranges.Add((startIndex.Value, string.IsNullOrEmpty(style) ? null : style.TrimStart('/'),
					label.Elements.ContainsKey("/P") ? label.Elements.GetString("/P") : null,
					label.Elements.ContainsKey("/St") ? label.Elements.GetInteger("/St") : 1));
			}
			return ranges.OrderBy(r => r.Item1).ToList();
		}

		static void CollectNums(PdfDictionary node, List<PdfItem> nums, int depth)
		{
			if (node is null || depth > 32) return;
			var array = node.Elements.GetArray("/Nums");
			if (array != null) nums.AddRange(array.Elements);
			var kids = node.Elements.GetArray("/Kids");
			if (kids != null)
				foreach (var kid in kids.Elements)
					CollectNums((kid as PdfReference)?.Value as PdfDictionary ?? kid as PdfDictionary, nums, depth + 1);
		}

		// D decimal, R and r Roman numerals, A and a letters (A to Z, then AA to ZZ ...); no style gives the prefix alone.
		static string FormatNumber(int number, string style)
		{
			switch (style)
			{
				case "D":
					return number.ToString(System.Globalization.CultureInfo.InvariantCulture);
				case "R":
					return ToRoman(number);
				case "r":
					return ToRoman(number).ToLowerInvariant();
				case "A":
					return number < 1 ? string.Empty : new string((char)('A' + (number - 1) % 26), (number - 1) / 26 + 1);
				case "a":
					return number < 1 ? string.Empty : new string((char)('a' + (number - 1) % 26), (number - 1) / 26 + 1);
				default:
					return string.Empty;
			}
		}

		static string ToRoman(int number)
		{
			var values = new[] { 1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };
			var numerals = new[] { "M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I" };
			var result = new System.Text.StringBuilder();
			for (var i = 0; i < values.Length && number > 0; i++)
				while (number >= values[i])
				{
					result.Append(numerals[i]);
					number -= values[i];
				}
			return result.ToString();
		}

		/// <summary>
		/// The numbers (from 1) of the pages whose text holds <paramref name="search"/>'s text. The text is the strings that
		/// the pages' content streams show, read as single-byte text, so text in fonts with other encodings is not found.
		/// </summary>
		internal List<int> FindPages(PdfSearchInfo search)
		{
			var pattern = Regex.Escape(search.Text);
			if (search.MatchWholeWord) pattern = @"(?<!\w)" + pattern + @"(?!\w)";
			var regex = new Regex(pattern, search.MatchCase ? RegexOptions.CultureInvariant : RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);
			var pages = new List<int>();
			using (var document = Password is null ? PdfReader.Open(Path, PdfDocumentOpenMode.Import) : PdfReader.Open(Path, Password, PdfDocumentOpenMode.Import))
			{
				for (var i = 0; i < document.PageCount; i++)
				{
					var text = new StringBuilder();
					AppendShownText(ContentReader.ReadContent(document.Pages[i]), text);
					if (regex.IsMatch(text.ToString())) pages.Add(i + 1);
				}
			}
			return pages;
		}

		static void AppendShownText(CObject content, StringBuilder text)
		{
			switch (content)
			{
				case COperator op when op.OpCode.Name == "Tj" || op.OpCode.Name == "TJ" || op.OpCode.Name == "'" || op.OpCode.Name == "\"":
					foreach (var operand in op.Operands) AppendShownText(operand, text);
					text.Append(' ');
					break;
				case CString shown:
					text.Append(shown.Value);
					break;
				case CSequence sequence:
					foreach (var item in sequence) AppendShownText(item, text);
					break;
			}
		}

		/// <summary>The password that opened the file, or null when it asked for none.</summary>
		internal string Password { get; private set; }
	}

	public class AnnotationCreatingArgs : EventArgs
	{
		internal AnnotationCreatingArgs(AnnotationCreatingType type, Content contentInfo, short relevance, bool isSourceToolMarker)
		{
			Type = type;
			ContentInfo = contentInfo;
			Relevance = relevance;
			IsSourceToolMarker = isSourceToolMarker;
		}

		public AnnotationCreatingType Type { get; }

		public Content ContentInfo { get; }

		public short Relevance { get; }

		/// <summary>The annotation comes from a marker tool (a coloured highlight) rather than a plain selection.</summary>
		public bool IsSourceToolMarker { get; }
	}

	public class AnnotationDeletingArgs : EventArgs
	{
		internal AnnotationDeletingArgs(IEnumerable<Annotation> annotations, IEnumerable<EntityLink> entityLinks)
		{
			Annotations = annotations;
			EntityLinks = entityLinks;
		}

		/// <summary>The selected annotations that nothing links to.</summary>
		public IEnumerable<Annotation> Annotations { get; }

		/// <summary>The links to the selected annotations.</summary>
		public IEnumerable<EntityLink> EntityLinks { get; }
	}

	public class DocumentClosingArgs : EventArgs
	{
		internal DocumentClosingArgs(Location location)
		{
			Location = location;
		}

		public Location Location { get; }
	}

	public class ExceptionThrowArgs : EventArgs
	{
		internal ExceptionThrowArgs(Exception exception, bool showErrorMessage, bool rethrow)
		{
			Exception = exception;
			ShowErrorMessage = showErrorMessage;
			Rethrow = rethrow;
		}

		public Exception Exception { get; }

		public bool ShowErrorMessage { get; }

		public bool Rethrow { get; }
	}

	public class PdfSearchExecutedEventArgs : EventArgs
	{
		internal PdfSearchExecutedEventArgs(PdfSearchInfo pdfSearchInfo)
		{
			PdfSearchInfo = pdfSearchInfo;
		}

		public PdfSearchInfo PdfSearchInfo { get; }
	}
}
