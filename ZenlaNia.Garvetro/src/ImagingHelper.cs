/*
 * Classifies files by their content using GdPicture's format detection and renders a PDF's first
 * image through the Pdf wrapper.
 */
using GdPicture;
using System;
using ZenlaNia.ApplicationInsights;
using System.Drawing;
using ZenlaNia.Pdf;
using System.IO;
using ZenlaNia.Drawing;

namespace ZenlaNia.Garvetro
{
    public static class ImagingHelper
    {
        public static bool IsImage(this FileInfo fileInfo)
        {
            var gd = new GdPictureImaging();
            var documentFormat = gd.GetDocumentFormatFromFile(fileInfo.FullName);

            // PDF is checked as an integer against a separate enum; anything recognized except PDF
            // counts as an image.
            if (documentFormat == DocumentFormat.DocumentFormatUNKNOWN || (int)documentFormat == (int)DocumentFormatExtension.DocumentFormatPDF) return false;
            
            return true;
        }
        public static bool IsPdf(this FileInfo fileInfo)
        {
            var gd = new GdPictureImaging();
            var documentFormat = gd.GetDocumentFormatFromFile(fileInfo.FullName);

            if ((int)documentFormat == (int)DocumentFormatExtension.DocumentFormatPDF) return true;
           

            return false;
        }
        public static Image GetImageFromPdf(this FileInfo fileInfo)
        {
            try
            {
                var pdf = new Pdf.Document(fileInfo.FullName);
                // Returns null if the document cannot be enabled; any exception is tracked as a
                // Warning and also gives null.
                if (!pdf.Enable()) return null;
                return pdf.GetImage(1);
            }
            catch (Exception ex) { ex.TrackException(SeverityLevel.Warning); }
            return null;
        }

    }
}
