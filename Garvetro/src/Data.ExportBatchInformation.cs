/*
 * Carries the options of one export batch: strings keyed by location, the file action, two flags
 * and a target directory.
 */
using System.Collections.Generic;

namespace ZenlaNia.Garvetro.Shell
{
  public class ExportBatchInformation
  {
    public Dictionary<Location, string> Files { get; set; }
    public FileAction FileAction { get; set; }
    public bool ExportToSameFile { get; set; }
    public bool ExportMetadata { get; set; }
    public string TargetDirectory { get; set; }
  }
}
