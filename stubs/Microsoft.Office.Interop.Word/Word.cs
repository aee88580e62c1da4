// Stand-in for Microsoft.Office.Interop.Word (the Word COM interop assembly; Word is a host program
// and not rebuilt). Only the members the program calls: the documents a running Word has open and the
// font at its selection.
using System.Collections;

namespace Microsoft.Office.Interop.Word
{
	public interface Application
	{
		Documents Documents { get; }

		Selection Selection { get; }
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

		void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument);
	}
}
