using System;

namespace ZenlaNia.Garvetro
{
	/// <summary>
	/// Gives internal code the owning entity and folder context it needs to manage attachment files
	/// behind the public Address.
	/// </summary>
	internal interface IHasLinkedResourceInternal : IHasLinkedResource
	{
		GarvetroFolder GarvetroFolder { get; }
		GarvetroEntity GarvetroEntity { get; }

		/// <summary>
		/// Generate a unique file name. Do NOT pass a path, as a path is invalid for file names of attachments.
		/// </summary>
		String CreateUniqueAttachmentFile(String fileNameOrExtension, AttachmentNaming naming);
		/// <summary>
		/// track and updateModificationInfo both default to true. Pass false to record a change
		/// without adding a change-tracking entry or without updating the modification stamp.
		/// </summary>
		void NotifyChange(Boolean track = true, Boolean updateModificationInfo = true);
	}
}
