// Stand-in for Microsoft.Office.Interop.Word (the Word COM interop assembly; Word is a host program
// and not rebuilt). Only the members the program calls: the documents a running Word has open, the
// font at its selection, and the ranges, fields, content controls and footnotes that the Word add-in's
// placeholders live in.
using System.Collections;

namespace Microsoft.Office.Interop.Word
{
	public interface Application
	{
		Documents Documents { get; }

		Selection Selection { get; }

		object Run(string MacroName, params object[] Arguments);
	}

	public interface Selection
	{
		Font Font { get; }
	}

	public interface Font
	{
		string Name { get; }

		float Size { get; }
	}

	public interface Documents : IEnumerable
	{
		int Count { get; }
	}

	public interface Document
	{
		string Name { get; }

		string Path { get; }

		bool Saved { get; }

		Application Application { get; }

		/// <summary>The document's custom properties (a DocumentProperties collection, late bound).</summary>
		object CustomDocumentProperties { get; }

		void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument);

		Range Range(ref object Start, ref object End);
	}

	public interface Range
	{
		int Start { get; }

		int End { get; }

		string Text { get; set; }

		WdStoryType StoryType { get; }

		ContentControl ParentContentControl { get; }

		Footnotes Footnotes { get; }

		void SetRange(int Start, int End);

		void Collapse(object Direction);

		void InsertAfter(string Text);
	}

	public interface Field
	{
		Range Code { get; }

		Range Result { get; }

		void Delete();
	}

	public interface ContentControl
	{
		string Tag { get; set; }

		Range Range { get; }

		bool LockContents { get; set; }

		bool LockContentControl { get; set; }

		void Delete(bool DeleteContents);
	}

	public interface Footnotes : IEnumerable
	{
		Footnote this[int Index] { get; }
	}

	public interface Footnote
	{
		/// <summary>The footnote's text.</summary>
		Range Range { get; }

		/// <summary>The footnote's mark in the main text.</summary>
		Range Reference { get; }
	}

	public enum WdStoryType
	{
		wdMainTextStory = 1,
		wdFootnotesStory = 2,
		wdEndnotesStory = 3,
		wdCommentsStory = 4,
		wdTextFrameStory = 5
	}

	public enum WdCollapseDirection
	{
		wdCollapseEnd = 0,
		wdCollapseStart = 1
	}
}
