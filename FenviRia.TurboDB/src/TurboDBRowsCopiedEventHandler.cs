using System;

namespace FenviRia.TurboDB
{
	/// <summary>
	/// Represents the method that will handle the <see cref="TurboDBBulkCopy.TurboDBRowsCopied"/> even of a <see cref="TurboDBBulkCopy"/> object.
	/// </summary>
  public delegate void TurboDBRowsCopiedEventHandler(
    Object sender,
    TurboDBRowsCopiedEventArgs e);
}
