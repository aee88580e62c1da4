/*
 * Builds file names and destination paths for attachments of references and knowledge items, and
 * turns separator values into strings. Each CreateUniqueAttachmentFile overload first asks
 * GetAttachmentName for a proposed name. In DesktopCloud projects the name is returned without
 * touching the disk, after a check against remote attachment locations for non-cover reference
 * attachments. In other projects the matching project folder is ensured and the name is handed to
 * Path2.CreateUniqueFile. The string-based GetAttachmentName does the shared work of picking,
 * cleaning, truncating and suffixing the name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ZenlaNia.Garvetro.Metadata;
//using ZenlaNia.Garvetro.Models; (nothing of it is used here)
using ZenlaNia.Garvetro.Settings;
//using ZenlaNia.Storage.DataTransferObjects; (nothing of it is used here)

namespace ZenlaNia.Garvetro
{
    public static class AttachmentNameUtility2
    {
        private const int DefaultMaxLength = 192;

        /// <summary>
        /// Creates a unique attachment name for a <see cref="Reference"/>.
        /// </summary>
        /// <param name="reference">The <see cref="Reference"/>.</param>
        /// <param name="fileNameOrExtension">File name with extension or the file extension.</param>
        /// <param name="naming">The <see cref="AttachmentNaming"/>.</param>
        /// <param name="attachmentType"></param>
        /// <returns></returns>
        internal static string CreateUniqueAttachmentFile(this Reference reference, string fileNameOrExtension, AttachmentNaming naming, AttachmentType attachmentType)
        {
            if (reference == null)
                throw new ArgumentNullException(nameof(reference));

            // The name is worked out before the project type is checked, so both the cloud branch
            // and the folder branch start from the same proposal.
            var attachmentName = reference.GetAttachmentName(fileNameOrExtension, naming);

            //prevent duplicated file names for desktop cloud projects
            if (reference.Project.ProjectType == ProjectType.DesktopCloud)
            {
                if (attachmentType == AttachmentType.Cover)
                {
                    // Cover names in cloud projects are returned as proposed, with no duplicate
                    // check.
                    return attachmentName;
                }
                // Other cloud attachments are compared only against this reference's remote
                // locations, not against any folder.
                return GetUniqueFilenameForLocationInCloud(reference, attachmentName);
            }

            DirectoryInfo folder;
            // Covers and ordinary attachments go to different project folders; each folder is
            // created if needed before its path is read.
            if (attachmentType == AttachmentType.Cover)
            {
                reference.Project.Addresses.EnsureFolderExists(GarvetroFolder.Covers);
                folder = new DirectoryInfo(reference.Project.Addresses.GetFolderPath(GarvetroFolder.Covers));
            }
            else
            {
                reference.Project.Addresses.EnsureFolderExists(GarvetroFolder.Attachments);
                folder = new DirectoryInfo(reference.Project.Addresses.GetFolderPath(GarvetroFolder.Attachments));
            }

            // The copy task opens the returned value with File.Create, so in the folder branch it
            // is used as a full destination path.
            return Path2.CreateUniqueFile(folder, attachmentName);
        }

        /// <summary>
        /// Creates a unique attachment name for a <see cref="KnowledgeItem"/>.
        /// </summary>
        /// <param name="knowledgeItem">The <see cref="KnowledgeItem"/>.</param>
        /// <param name="fileNameOrExtension">File name with extension or the file extension.</param>
        /// <param name="naming">The <see cref="AttachmentNaming"/>.</param>
        /// <returns></returns>
        internal static string CreateUniqueAttachmentFile(this KnowledgeItem knowledgeItem, string fileNameOrExtension, AttachmentNaming naming)
        {
            if (knowledgeItem == null)
                throw new ArgumentNullException(nameof(knowledgeItem));

            // A knowledge item linked to a reference takes the reference's naming rules inside
            // GetAttachmentName.
            var attachmentName = knowledgeItem.GetAttachmentName(fileNameOrExtension, naming);

            //prevent duplicated file names for desktop cloud projects
            if (knowledgeItem.Project.ProjectType == ProjectType.DesktopCloud)
                return attachmentName;

            // No cloud check against remote locations is made for knowledge items; in cloud
            // projects the proposal comes back unchanged.
            knowledgeItem.Project.Addresses.EnsureFolderExists(GarvetroFolder.Attachments);
            return Path2.CreateUniqueFile(new DirectoryInfo(knowledgeItem.Project.Addresses.GetFolderPath(GarvetroFolder.Attachments)), attachmentName);
        }

        /// <summary>
        /// Gets the name of the <see cref="Reference"/> attachment.
        /// </summary>
        /// <param name="reference">The <see cref="Reference"/>.</param>
        /// <param name="fileNameOrExtension">File name with extension or a file extension.</param>
        /// <param name="naming">The <see cref="AttachmentNaming"/>.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"><paramref name="reference"/> is null.</exception>
        internal static string GetAttachmentName(this Reference reference, string fileNameOrExtension, AttachmentNaming naming)
        {
            if (reference == null)
                throw new ArgumentNullException(nameof(reference));

            // An empty proposition makes the string overload fall back to the source file name, so
            // every mode except Rename names the file after its source.
            var proposition = String.Empty;

            if (naming == AttachmentNaming.Rename)
            {
                // Only ShortTitle is configured, so GetNamePart always takes its default branch
                // here and reads the value through the property descriptor.
                var namePartsConfiguration = new List<ReferencePropertyId> { ReferencePropertyId.ShortTitle };

                var referencePropertyIdAndNamePartPairs = namePartsConfiguration
                    .Select(propertyId => new { propertyId, namePart = GetNamePart(reference, propertyId) });

                // Parts that are blank, or become blank once periods are stripped, are dropped;
                // periods are removed so no part can look like an extension.
                var cleanNameParts = referencePropertyIdAndNamePartPairs
                    .Where(a => !String.IsNullOrWhiteSpace(a.namePart))
                    .Select(a => new { a.propertyId, namePart2 = a.namePart.Replace(".", "") })
                    .Where(a => !String.IsNullOrWhiteSpace(a.namePart2))
                    .Select(a => a.namePart2);

                // Parts are joined with "-"; with the single ShortTitle part, a title "Intro. to
                // Logic" gives "Intro to Logic".
                proposition = String.Join(FileNameSeparator.Dash.ToStringSeparator(), cleanNameParts);
            }

            // The reference's own rename settings decide the length limit, even when the caller
            // passed a knowledge item.
            return GetAttachmentName(proposition, fileNameOrExtension, reference.Project.Engine.Settings.Rename);
        }

        private static string GetAttachmentName(this KnowledgeItem knowledgeItem, string fileNameOrExtension, AttachmentNaming naming)
        {
            if (knowledgeItem == null)
                throw new ArgumentNullException(nameof(knowledgeItem));

            // The delegation happens before the Default mapping below, so a linked item's naming
            // is handled entirely by the reference overload.
            if (knowledgeItem.Reference != null)
                return knowledgeItem.Reference.GetAttachmentName(fileNameOrExtension, naming);

            //For knowledge elements without linked reference
            if (naming == AttachmentNaming.Default)
                naming = knowledgeItem.Project.Engine.Settings.Rename.IsAutoGenerated ? AttachmentNaming.Auto : AttachmentNaming.OriginalFileName;

            var proposition = String.Empty;

            // Default was just mapped to Auto or OriginalFileName, never to Rename, so only an
            // explicit Rename builds a proposition from the item's text.
            if (naming == AttachmentNaming.Rename)
            {
                proposition = String.IsNullOrEmpty(knowledgeItem.ImageDescription) ? knowledgeItem.CoreStatement : knowledgeItem.ImageDescription;
                // If both the image description and the core statement are null, the proposition
                // stays null and the source file name is used instead.
                proposition = proposition?.Replace(".", "");
            }

            return GetAttachmentName(proposition, fileNameOrExtension, knowledgeItem.Project.Engine.Settings.Rename);
        }

        internal static string GetAttachmentName(string proposition, string fileNameOrExtension, RenameSettings settings)
        {
            var hasAutoProposition = false;
            // A configured MaxNameLength is used only when IsAutoGenerated is true; null settings
            // also fall back to 192.
            var maxLength = settings?.IsAutoGenerated == true ? settings.MaxNameLength : DefaultMaxLength;
            // For example, a configured limit of 10 becomes 15.
            maxLength = Math.Max(maxLength, 15);//Ensure maxLength is at least 15 chars
            // Works for both forms of input: "report.pdf" and ".pdf" both give ".pdf".
            var extension = Path.GetExtension(fileNameOrExtension);

            if (String.IsNullOrEmpty(proposition))
            {
                // Input ".pdf" has no name part, so a random name is generated instead.
                proposition = Path.GetFileNameWithoutExtension(fileNameOrExtension);

                if (String.IsNullOrEmpty(proposition))
                    proposition = Path.GetFileNameWithoutExtension(Path.GetRandomFileName());

                // Marks names taken from the source file so that any periods inside them survive
                // when the extension is added below.
                hasAutoProposition = true;
            }

            proposition = System.IO.Path2.GetValidFileName(StringUtility.Clean(proposition));
            // The limit covers only the name part; the extension is added afterwards, so the
            // result can be longer than maxLength.
            proposition = StringUtility.Truncate(proposition, maxLength, true);

            if (!String.IsNullOrEmpty(extension))
            {
                // An auto name such as "my.report" from "my.report.pdf" gets ".pdf" appended;
                // ChangeExtension would turn it into "my.pdf". Rename propositions have had their
                // periods removed, so ChangeExtension only adds the extension to them.
                if (hasAutoProposition)
                    proposition += extension;
                else
                    proposition = Path.ChangeExtension(proposition, extension);
            }

            return proposition;
        }

        private static string GetNamePart(Reference reference, ReferencePropertyId propertyId)
        {
            switch (propertyId)
            {
                case ReferencePropertyId.AuthorsOrEditorsOrOrganizations:
                    // Uses the last name of the first author, editor or organization, or null when
                    // there are none.
                    return reference.AuthorsOrEditorsOrOrganizations.FirstOrDefault()?.LastName;
                case ReferencePropertyId.Periodical:
                    return reference.Periodical?.StandardAbbreviation;
                default:
                    // Every other property is read as a string through its descriptor.
                    return ReferencePropertyDescriptor.GetPropertyDescriptor(propertyId).GetValueAsString(reference);
            }
        }

        private static string GetUniqueFilenameForLocationInCloud(Reference reference, String originalFileName)
        {
            // Attributes are fetched for every remote location first, so the FileName comparisons
            // below use their current properties.
            var locations = reference.Locations.Where(i => i.Address.LinkedResourceType == LinkedResourceType.AttachmentRemote).ToList();
            locations.ForEach(i => i.Address.FetchAttributes());

            // Comparison ignores case, so "Paper.pdf" counts as a duplicate of "paper.pdf".
            var amountOfDuplicateFiles = locations.Count(i => i.Address.Properties?.FileName?.Equals(originalFileName, StringComparison.OrdinalIgnoreCase) == true);

            //Return original FileName unless there is a duplicate
            if (amountOfDuplicateFiles == 0)
                return originalFileName;

            var duplicateFileNameFound = true;
            var newFileName = string.Empty;

            // Numbering starts one above the duplicate count: one match for "a.pdf" tries "a
            // (2).pdf", then "a (3).pdf" if that is also taken. The loop ends because the list of
            // locations is finite.
            while (duplicateFileNameFound)
            {
                amountOfDuplicateFiles++;
                newFileName = String.Format("{0} ({1}){2}", Path.GetFileNameWithoutExtension(originalFileName), amountOfDuplicateFiles, Path.GetExtension(originalFileName));
                duplicateFileNameFound = locations.Any(i => i.Address.Properties?.FileName?.Equals(newFileName, StringComparison.OrdinalIgnoreCase) == true);
            }

            return newFileName;
        }

        public static string ToStringSeparator(this FileNameSeparator separator)
        {
            switch (separator)
            {
                case FileNameSeparator.Period:
                    return ".";
                case FileNameSeparator.Dash:
                    return "-";
                case FileNameSeparator.Underline:
                    return "_";
                case FileNameSeparator.Comma:
                    return ",";
                default:
                    // Unknown separators map to an empty string, so joined parts would run
                    // together.
                    return String.Empty;
            }
        }
    }
}
