// Stand-in for Microsoft.Office.Interop.Excel (the Excel COM interop assembly; Excel is a host
// program and not rebuilt). Only the members the program calls. Starting Excel fails with the
// COMException that a machine without Excel gives, so callers take their path without Excel.
using System.Collections;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
	public interface Application
	{
		Workbooks Workbooks { get; }
		void Quit();
	}

	public class ApplicationClass : Application
	{
		const int RegdbEClassNotRegistered = unchecked((int)0x80040154);

		public ApplicationClass()
		{
			throw new COMException("Excel is not installed on this machine (class not registered).", RegdbEClassNotRegistered);
		}

		public Workbooks Workbooks => null;

		public void Quit()
		{
		}
	}

	public interface Workbooks
	{
		Workbook Open(string Filename, object UpdateLinks, object ReadOnly, object Format, object Password, object WriteResPassword, object IgnoreReadOnlyRecommended, object Origin, object Delimiter, object Editable, object Notify, object Converter, object AddToMru, object Local, object CorruptLoad);
	}

	public interface Workbook
	{
		Sheets Sheets { get; }
		void Close(object SaveChanges, object Filename, object RouteWorkbook);
	}

	public interface Sheets : IEnumerable
	{
	}

	public interface Worksheet
	{
		string Name { get; }
		Range UsedRange { get; }
		Range Cells { get; }
	}

	public interface Range
	{
		Range Cells { get; }
		Range Columns { get; }
		Range Rows { get; }
		int Count { get; }
		object Text { get; }
		object this[object RowIndex, object ColumnIndex] { get; }
	}
}
