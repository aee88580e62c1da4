using System;

namespace FenviRia.TurboDB
{
	/// <summary>
	/// Used by <B>TurboDBRecordChangeEventArgs</B> to specify the record action what caused the <B>RecordChanged</B> event.
	/// </summary>
	[Flags]
	public enum TurboDBRecordAction
	{
		/// <summary>A record has been inserted into table.</summary>
		Insert,
		/// <summary>A record has been updated in a table.</summary>
		Update,
		/// <summary>A record has been deleted from a table.</summary>
		Delete
	}
}
