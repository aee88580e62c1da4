// Stand-in for the GdPicture imaging SDK (commercial, not served): the settings of its image viewer, as the preview
// pane sets them on ZenlaNia.Controls.ImageViewer. Written from those callers; the first value of each is the
// viewer's default.
namespace GdPicture
{
    public enum ViewerZoomMode
    {
        /// <summary>The whole image fits into the viewer.</summary>
        ZoomModeFitToViewer,
        /// <summary>The image's width fits the viewer's width.</summary>
        ZoomModeWidthViewer,
        /// <summary>The zoom factor that was set.</summary>
        ZoomModeCustom
    }

    /// <summary>Where an image smaller than the viewer sits.</summary>
    public enum ViewerDocumentAlignment
    {
        DocumentAlignmentCenter,
        DocumentAlignmentTopLeft
    }

    /// <summary>Which part of an image larger than the viewer shows.</summary>
    public enum ViewerDocumentPosition
    {
        DocumentPositionCenter,
        DocumentPositionTopLeft
    }

    public enum DisplayQuality
    {
        DisplayQualityAutomatic
    }
}
