using System;
using System.IO;

namespace ZenlaNia.Garvetro
{
	// The attaching half of LinkedResource: it starts the tasks that copy, move or download a file into the
	// project's attachments folder, so it comes in with the GarvetroEngine cycle and those task classes.
	public sealed partial class LinkedResource
	{
		[NonSerialized]
		BackgroundTask _attachingTask;

		/// <summary>The stored attributes of the file: its file name (a cloud attachment's blob keeps it as its content disposition).</summary>
		public LinkedResourceProperties Properties { get; } = new LinkedResourceProperties();

		/// <summary>Reads a cloud attachment's attributes from its blob (<see cref="Properties"/>).</summary>
		public void FetchAttributes()
		{
			if (LinkedResourceType != LinkedResourceType.AttachmentRemote) return;
			var blobProperties = new global::Azure.Storage.Blobs.Specialized.BlockBlobClient(Resolve(true)).GetProperties().Value;
			Properties.FileName = LinkedResourceUtility.FileNameFromContentDisposition(blobProperties.ContentDisposition);
		}

		/// <summary>The entity that holds this address; its project decides the attachments folder.</summary>
		internal IHasLinkedResourceInternal ParentInternal { get; set; }

		/// <summary>The entity's linked resource, handed out with the entity as its parent (the attaching tasks reach the project through it).</summary>
		internal static LinkedResource WithParent(LinkedResource linkedResource, IHasLinkedResourceInternal parent)
		{
			if (linkedResource != null) linkedResource.ParentInternal = parent;
			return linkedResource;
		}

		/// <summary>The address for a copy of its entity in <paramref name="project"/> (<see cref="GarvetroEntityCloneOptions.LinkedResourceCloneOption"/>):
		/// its own resource with the same address (Clone, Zeroout: the file is not copied with it), or none (Skip). A file in the folders
		/// of this entity's project (an attachment or cover by its name, a path relative to the attachments folder) is given to a copy in
		/// another project (Clone) as the file's full path, so that project can attach it.</summary>
		internal LinkedResource CloneFor(LinkedResourceCloneOption option, Project project)
		{
			if (option == LinkedResourceCloneOption.Skip) return null;
			var source = ParentInternal?.GarvetroEntity.Project;
			if (option == LinkedResourceCloneOption.Clone && source != null && source != project
				&& (LinkedResourceType == LinkedResourceType.AttachmentFile || LinkedResourceType == LinkedResourceType.RelativeFileUri)
				&& Resolve(true) is Uri uri && uri.IsAbsoluteUri)
				return new LinkedResource(uri.LocalPath);
			return new LinkedResource(OriginalString);
		}

		/// <summary>Copies (or moves) the linked file into the project's attachments folder, named as <paramref name="naming"/> says; completes when it is there.</summary>
		public async System.Threading.Tasks.Task AttachLinkedFileAsync(bool move, AttachmentNaming naming)
		{
			AttachmentAction = move ? AttachmentAction.Move : AttachmentAction.Copy;
			AttachmentNaming = naming;
			LinkedResourceStatus = LinkedResourceStatus.None;
			var task = GetAttachingTask();
			if (task != null) await task.AwaitBackgroundTask();
		}

		internal AttachmentAction AttachmentAction { get; set; } = AttachmentAction.Copy;

		internal AttachmentNaming AttachmentNaming { get; set; } = AttachmentNaming.Auto;

		internal int LastProgress { get; set; }

		/// <summary>
		/// The task that brings the file into the attachments folder: the running one if any, else a new one that is started
		/// (a download for a remote address, a copy or move of a local file). Null when the file is attached already; the failed
		/// one after a failed attach, until <see cref="AttachLinkedFileAsync"/> asks for it again.
		/// </summary>
		public BackgroundTask GetAttachingTask()
		{
			if (_attachingTask != null && LinkedResourceStatus.HasFlag(LinkedResourceStatus.Attaching)) return _attachingTask;
			if (LinkedResourceStatus.HasFlag(LinkedResourceStatus.GenericError)) return _attachingTask;
			if (LinkedResourceStatus == LinkedResourceStatus.Attached) return null;
			_attachingTask = LinkedResourceType == LinkedResourceType.RemoteUri || LinkedResourceType == LinkedResourceType.AttachmentRemote
				? (BackgroundTask)new DownloadRemoteAttachmentTask(this)
				: new CopyOrMoveFileAttachmentTask(this);
			LinkedResourceStatus = LinkedResourceStatus.Attaching;
			_attachingTask.Start();
			return _attachingTask;
		}

		/// <summary>
		/// Moves the attached file from <paramref name="oldAttachmentsFolderUri"/> into the project's current attachments
		/// folder; <see cref="GetAttachingTask"/> gives the running move.
		/// </summary>
		public void MoveToNewAttachmentsFolderAsync(Uri oldAttachmentsFolderUri)
		{
			var folder = oldAttachmentsFolderUri.LocalPath;
			OriginalString = Path.Combine(folder, OriginalString);
			LinkedResourceType = LinkedResourceType.AbsoluteFileUri;
			AttachmentFolderWasInFallbackMode = false;
			AttachmentAction = AttachmentAction.Move;
			AttachmentNaming = AttachmentNaming.OriginalFileName;
			LinkedResourceStatus = LinkedResourceStatus.None;
			GetAttachingTask();
		}
	}

	/// <summary>The stored attributes of a linked file (<see cref="LinkedResource.Properties"/>).</summary>
	public sealed class LinkedResourceProperties
	{
		public string FileName { get; set; }
	}
}
