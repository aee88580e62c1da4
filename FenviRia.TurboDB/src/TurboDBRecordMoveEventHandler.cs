using System;

namespace FenviRia.TurboDB
{
	/// <summary>
	/// Represents the method that will handle the <see cref="TurboDBRecordSet.RecordMoved"/> event of a <see cref="TurboDBRecordSet"/> object.
	/// </summary>
  public delegate void TurboDBRecordMoveEventHandler(
    Object sender,
    TurboDBRecordMoveEventArgs e);
}
