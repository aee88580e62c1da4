/*
 * A read-only list of placeholders whose backing list stays writable inside the assembly.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ZenlaNia.Garvetro.Citations
{
  /// <summary>
  ///   Represents a read-only collection of <see cref="RawFileFormatPlaceholder">placeholders</see>.
  /// </summary>
  public class RawFileFormatPlaceholderCollection : ReadOnlyCollection<RawFileFormatPlaceholder>
  {
    internal RawFileFormatPlaceholderCollection() : base(new List<RawFileFormatPlaceholder>()) { }

    /// <summary>
    /// Exposes the List passed to the base constructor, so internal code can add, insert and clear.
    /// </summary>
    internal List<RawFileFormatPlaceholder> Items { get { return (List<RawFileFormatPlaceholder>)base.Items; } }
  }
}
