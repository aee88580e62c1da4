using System;

namespace FenviRia.TurboDB
{
	/// <summary>
	/// Represents the method that will handle the <see cref="TurboDBRecordSet.RecordChanged"/> event of a <see cref="TurboDBRecordSet"/> object.
	/// </summary>
  public delegate void TurboDBRecordChangeEventHandler(
    Object sender,
    TurboDBRecordChangeEventArgs e);
}
