/*
 * Moves attachment files of a project to the recycle bin, but only when no library location, file
 * knowledge item or reference cover path in the project still points at the same address. The
 * single and batch methods build that in-use address list the same way. Both catch
 * NullReferenceException and pass it to HandleIgnorableException instead of letting it propagate.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ZenlaNia.Garvetro.Shell
{
  public static class ElectronicAddressUriUtility
  {
    public static bool DeleteAttachmentSafe(this ElectronicAddressUri addressUri, Project project)
    {
      try
      {
        // Null URIs and any address kind other than Attachment are refused before the project is
        // read.
        if (addressUri == null || addressUri.AddressInfo != ElectronicAddressInfo.Attachment) return false;

        // Distinct drops only exact duplicates, while the check below ignores case, so "A.pdf" in
        // the project blocks deleting "a.pdf".
        var addresses = project.AllLocations.Where(location => location.LocationType == LocationType.Library).Select(location => (string)location.Address)
                        .Concat(project.AllKnowledgeItems.Where(knowledgeItem => knowledgeItem.KnowledgeItemType == KnowledgeItemType.File).Select(knowledgeItem => (string)knowledgeItem.Address))
                        .Concat(project.References.Where(reference => !string.IsNullOrEmpty((string)reference.CoverPath)).Select(reference => (string)reference.CoverPath))
                        .Distinct().ToList();

        // An attachment whose address is still used by the project is kept and reported as not
        // deleted.
        if (addresses.Any(item => item.Equals(addressUri.Address, StringComparison.OrdinalIgnoreCase))) return false;
        if (!File.Exists(addressUri.AbsoluteUri.GetLocalPathSafe())) return false;

        var shell = ProjectShell.GetShell(project);
        // Without a shell for the project nothing is moved and false is returned.
        if (shell == null) return false;
        shell.MoveFileToRecycleBin(addressUri.AbsoluteUri.GetLocalPathSafe(), true);

        return true;
      }
      catch (NullReferenceException e)
      {
        // A null project, shell or address in the list ends here with false.
        e.HandleIgnorableException();
        return false;
      }
    }

    public static void DeleteAttachmentsSafe(this IEnumerable<ElectronicAddressUri> addressUris, Project project)
    {
      try
      {
        if (addressUris == null) return;
        // The filter is deferred, so Any and the foreach each run it over addressUris again.
        var attachmentsUris = addressUris.Where(item => item != null && item.AddressInfo == ElectronicAddressInfo.Attachment);
        if (!attachmentsUris.Any()) return;

        var addresses = project.AllLocations.Where(location => location.LocationType == LocationType.Library).Select(location => (string)location.Address)
                        .Concat(project.AllKnowledgeItems.Where(knowledgeItem => knowledgeItem.KnowledgeItemType == KnowledgeItemType.File).Select(knowledgeItem => (string)knowledgeItem.Address))
                        .Concat(project.References.Where(reference => !string.IsNullOrEmpty((string)reference.CoverPath)).Select(reference => (string)reference.CoverPath))
                        .Distinct().ToList();

        foreach (var attachmentUri in attachmentsUris)
        {
          // Each attachment is judged on its own: a referenced or missing file is skipped and the
          // loop goes on.
          if (!addresses.Where(address => address.Equals(attachmentUri.Address, StringComparison.OrdinalIgnoreCase)).Any() &&
          File.Exists(attachmentUri.AbsoluteUri.GetLocalPathSafe()))
          {
            var shell = ProjectShell.GetShell(project);
            if (shell != null) shell.MoveFileToRecycleBin(attachmentUri.AbsoluteUri.GetLocalPathSafe(), true);
          }
        }
      }
      catch (NullReferenceException e)
      {
        // A null hit partway through stops the batch, and files moved before it stay in the
        // recycle bin.
        e.HandleIgnorableException();
      }
    }
  }
}
