namespace ZenlaNia.Garvetro
{
	/// <summary>How a file that becomes an attachment is named in the attachments folder.</summary>
	public enum AttachmentNaming
	{
		/// <summary>As the settings say (rename or keep).</summary>
		Default,
		/// <summary>Built from the entity's values, keeping the original name when none can be built.</summary>
		Auto,
		/// <summary>Built from the entity's values.</summary>
		Rename,
		OriginalFileName
	}

	/// <summary>What becomes of a file that is attached.</summary>
	public enum AttachmentAction
	{
		Link,
		Copy,
		Move
	}

	/// <summary>What an attached file is for.</summary>
	public enum AttachmentType
	{
		Default,
		Cover
	}
}
