using System;
using System.IO;

namespace ZenlaNia.Garvetro
{
	public enum LinkedResourceType
	{
		Empty,
		AbsoluteFileUri,
		RelativeFileUri,
		RemoteUri,
		AttachmentFile,
		AttachmentRemote,
		AttachmentLink,
		Attachment,
		EmbeddedFile,
		File,
		NotAnUri,
		RemotePdf
	}

	/// <summary>
	/// The address of a file or web resource that a location or knowledge item points to, as typed: an absolute or
	/// relative path, a file name in the project's attachments folder, or a URI.
	/// </summary>
	[Serializable]
	public sealed partial class LinkedResource : IEquatable<LinkedResource>
	{
		public LinkedResource(string originalString)
		{
			OriginalString = originalString?.Trim() ?? string.Empty;
			LinkedResourceType = Classify(OriginalString);
			if (LinkedResourceType == LinkedResourceType.AttachmentFile || LinkedResourceType == LinkedResourceType.AttachmentRemote) LinkedResourceStatus = LinkedResourceStatus.Attached;
		}

		public string OriginalString { get; private set; }

		/// <summary>Set by hand where the address turns out to be no path (e.g. <see cref="LinkedResourceType.NotAnUri"/>).</summary>
		public LinkedResourceType LinkedResourceType { get; set; }

		/// <summary>Where the file stands on its way into the project; set by the attaching tasks.</summary>
		public LinkedResourceStatus LinkedResourceStatus { get; internal set; }

		/// <summary>The file was attached while the project's attachments folder was the fallback folder; it is moved once the folder is back.</summary>
		public bool AttachmentFolderWasInFallbackMode { get; set; }

		/// <summary>Where a copy of the file stands for now (e.g. in a backup's temporary folder); overrides <see cref="UriString"/>.</summary>
		public string TemporaryUriString { get; set; }

		/// <summary>The local copy of a remote file, once caching has completed.</summary>
		public string CacheFilePath { get; private set; }

		public CachingStatus CachingStatus { get; set; }

		/// <summary>The address as URI text (file paths as file: URIs); the original text when it is no URI.</summary>
		public string UriString => TemporaryUriString ?? Resolve(true)?.ToString() ?? OriginalString;

		/// <summary>The file is now in the attachments folder at <paramref name="destinationPath"/>: the address becomes its file name.</summary>
		internal void SetAttachingCompleted(string destinationPath)
		{
			OriginalString = Path.GetFileName(destinationPath);
			LinkedResourceType = LinkedResourceType.AttachmentFile;
			TemporaryUriString = null;
			LinkedResourceStatus = LinkedResourceStatus.Attached;
			ParentInternal?.NotifyChange();
		}

		/// <summary>Attaching failed or was cancelled; the address stays as it was and the status shows the error (the task reports the message).</summary>
		internal void SetAttachingFailed(string message, Exception exception = null)
		{
			LinkedResourceStatus = LinkedResourceStatus.GenericError;
		}

		internal void SetCachingCompleted(string cacheFilePath)
		{
			CacheFilePath = cacheFilePath;
			CachingStatus = CachingStatus.Cached;
		}

		internal void SetCachingFailed()
		{
			CacheFilePath = null;
			CachingStatus = CachingStatus.NotCached;
		}

		/// <summary>Sets <see cref="CachingStatus"/> from whether the cached copy is still on disk; a running caching stays.</summary>
		public void RefreshCachingStatus()
		{
			if (CachingStatus == CachingStatus.Caching) return;
			CachingStatus = CacheFilePath != null && File.Exists(CacheFilePath) ? CachingStatus.Cached : CachingStatus.NotCached;
		}

		public static bool IsNullOrEmpty(LinkedResource linkedResource) => linkedResource == null || linkedResource.LinkedResourceType == LinkedResourceType.Empty;

		public Uri Resolve() => Resolve(false);

		/// <summary>The address as URI; an attachment (or cover) name and a relative path are taken from the folders of the entity's
		/// project that holds the address (<see cref="ParentInternal"/>), else they stay relative.</summary>
		/// <param name="ignoreErrors">Return null instead of throwing when the text is no address.</param>
		public Uri Resolve(bool ignoreErrors)
		{
			switch (LinkedResourceType)
			{
				case LinkedResourceType.Empty:
					return null;
				case LinkedResourceType.RemoteUri:
					return new Uri(OriginalString, UriKind.Absolute);
				case LinkedResourceType.AbsoluteFileUri:
					return Uri.TryCreate(OriginalString, UriKind.Absolute, out var uri) && uri.IsFile ? uri : new Uri(Path.GetFullPath(OriginalString));
				case LinkedResourceType.RelativeFileUri:
				case LinkedResourceType.AttachmentFile:
					var relative = new Uri(OriginalString.Replace('\\', '/'), UriKind.Relative);
					var project = ParentInternal?.GarvetroEntity?.Project;
					if (project == null) return relative;
					return LinkedResourceType == LinkedResourceType.AttachmentFile
						? new Uri(Path.Combine(project.Addresses.GetFolderPath(ParentInternal.GarvetroFolder), OriginalString))
						: project.Addresses.GetAbsoluteUri(relative, out _) ?? relative;
				default:
					if (ignoreErrors) return null;
					throw new UriFormatException("Not an address: " + OriginalString);
			}
		}

		static LinkedResourceType Classify(string text)
		{
			if (text.Length == 0) return LinkedResourceType.Empty;
			if (text.IndexOfAny(Path.GetInvalidPathChars()) >= 0) return LinkedResourceType.NotAnUri;
			var hasDrive = text.Length > 2 && char.IsLetter(text[0]) && text[1] == ':' && (text[2] == '\\' || text[2] == '/');
			if (hasDrive || text.StartsWith("\\\\", StringComparison.Ordinal) || text.StartsWith("/", StringComparison.Ordinal)) return LinkedResourceType.AbsoluteFileUri;
			if (Uri.TryCreate(text, UriKind.Absolute, out var uri))
				return uri.IsFile ? LinkedResourceType.AbsoluteFileUri : LinkedResourceType.RemoteUri;
			if (text.IndexOf('/') >= 0 || text.IndexOf('\\') >= 0) return LinkedResourceType.RelativeFileUri;
			return Path.HasExtension(text) ? LinkedResourceType.AttachmentFile : LinkedResourceType.NotAnUri;
		}

		public static implicit operator LinkedResource(string text) => string.IsNullOrEmpty(text) ? null : new LinkedResource(text);

		/// <summary>The resource as written (<see cref="ToString"/>); null for none.</summary>
		public static explicit operator string(LinkedResource linkedResource) => linkedResource?.ToString();

		public static bool operator ==(LinkedResource a, LinkedResource b) => ReferenceEquals(a, b) || (!ReferenceEquals(a, null) && a.Equals(b));

		public static bool operator !=(LinkedResource a, LinkedResource b) => !(a == b);

		public bool Equals(LinkedResource other) => !ReferenceEquals(other, null) && string.Equals(OriginalString, other.OriginalString, StringComparison.Ordinal);

		public override bool Equals(object obj) => Equals(obj as LinkedResource);

		public override int GetHashCode() => OriginalString.GetHashCode();

		public override string ToString() => OriginalString;
	}

	public static class LinkedResourceExtensions
	{
		/// <summary>As <see cref="LinkedResource.IsNullOrEmpty(LinkedResource)"/>, called on the resource.</summary>
		public static bool IsNullOrEmpty(this LinkedResource linkedResource) => LinkedResource.IsNullOrEmpty(linkedResource);
	}
}
