using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;

namespace ZenlaNia.WordProcessing.WinWord
{
    /// <summary>
    /// Converts Word documents to and from RTF by remote-controlling Microsoft Word (COM). Where
    /// Word is not installed (or not on Windows) the conversion fails with a plain message.
    /// </summary>
    public static class WordConverter
    {
        /// <summary>
        /// These are Word's WdSaveFormat numbers for .doc, .rtf and .docx.
        /// </summary>
        const int WdFormatDocument = 0;
        const int WdFormatRtf = 6;
        const int WdFormatXmlDocument = 12;

        public static void ToRtf(string sourceFileName, string targetFileName, BackgroundWorker backgroundWorker)
        {
            // RTF conversion always runs with Word hidden and keeps the source file.
            Convert(sourceFileName, targetFileName, WdFormatRtf, false, false);
        }

        /// <param name="visible">Whether Word is shown while it converts.</param>
        /// <param name="deleteSourceFile">Whether the source file is deleted afterwards.</param>
        public static void ToDoc(FileInfo sourceFile, string targetFileName, bool visible, bool deleteSourceFile, BackgroundWorker backgroundWorker)
        {
            Convert(sourceFile.FullName, targetFileName, WdFormatDocument, visible, deleteSourceFile);
        }

        public static void ToDocX(FileInfo sourceFile, string targetFileName, bool visible, bool deleteSourceFile, BackgroundWorker backgroundWorker)
        {
            Convert(sourceFile.FullName, targetFileName, WdFormatXmlDocument, visible, deleteSourceFile);
        }

        static void Convert(string sourceFileName, string targetFileName, int fileFormat, bool visible, bool deleteSourceFile)
        {
            // The ProgID lookup gives null where Word is not registered, so no COM object is ever
            // created then.
            var wordType = Type.GetTypeFromProgID("Word.Application");
            if (wordType == null)
            {
                throw new InvalidOperationException("Microsoft Word is needed to convert \"" + Path.GetFileName(sourceFileName) + "\", and it is not installed.");
            }

            dynamic word = Activator.CreateInstance(wordType);
            try
            {
                word.Visible = visible;
                // Alerts are turned off so that no dialog can stall a hidden Word.
                word.DisplayAlerts = 0;
                // The source is opened without a conversion prompt, read-only, and without adding
                // it to the recent files.
                dynamic document = word.Documents.Open(sourceFileName, false, true, false);
                try
                {
                    document.SaveAs2(targetFileName, fileFormat);
                }
                finally
                {
                    // Closing without saving runs even when SaveAs2 throws, so the read-only
                    // source is never written.
                    document.Close(false);
                }
            }
            finally
            {
                // Word is quit and the COM object released even after a failure, so no Word
                // process is left running.
                word.Quit(false);
                Marshal.FinalReleaseComObject(word);
            }

            // The source is deleted only when every step above succeeded. A failure throws before
            // this line.
            if (deleteSourceFile) File.Delete(sourceFileName);
        }
    }
}
