using System;

namespace FenviRia.TurboDB
{
	/// <summary>
	/// Specifies the underlying TurboDB datatype.
	/// </summary>
	public enum TurboDBType
	{
		/// <summary>ASCII characters field</summary>
		String,
		/// <summary>16 bit integer</summary>
		SmallInt,
		/// <summary>real number</summary>
		Float,
		/// <summary>unsigned 8 bit integer</summary>
		Byte,
		/// <summary>
		/// No description.
		/// </summary>
		Boolean,
		/// <summary>ccyy-mm-dd</summary>
		Date,
		/// <summary>memory management is supported</summary>
		Memo,
		/// <summary>could be only one of the set values</summary>
		Enum,
		/// <summary>
		/// Value is assigned by the database. It cannot be set through TurboDBDataRowView.
		/// </summary>
		AutoInc,
		/// <summary>relation to another table record</summary>
		Link,
		/// <summary>binary large object (to store big chunks of data)</summary>
		Blob,
		/// <summary>
		/// No description.
		/// </summary>
		Relation,
		/// <summary>hh:ss:mm:ms</summary>
		Time,
		/// <summary>long integer, 32 bit real number</summary>
		Integer,
		/// <summary>ccyy-mm-dd hh:ss:mm:ms</summary>
		DateTime,
		/// <summary>UNICODE characters</summary>
		WideString,
		/// <summary>WideString with memory management</summary>
		WideMemo,
		/// <summary>64 bit integer</summary>
		LargeInt,
		/// <summary>GUID</summary>
		Guid
	}
}
