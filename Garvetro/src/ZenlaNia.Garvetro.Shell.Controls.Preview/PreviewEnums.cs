namespace ZenlaNia.Garvetro.Shell.Controls.Preview
{
	/// <summary>What the preview pane shows; each value names a page of the pane (PreviewControl).</summary>
	public enum PreviewType
	{
		Unknown,
		NoPreview,
		Error,
		Pdf,
		Browser,
		BrowserNavigating,
		Download,
		DownloadCredentialsInput,
		Epub,
		FileEntryPage,
		FileNotFound,
		FileTypeNotSupported,
		ImageViewer,
		ImageViewerEntryPage,
		MediaPlayer,
		MediaPlayerEntryPage,
		WindowsPreview,
		WindowsPreviewEntryPage,
		KnowledgeItems,
		KnowledgeItemHasNoFile,
		LocationHasInvalidAddress,
		ReferenceAffiliation,
		ReferenceContent,
		ReferenceCover,
		ReferenceHasNoLocations,
		ReferenceNotes,
		ReferenceQuotations,
		CloudAttachmentDownload,
		CloudAttachmentUpload,
		CloudAttachmentProcessed,
		CloudAttachmentError
	}

	/// <summary>Where a preview pane sits, which decides its toolbars and what it may do.</summary>
	public enum PreviewControlStyle
	{
		Default,
		MainFormPreview,
		KnowledgeItemFileForm,
		KnowledgeItemPreviewSmartRepeater,
		QuotationSmartRepeater,
		KnowledgeItemCover,
		QuotationCover,
		ReferenceCover,
		Office,
		ReadOnly
	}

	/// <summary>The PDF zoom modes that fit a page into the pane.</summary>
	public enum PageZoom
	{
		FitHeight,
		FitWidth
	}

	/// <summary>Which cover the pane shows for a reference: its own, its parent's (fallback), or none.</summary>
	public enum CoverControlStatus
	{
		NoCover,
		LocalReferenceCoverOK,
		LocalReferenceCoverError,
		ParentReferenceCoverOK,
		ParentReferenceCoverError
	}
}
