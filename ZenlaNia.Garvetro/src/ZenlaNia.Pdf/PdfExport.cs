using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace ZenlaNia.Pdf
{
	/// <summary>The kinds of annotation of a PDF file that an export can delete before it writes the project's own.</summary>
	public enum AnnotType
	{
		/// <summary>Free-hand drawings (/Ink).</summary>
		Ink
	}

	/// <summary>What an export of a location's annotations into its PDF file does (Location.ExportPdfAsync).</summary>
	public class PdfExportOptions
	{
		/// <summary>Whether annotations of <see cref="DeleteExistingAnnotationTypes"/> already in the file are deleted first.</summary>
		public bool DeleteExistingAnnotations { get; set; }

		public AnnotType[] DeleteExistingAnnotationTypes { get; set; } = new AnnotType[0];

		/// <summary>Whether the project's annotations of the location are written into the file.</summary>
		public bool ExportGarvetroAnnotations { get; set; }

		/// <summary>Whether the file's own annotations are kept (those not deleted).</summary>
		public bool ExportDocumentAnnotations { get; set; } = true;

		/// <summary>The password of a protected file.</summary>
		public string Password { get; set; }

		/// <summary>Whether the file's modification date is set.</summary>
		public bool UpdateMetadata { get; set; }
	}

	/// <summary>The permissions that a PDF file's security can deny.</summary>
	[Flags]
	public enum DocumentPermissions
	{
		None = 0,
		[Description("modify the document")]
		ModifyDocument = 1,
		[Description("add or change annotations")]
		Annotations = 2
	}

	/// <summary>The file's security denies what the export needs.</summary>
	public class DocumentPermissionViolationException : Exception
	{
		public DocumentPermissionViolationException(DocumentPermissions violationPermissions)
			: base("The PDF file does not permit to " + violationPermissions.FindDescription() + ".")
		{
			ViolationPermissions = violationPermissions;
		}

		public DocumentPermissions ViolationPermissions { get; }
	}

	/// <summary>The file is protected and the password is missing or wrong.</summary>
	public class DocumentSecurityException : Exception
	{
		public DocumentSecurityException(string message, Exception innerException) : base(message, innerException) { }
	}

	public static class DocumentPermissionsExtensions
	{
		/// <summary>The descriptions of the permissions, joined with "and" (e.g. "modify the document and add or change annotations").</summary>
		public static string FindDescription(this DocumentPermissions permissions)
		{
			var descriptions = Enum.GetValues(typeof(DocumentPermissions)).Cast<DocumentPermissions>()
				.Where(permission => permission != DocumentPermissions.None && permissions.HasFlag(permission))
				.Select(permission => typeof(DocumentPermissions).GetField(permission.ToString()).GetCustomAttribute<DescriptionAttribute>()?.Description ?? permission.ToString());
			return string.Join(" and ", descriptions);
		}
	}
}
