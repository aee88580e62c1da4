/*
 * Wraps a composer in a Windows Forms data object for clipboard or drag-and-drop use. With
 * autoConvert, it advertises Rich Text Format, UnicodeText, Text and, if a collected type name
 * exists, a "<name>Collection" format on top of the base formats. A text request finds the stored
 * format whose name contains "Composer", fetches that composer and renders it. Calls without
 * autoConvert go straight to the base object.
 */
using ZenlaNia.Garvetro.Composition;
using ZenlaNia.WordProcessing.WinWord;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Aspose.Words;
using ZenlaNia.WordProcessing;

namespace ZenlaNia.Garvetro.Shell
{
    public class ComposerDataObject : DataObject
    {
        #region Fields

        /// <summary>
        /// Captured at construction so the "&lt;name&gt;Collection" format can be matched later
        /// without the composer.
        /// </summary>
        private string _collectedTypeName;
        /// <summary>
        /// Key used to fetch the stored composer back when the collection format is requested.
        /// </summary>
        private Type _composerType;

        #endregion Fields

        #region Constructors

        public ComposerDataObject(IComposer composer) : base(composer)
        {
            _collectedTypeName = composer.CollectedTypeName;
            _composerType = composer.GetType();
        }

        #endregion Constructors

        #region  hidden base members

        public override object GetData(string format, bool autoConvert)
        {
            if (autoConvert == true)
            {
                switch (format)
                {
                    case "Rich Text Format":
                    case "Text":
                    case "UnicodeText":

                        // Only non-converted base formats are searched. If none contains
                        // "Composer", the text request yields an empty string.
                        var composerFormat = GetFormats(false).FirstOrDefault((item) => item.Contains("Composer"));

                        if (composerFormat == null)
                            return string.Empty;
                        var composer = base.GetData(composerFormat, false) as IComposer;

                        // Grouping is switched off before this composer is rendered as text.
                        if (composer is ReferenceCollectionComposer referenceCollectionComposer)
                            referenceCollectionComposer.SuppressGrouping = true;

                        // If a running Word window is under the mouse pointer, the output is built
                        // as a document and matched to that Word instance before conversion.
                        // Otherwise it is composed directly.
                        var wordApplication = WordApplication.IsUnderMousePointer ? WordApplication.RunningInstance : null;

                        if (wordApplication == null)
                        {
                            // Only "Rich Text Format" gives RTF. Both Text and UnicodeText map to
                            // plain text.
                            var textFormat = format == "Rich Text Format" ? TextFormat.Rtf : TextFormat.PlainText;
                            return composer.Compose(textFormat);
                        }
                        else
                        {
                            var doc = composer.ComposeDocument();
                            doc.MatchToWord(wordApplication);
                            return format == "Rich Text Format" ? doc.DocumentToRtf() : doc.ToString(SaveFormat.Text);
                        }

                    default:
                        // For example, a collected type name "X" makes "XCollection" match,
                        // compared ordinally and so case-sensitively.
                        if (!string.IsNullOrEmpty(_collectedTypeName) && string.CompareOrdinal(format, _collectedTypeName + "Collection") == 0)
                        {
                            return base.GetData(_composerType);
                        }
                        break;
                }
            }
            return base.GetData(format, autoConvert);
        }

        public override bool GetDataPresent(string format, bool autoConvert)
        {
            if (autoConvert == true)
            {
                switch (format)
                {
                    case "Rich Text Format":
                    case "UnicodeText":
                    case "Text":
                        // Reported present even when no composer format is stored. GetData then
                        // returns an empty string.
                        return true;
                    default:
                        if (!string.IsNullOrEmpty(_collectedTypeName) && string.CompareOrdinal(format, _collectedTypeName + "Collection") == 0)
                        {
                            return true;
                        }
                        break;
                }
            }
            return base.GetDataPresent(format, autoConvert);
        }

        public override string[] GetFormats(bool autoConvert)
        {
            if (autoConvert == true)
            {
                // Base formats are listed without conversion, so the extra text and collection
                // formats are appended only once.
                var list = new List<string>(base.GetFormats(false));
                list.Add("Rich Text Format");
                list.Add("UnicodeText");
                list.Add("Text");

                if (!string.IsNullOrEmpty(_collectedTypeName))
                {
                    list.Add(_collectedTypeName + "Collection");
                }

                return list.ToArray();
            }
            return base.GetFormats(false);
        }

        public override void SetData(object data)
        {
            base.SetData(data);
        }

        #endregion  hidden base members

    }
}
