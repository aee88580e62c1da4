/*
 * Builds local file paths for attachments of references and knowledge items in the project's
 * attachments folder. It either derives a name from item data or keeps the given name, then
 * appends the extension. ProposeFileName supplies the reference-based name from its short title
 * and the rename settings, and GetValue reads the property. The knowledge-item overload may call
 * the reference overload, and the object overload dispatches to either. Every path that is
 * produced ends in Path2.GetUniqueFilePath within the project's attachments folder.
 */
using ZenlaNia.Garvetro.Metadata;
using ZenlaNia.Garvetro.Settings;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ZenlaNia.Garvetro
{
	public static class FileNameUtility
	{
		public static string ProposeLocalFilePath(Reference reference, string fileNameOrExtension, bool renameWithOptions = true)
		{
			if (reference == null)
				throw new ArgumentNullException(nameof(reference));
			if (string.IsNullOrEmpty(fileNameOrExtension))
				throw new ArgumentNullException(nameof(fileNameOrExtension));


			// fileNameOrExtension can be ...
			// ... a filename, e.g. "Author Title ...": This will keep the name, but resolve conflicts by adding numbers.
			// ... a file name with extension, e.g. "Author Title ....PDF": Same as above.
			// ... an extension, e.g. ".PDF": This will build a filename from common reference properties like author and title.


			string fileName;
			bool renameExistingFileName;
			string extension;

			// With renaming, a reference name replaces the given name whenever the reference has a
			// short title. For example, short title "Smith 2020" with ".pdf" gives "Smith
			// 2020.pdf". Only when that yields nothing is the given name kept or a random one
			// made.
			if (renameWithOptions)
			{
				// The filename is without extension:
				fileName = ProposeFileName(reference);
				// Set to true only when the whole given name, extension included, becomes
				// fileName. That stops the extension from being appended a second time.
				renameExistingFileName = false;

				// If there is no filename given, invent a random one:
				if (string.IsNullOrEmpty(fileName))
				{
					// "Test.pdf" => "Test"
					if (string.IsNullOrEmpty(Path.GetFileNameWithoutExtension(fileNameOrExtension)))
					{
						// ".pdf" => "XYZ"
						fileName = Path.GetFileNameWithoutExtension(Path.GetRandomFileName());
					}
					else
					{
						fileName = fileNameOrExtension;
						renameExistingFileName = true;
					}
				}

				// With an empty short title, "Test.pdf" keeps fileName "Test.pdf" as it stands,
				// while ".pdf" gives a random name plus ".pdf".
				extension = Path.GetExtension(fileNameOrExtension);
				if (!string.IsNullOrEmpty(extension) && renameExistingFileName == false)
					fileName += extension;
			}
			else
			{
				// Does not rename by given options
				fileName = Path.GetFileName(fileNameOrExtension);
				extension = Path.GetExtension(fileNameOrExtension);
				// A bare extension such as ".pdf" equals its own extension, so it gets a random
				// name instead of becoming a hidden-style name like ".pdf".
				if (string.IsNullOrEmpty(fileName) || extension == fileNameOrExtension)
					fileName = Path.GetFileNameWithoutExtension(Path.GetRandomFileName());

				// Appends the extension only if it is missing, so "Test.pdf" stays "Test.pdf"
				// instead of becoming "Test.pdf.pdf".
				if (!fileName.EndsWith(Path.GetExtension(fileNameOrExtension)))
					fileName += Path.GetExtension(fileNameOrExtension);
			}

			return Path2.GetUniqueFilePath(new DirectoryInfo(reference.Project.Engine.DesktopEngineConfiguration.GetFolderPath(GarvetroFolder.Attachments, reference.Project)), fileName);
		}

		public static string ProposeLocalFilePath(KnowledgeItem knowledgeItem, string fileNameOrExtension, bool renameWithOptions = true)
		{
			if (knowledgeItem == null)
				throw new ArgumentNullException(nameof(knowledgeItem));
			if (string.IsNullOrEmpty(fileNameOrExtension))
				throw new ArgumentNullException(nameof(fileNameOrExtension));

			// A bare extension without renaming is routed to the reference overload with renaming
			// on, since there is no name to keep. Without a Reference the knowledge item is
			// renamed itself.
			if (renameWithOptions == false && string.IsNullOrEmpty(Path.GetFileNameWithoutExtension(fileNameOrExtension)))
				return knowledgeItem.Reference != null ? ProposeLocalFilePath(knowledgeItem.Reference, fileNameOrExtension) : ProposeLocalFilePath(knowledgeItem, fileNameOrExtension);
			else
			{
				string fileName;
				// The name comes from the image description, falling back to the core statement,
				// when there is no reference. Otherwise it is the reference overload's proposed
				// file name without its extension.
				if (renameWithOptions)
				{
					// If an knowledge item attachment has no source reference
					if (knowledgeItem.Reference == null)
						fileName = !string.IsNullOrEmpty(knowledgeItem.ImageDescription) ? knowledgeItem.ImageDescription : knowledgeItem.CoreStatement;
					else
						fileName = Path.GetFileNameWithoutExtension(ProposeLocalFilePath(knowledgeItem.Reference, fileNameOrExtension));

					// Fallback: get the filename which might already be given or use a random filename
					if (string.IsNullOrEmpty(fileName))
					{
						if (!string.IsNullOrEmpty(Path.GetFileNameWithoutExtension(fileNameOrExtension)))
							fileName = Path.GetFileNameWithoutExtension(fileNameOrExtension);
						else
							fileName = Path.GetRandomFileName();
					}
					else
					{
						// Only names derived from item or reference data are cut to 25 characters,
						// and fallback names keep their length.
						if (fileName.Length > 25)
							fileName = fileName.Substring(0, 25);
					}

					var extension = Path.GetExtension(fileNameOrExtension);
					// An input with no extension, such as "pdf", is itself taken as the extension.
					// Path.ChangeExtension then supplies the dot, giving "Name.pdf".
					if (string.IsNullOrEmpty(extension))
						extension = fileNameOrExtension;

					// Runs before ChangeExtension so that characters from the image description or
					// core statement cannot produce an invalid name.
					fileName = Path2.GetValidFileName(fileName);
					// The trailing dot keeps dots inside the name. For example, "Fig. 3" plus "."
					// with ".png" gives "Fig. 3.png" instead of "Fig.png".
					fileName = Path.ChangeExtension(fileName + ".", extension);
				}
				else
				{
					// Without renaming, the given name is kept as is, minus any directory part.
					fileName = Path.GetFileName(fileNameOrExtension);
				}

				return Path2.GetUniqueFilePath(new DirectoryInfo(knowledgeItem.Project.Engine.DesktopEngineConfiguration.GetFolderPath(GarvetroFolder.Attachments, knowledgeItem.Project)), fileName);
			}
		}

		/// <summary>
		/// Any other type, including null, yields an empty string rather than null or an exception.
		/// </summary>
		public static string ProposeLocalFilePath(object unknownItem, string fileNameOrExtension, bool renameWithOptions = true)
		{
			if (unknownItem is Reference)
				return ProposeLocalFilePath(unknownItem as Reference, fileNameOrExtension, renameWithOptions);
			else if (unknownItem is KnowledgeItem)
				return ProposeLocalFilePath(unknownItem as KnowledgeItem, fileNameOrExtension, renameWithOptions);
			else
				return string.Empty;
		}

		/// <summary>
		/// Returns null when source is null or the short title is blank. The value is cleaned and
		/// made a valid file name, then trimmed to the rename settings' MaxNameLength only if a
		/// trim type is given.
		/// </summary>
		public static string ProposeFileName(Reference source, FileNameTrimType fileNameTrimType = FileNameTrimType.None)
		{
			if (source == null)
				return null;

			var renameSettings = source.Project.Engine.Settings.Engine.Settings.Rename;

			var referencePropertyIds = new List<ReferencePropertyId>{ ReferencePropertyId.ShortTitle };

			var referencePropertyIdsStrings = referencePropertyIds.Select(id => GetValue(source, id)).ToList();
			referencePropertyIdsStrings.RemoveAll(v => string.IsNullOrWhiteSpace(v));
			// With a single property in the list, the separator from the rename settings only
			// matters once more ids are added.
			var result = string.Join(renameSettings.Separator.ToStringSeparator(), referencePropertyIdsStrings);
			if (string.IsNullOrEmpty(result))
				return null;

			result = Path2.GetValidFileName(result.Clean());

			if (fileNameTrimType != FileNameTrimType.None)
				result = Trim(result, fileNameTrimType, renameSettings.MaxNameLength);

			return result;
		}

		/// <summary>
		/// Names no longer than maxLength are returned unchanged. For example, "abcdefgh" with
		/// maxLength 5 has trimLength 3, so FromStart keeps "defgh" and FromEnd keeps "abcde". Any
		/// other trim type also returns the name unchanged.
		/// </summary>
		public static string Trim(string result, FileNameTrimType fileNameTrimType, int maxLength)
		{
			if (result.Length > maxLength)
			{
				var trimLength = result.Length - maxLength;
				switch (fileNameTrimType)
				{
					case FileNameTrimType.FromStart:
						return result.Substring(trimLength);
					case FileNameTrimType.FromEnd:
						return result.Substring(0, result.Length - trimLength);
				}
			}
			return result;
		}

		/// <summary>
		/// Returns an empty string, never null, for unset values or unhandled ids, so
		/// ProposeFileName can drop them with its whitespace filter.
		/// </summary>
		private static string GetValue(Reference reference, ReferencePropertyId propertyId)
		{
			switch (propertyId)
			{
				case ReferencePropertyId.Title:
					if (!string.IsNullOrEmpty(reference.Title))
						return reference.Title;
					break;
				case ReferencePropertyId.Periodical:
					if (reference.Periodical != null)
						return reference.Periodical.StandardAbbreviationAuto;
					break;
				case ReferencePropertyId.Subtitle:
					if (!string.IsNullOrEmpty(reference.Subtitle))
						return reference.Subtitle;
					break;
				case ReferencePropertyId.YearResolved:
					if (!string.IsNullOrEmpty(reference.YearResolved))
						return reference.YearResolved;
					break;
				case ReferencePropertyId.ShortTitle:
					if (!string.IsNullOrEmpty(reference.ShortTitle))
						return reference.ShortTitle;
					break;
				case ReferencePropertyId.AuthorsOrEditorsOrOrganizations:
					// Only the last name of the first author, editor or organization is used.
					if (reference.AuthorsOrEditorsOrOrganizations.Any())
						return reference.AuthorsOrEditorsOrOrganizations.First().LastName;
					break;
				case ReferencePropertyId.CustomField1:
					if (!string.IsNullOrEmpty(reference.CustomField1))
						return reference.CustomField1;
					break;
				case ReferencePropertyId.CustomField2:
					if (!string.IsNullOrEmpty(reference.CustomField2))
						return reference.CustomField2;
					break;
				case ReferencePropertyId.CustomField3:
					if (!string.IsNullOrEmpty(reference.CustomField3))
						return reference.CustomField3;
					break;
				case ReferencePropertyId.CustomField4:
					if (!string.IsNullOrEmpty(reference.CustomField4))
						return reference.CustomField4;
					break;
				case ReferencePropertyId.CustomField5:
					if (!string.IsNullOrEmpty(reference.CustomField5))
						return reference.CustomField5;
					break;
				case ReferencePropertyId.CustomField6:
					if (!string.IsNullOrEmpty(reference.CustomField6))
						return reference.CustomField6;
					break;
				case ReferencePropertyId.CustomField7:
					if (!string.IsNullOrEmpty(reference.CustomField7))
						return reference.CustomField7;
					break;
				case ReferencePropertyId.CustomField8:
					if (!string.IsNullOrEmpty(reference.CustomField8))
						return reference.CustomField8;
					break;
				case ReferencePropertyId.CustomField9:
					if (!string.IsNullOrEmpty(reference.CustomField9))
						return reference.CustomField9;
					break;
			}
			return string.Empty;
		}
	}
}
