using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Gibraltar.Agent;
using ZenlaNia.Garvetro.Citations.OpenDocument;
using ZenlaNia.Garvetro.Citations.Rtf;
using ZenlaNia.Resources;
using ZenlaNia.WordProcessing.WinWord;

namespace ZenlaNia.Garvetro.Citations
{
  /// <summary>
  /// Wraps one Word, RTF or ODT file. Word files are converted to a temporary RTF file, and that
  /// file is read instead; the temporary files are deleted on Dispose or by the finalizer.
  /// </summary>
  public class RawFileFormatCitationDocument : CitationDocument, IDisposable
  {
    #region Fields

    private BackgroundWorker _backgroundWorker;
    private RunWorkerCompletedEventArgs _backgroundReaderResult;
    private bool _isDisposed;
    private DateTime _lastWriteTime = Environment.NullDate;
    private DocumentFileFormat _fileFormat = DocumentFileFormat.Unknown;

    //Contains the temporary rtf file name produced via conversion of a word document
    private string _convertedRtfOriginalTempFile = null;
    private string _convertedRtfFormattedTempFile = null;
    private string _saveAsPath = string.Empty;
    private string _fileName = null;
    private IFormattableDocument _formattableDocument = null;
    private RawFileFormatPlaceholderCollection _rawFileFormatPlaceholders = new RawFileFormatPlaceholderCollection();

    #endregion

    #region Constructors


    /// <param name="publication">The publication this raw file format document is used for</param>
    /// <param name="fileName">The raw file format document file path.</param>
    public RawFileFormatCitationDocument(RawFileFormatPublication publication, string fileName)
    {
      if (publication == null) throw new ArgumentNullException("publication");

      RawFileFormatPublication = publication;

      _fileName = StringUtility.Clean(fileName, IllegalCharacters.FilePath, false);

      //If a file name has been provided we'll read the file modification data
      if (!string.IsNullOrEmpty(fileName) && File.Exists(fileName))
      {
        _lastWriteTime = new FileInfo(fileName).LastWriteTime;
      }

      //Determine the file format put in the _fileFormat field.
      DetermineFileFormat();
    }

    #endregion

    #region Util

    internal string ConvertedRtfOriginalTempFile
    {
      get { return _convertedRtfOriginalTempFile; }
    }

    /// <summary>
    /// Created on first access. Path.GetTempFileName creates an empty file, so the file exists from
    /// then until Dispose deletes it.
    /// </summary>
    internal string ConvertedRtfFormattedTempFile
    {
      get
      {
        if (string.IsNullOrEmpty(_convertedRtfFormattedTempFile))
        {
          _convertedRtfFormattedTempFile = Path.GetTempFileName();
        }

        return _convertedRtfFormattedTempFile;
      }
    }

    /// <summary>
    ///   Checks whether the term document exists.
    /// </summary>
    internal bool Exists
    {
      get { return FileName.Length != 0 && File.Exists(FileName); }
    }

    /// <summary>
    ///   Gets the file format we are dealing with.
    /// </summary>
    public override DocumentFileFormat FileFormat
    {
      get { return _fileFormat; }
    }

    /// <summary>
    ///   Gets or sets the filename & path to the raw file format file.
    /// </summary>
    public string FileName
    {
      get { return _fileName; }
      set
      {
        value = StringUtility.Clean(value, IllegalCharacters.FilePath, false);
        if (value != _fileName)
        {
          _fileName = value;
          if (!string.IsNullOrEmpty(FileName) && File.Exists(FileName)) _lastWriteTime = new FileInfo(FileName).LastWriteTime;
          DetermineFileFormat();
        }
      }
    }

    internal IFormattableDocument FormattableDocument { get { return _formattableDocument; } }

    /// <summary>
    /// False when the file is missing or no write time was recorded, so a document without a
    /// timestamp is never reported as changed.
    /// </summary>
    internal bool HasChanged
    {
      get
      {
        if (!Exists)
        {
          return false;
        }
        if (_lastWriteTime == Environment.NullDate)
        {
          return false;
        }
        return _lastWriteTime != new FileInfo(FileName).LastWriteTime;
      }
    }

    /// <summary>
    ///   Gets the index of this document inside the collection it resides in.
    /// </summary>
    public int Index
    {
      get { return RawFileFormatPublication.RawFileFormatCitationDocuments.IndexOf(this); }
    }

    public string SaveAsPath
    {
      get
      {
        if (string.IsNullOrEmpty(FileName))
        {
          return string.Empty;
        }
        // Nothing is stored here; the default is recomputed on every get. For example,
        // "C:\Docs\Thesis.rtf" with the style file "APA.ccs" gives "C:\Docs\Thesis-APA.rtf". The
        // style name is used when the style has no file name.
        if (string.IsNullOrEmpty(_saveAsPath) || !Directory.Exists(Path.GetDirectoryName(_saveAsPath)))
        {
          //We do not yet have a SaveAsPath to record. Since we already have an (Unsaved) file, we'll determine the SaveAsPath.
          var directory = Path.GetDirectoryName(FileName);
          var postfix = Path.GetFileNameWithoutExtension(RawFileFormatPublication.CitationStyle.FileName);
          if (string.IsNullOrEmpty(postfix))
            postfix = Path2.GetValidFileName(RawFileFormatPublication.CitationStyle.Name);
          postfix = string.Format("-{0}", postfix);
          var fileName = string.Format("{0}{1}{2}", Path.GetFileNameWithoutExtension(FileName), postfix, Path.GetExtension(FileName));
          return Path.Combine(directory, fileName);
        }
        return _saveAsPath;
      }
      set { _saveAsPath = StringUtility.Clean(value, IllegalCharacters.FilePath, false); } //Clean (but DO NOT change)
    }

    public override Publication Publication
    {
      get { return RawFileFormatPublication; }
    }

    public RawFileFormatPlaceholderCollection RawFileFormatPlaceholders
    {
      get { return _rawFileFormatPlaceholders; }
    }

    /// <summary>
    /// Gets the raw file format publication in which this document is used.
    /// </summary>
    public RawFileFormatPublication RawFileFormatPublication { get; internal set; }

    /// <summary>
    ///   If the file extension is known we retrieve the appropriate file format.
    /// </summary>
    private void DetermineFileFormat()
    {
      if (string.IsNullOrEmpty(FileName))
      {
        _fileFormat = DocumentFileFormat.Unknown;
      }
      else
      {
        // The extension is compared in lower case, so ".DOCX" also maps to Docx. Any other
        // extension leaves the format Unknown, and reading it fails later.
        switch ((Path.GetExtension(FileName)).ToLower())
        {
          case ".doc":
            _fileFormat = DocumentFileFormat.Doc;
            break;
          case ".docx":
            _fileFormat = DocumentFileFormat.Docx;
            break;
          case ".odt":
            _fileFormat = DocumentFileFormat.Odt;
            break;
          case ".rtf":
            _fileFormat = DocumentFileFormat.Rtf;
            break;
          default:
            _fileFormat = DocumentFileFormat.Unknown;
            break;
        }
      }
    }

    #endregion

    #region Disposing

    ~RawFileFormatCitationDocument()
    {
      Dispose(false);
    }

    public void Dispose()
    {
      Dispose(true);
    }

    /// <summary>
    /// The temporary files are deleted on both the finalizer and the Dispose path, and delete
    /// failures are only logged. The formattable document is disposed only when disposing.
    /// _isDisposed is set first, so repeated calls do nothing.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (!_isDisposed)
      {
        _isDisposed = true;
        if (!string.IsNullOrEmpty(_convertedRtfOriginalTempFile))
        {
          try
          {
            File.Delete(_convertedRtfOriginalTempFile);
          }
          catch (Exception exception) { Log.Error(exception, string.Empty, exception.Message, null); }
        }
        if (!string.IsNullOrEmpty(_convertedRtfFormattedTempFile))
        {
          try
          {
            File.Delete(_convertedRtfFormattedTempFile);
          }
          catch (Exception exception) { Log.Error(exception, string.Empty, exception.Message, null); }
        }

        if (disposing)
        {
          if (_formattableDocument != null)
          {
            _formattableDocument.Dispose();
          }
          _formattableDocument = null;
          RawFileFormatPublication = null;
        }
      }
    }

    #endregion

    #region Placeholders

    internal override IEnumerable<Placeholder> GetPlaceholders()
    {
      return RawFileFormatPlaceholders.Cast<Placeholder>();
    }

    /// <summary>
    ///   Reads the raw file format file and build a collection of placeholders.
    /// </summary>
    public RawFileFormatPlaceholderCollection FindPlaceholders(IEnumerable<Reference> references, BackgroundWorker backgroundWorker = null)
    {
      //Generating the placeholders should have a progress bar and allow cancellation.
      _backgroundWorker = backgroundWorker;
      _backgroundReaderResult = null;

      try
      {
        if (_backgroundWorker != null) _backgroundWorker.WorkerReportsProgress = true;

        //Read the raw file format document and set it as _formattableDocument
        switch (FileFormat)
        {
          case DocumentFileFormat.Odt:
            _formattableDocument = new OpenDocumentDoc();
            break;
          default:
            _formattableDocument = new RtfDocument();
            break;
        }

        //We put the document reading in a background worker itself, so 
        // we can let this method/thread continue while doing the reading
        using (var formattableDocumentReaderBackgroundWorker = new BackgroundWorker())
        {
          formattableDocumentReaderBackgroundWorker.ProgressChanged += formattableDocumentReaderBackgroundWorker_ProgressChanged;
          formattableDocumentReaderBackgroundWorker.RunWorkerCompleted += formattableDocumentReaderBackgroundWorker_RunWorkerCompleted;
          formattableDocumentReaderBackgroundWorker.DoWork += formattableDocumentReaderBackgroundWorker_DoWork;
          formattableDocumentReaderBackgroundWorker.WorkerReportsProgress = true;
          formattableDocumentReaderBackgroundWorker.RunWorkerAsync();
          while (formattableDocumentReaderBackgroundWorker.IsBusy)
          {
            // Without an outer worker this loop runs on the caller's thread, and DoEvents keeps
            // the UI pumping while the reader works.
            if (_backgroundWorker == null)
            {
              Thread.Sleep(0);
              Application.DoEvents();
            }
            if (_backgroundWorker != null)
            {
              // The reader's cancel support is mirrored outward, and it is off during Word
              // conversion. Cancellation is forwarded only while the reader accepts it.
              _backgroundWorker.WorkerSupportsCancellation = formattableDocumentReaderBackgroundWorker.WorkerSupportsCancellation;
              if (_backgroundWorker.CancellationPending && formattableDocumentReaderBackgroundWorker.WorkerSupportsCancellation)
              {
                formattableDocumentReaderBackgroundWorker.CancelAsync();
              }
            }
          }

          //Wait for the formatted document read
          while (_backgroundReaderResult == null) Thread.Sleep(10);

          // Errors thrown while reading surface here. The catch below logs them, clears the
          // collection and rethrows.
          if (_backgroundReaderResult.Error != null) throw _backgroundReaderResult.Error;

          if (Environment.VerboseLogging) Log.Verbose(string.Empty, "FormatPublication > Finished reading file", "formattableDocumentReaderBackgroundWorker_DoWork");

          // Placeholders from any earlier call are discarded.
          _rawFileFormatPlaceholders.Items.Clear();

          if (_backgroundWorker != null)
          {
            if (_backgroundWorker.CancellationPending) return _rawFileFormatPlaceholders;
            _backgroundWorker.ReportProgressSafe(50, Strings.AnalysingRTFDocument);
          }

          if (Environment.VerboseLogging) Log.Verbose(string.Empty, "FormatPublication > Started finding placeholders in body text", "FindPlaceholders");

          IList<IDynamicRange> placeholders;
          placeholders = _formattableDocument.Range.FindPlaceholders();

          //Get the total amount of placeholders
          var totalPlaceholders = 0;
          var placeholderCounter = 0;

          if (backgroundWorker != null)
          {
            if (_backgroundWorker.CancellationPending)
            {
              _rawFileFormatPlaceholders.Items.Clear();
              return _rawFileFormatPlaceholders;
            }
            _backgroundWorker.ReportProgressSafe(75, Strings.LookingForPlaceholdersInBodyText);

            // The total is computed only when there is a worker, and it is used as a divisor only
            // then. Each footnote story range adds one unit, however many placeholders it holds.
            totalPlaceholders = placeholders.Count + _formattableDocument.Footnotes.Count;
          }

          if (Environment.VerboseLogging) Log.Verbose(string.Empty, "FormatPublication > Finished finding placeholders in body text", "Placeholders found: {0}", placeholders.Count);

          //Find the placeholders in the document and put them in the _rawFileFormatPlaceholders field
          if (Environment.VerboseLogging) Log.Verbose(string.Empty, "FormatPublication > Started parsing placeholders from body text", string.Empty);

          //We read the placeholders in two parts: body and footnotes, as the placeholders in the body will be appended and the ones in the footnotes will be inserted following their body text index
          var progress = 0;

          foreach (IDynamicRange dynamicRange in placeholders)
          {
            RawFileFormatPlaceholder placeholder;

            //Convert it to a Placeholder
            switch (FileFormat)
            {
              case DocumentFileFormat.Odt:
                placeholder = new OdtPlaceholder(this, dynamicRange);
                break;
              default:
                placeholder = new RtfPlaceholder(this, dynamicRange);
                break;
            }

            placeholder.Parse(references);
            _rawFileFormatPlaceholders.Items.Add(placeholder);
            placeholderCounter++;

            if (_backgroundWorker != null)
            {
              if (_backgroundWorker.CancellationPending)
              {
                _rawFileFormatPlaceholders.Items.Clear();
                return _rawFileFormatPlaceholders;
              }
              // Maps parsing onto 75–100 with integer division. For example, 10 of 40 gives 75 +
              // 250/40 = 81.
              var percentage = placeholderCounter * 25 / totalPlaceholders;
              progress = 75 + percentage;
              _backgroundWorker.ReportProgressSafe(progress, placeholder.Text);
            }
          }

          if (Environment.VerboseLogging) Log.Verbose(string.Empty, "FormatPublication > Finished parsing placeholders from body text", string.Empty);

          //Find the placeholders in the footnotes and put them in the _rawFileFormatPlaceholders field
          if (Environment.VerboseLogging) Log.Verbose(string.Empty, "FormatPublication > Started finding & parsing placeholders in footnotes", string.Empty);

          if (_backgroundWorker != null) _backgroundWorker.ReportProgressSafe(progress, Strings.LookingForPlaceholdersInFootnotes);

          var placeholdersInStoryRangeIndex = 0;
          foreach (IStoryRange storyRange in _formattableDocument.Footnotes)
          {
            placeholders = storyRange.Range.FindPlaceholders();

            foreach (IDynamicRange dynamicRange in placeholders)
            {
              RawFileFormatPlaceholder placeholder;

              //Convert it to a Placeholder
              switch (FileFormat)
              {
                case DocumentFileFormat.Odt:
                  placeholder = new OdtPlaceholder(this, dynamicRange);
                  break;
                default:
                  placeholder = new RtfPlaceholder(this, dynamicRange);
                  break;
              }

              placeholder.Parse(references);

              //We insert the placeholder per bodytext index
              var bodyIndex = dynamicRange.BodyTextIndex;

              if (_backgroundWorker != null)
              {
                if (_backgroundWorker.CancellationPending)
                {
                  _rawFileFormatPlaceholders.Items.Clear();
                  return _rawFileFormatPlaceholders;
                }
                var percentage = placeholderCounter * 25 / totalPlaceholders;
                progress = 75 + percentage;
                _backgroundWorker.ReportProgressSafe(progress, placeholder.Text);
              }

              var inserted = false;
              // A footnote placeholder goes before the first body placeholder whose BodyTextIndex
              // exceeds its own; if there is none, it is appended. The start index stays 0.
              for (var j = placeholdersInStoryRangeIndex; j < _rawFileFormatPlaceholders.Count; j++)
              {
                var existingPlaceholder = _rawFileFormatPlaceholders[j];
                // Only body placeholders serve as anchors, so footnote placeholders with the same
                // anchor keep the order in which they were found.
                if (existingPlaceholder.StoryRangeType == StoryRangeType.BodyText)
                {
                  if (existingPlaceholder.DynamicRange.BodyTextIndex > bodyIndex)
                  {
                    _rawFileFormatPlaceholders.Items.Insert(_rawFileFormatPlaceholders.IndexOf(existingPlaceholder), placeholder);
                    inserted = true;
                    break;
                  }
                }
              }

              if (!inserted)
              {
                _rawFileFormatPlaceholders.Items.Add(placeholder);
              }
            }

            placeholderCounter++;

            if (_backgroundWorker != null)
            {
              if (_backgroundWorker.CancellationPending)
              {
                _rawFileFormatPlaceholders.Items.Clear();
                return _rawFileFormatPlaceholders;
              }
              var percentage = placeholderCounter * 25 / totalPlaceholders;
              progress = 75 + percentage;
              _backgroundWorker.ReportProgressSafe(progress);
            }
          }

          formattableDocumentReaderBackgroundWorker.ProgressChanged -= formattableDocumentReaderBackgroundWorker_ProgressChanged;
          formattableDocumentReaderBackgroundWorker.RunWorkerCompleted -= formattableDocumentReaderBackgroundWorker_RunWorkerCompleted;
          formattableDocumentReaderBackgroundWorker.DoWork -= formattableDocumentReaderBackgroundWorker_DoWork;
        }

        return _rawFileFormatPlaceholders;
      }
      catch (Exception e)
      {
        Log.Warning(e, string.Empty, e.Message, null);
        _rawFileFormatPlaceholders.Items.Clear();
        throw;
      }
      finally
      {
        // Reset so that later progress events no longer reach this run's worker.
        _backgroundWorker = null;
      }
    }

    /// <summary>
    /// True only if reading finished without cancellation or error and left a non-null Result.
    /// </summary>
    public bool FindPlaceholdersSuccessful
    {
      get
      {
        if (_backgroundReaderResult == null) return false;
        if (_backgroundReaderResult.Cancelled) return false;
        if (_backgroundReaderResult.Error != null) return false;
        if (_backgroundReaderResult.Result != null) return true;
        return false;
      }
    }

    /// <summary>
    /// Runs on the reader worker thread. Cancellation is switched off while Word converts to RTF
    /// and back on afterwards. The temporary file name is kept so that Dispose deletes it.
    /// </summary>
    private void formattableDocumentReaderBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
    {
      var backgroundWorker = (BackgroundWorker) sender;

      // Reading word document
      switch (FileFormat)
      {
          case DocumentFileFormat.Doc:
          case DocumentFileFormat.Docx:

          if (_backgroundWorker != null)
          {
            backgroundWorker.WorkerSupportsCancellation = false;
            _backgroundWorker.ReportProgressSafe(0, Strings.ConvertingWordToRTF);
          }

          _convertedRtfOriginalTempFile = Path.GetTempFileName();

          //Convert the word document
          WordConverter.ToRtf(FileName, _convertedRtfOriginalTempFile, _backgroundWorker);

          if (_backgroundWorker != null)
          {
            backgroundWorker.WorkerSupportsCancellation = true;
            _backgroundWorker.ReportProgressSafe(20, Strings.ReadingRTFFile);
            // Cancellation is checked only once conversion has finished. Setting e.Cancel marks
            // the completed result as Cancelled.
            if (_backgroundWorker.CancellationPending)
            {
              e.Cancel = true;
              break;
            }
          }

          //Read the document
          _formattableDocument.ReadFile(_convertedRtfOriginalTempFile, backgroundWorker);

          break;

        //Open office documents
        case DocumentFileFormat.Odt:

          if (_backgroundWorker != null)
          {
            backgroundWorker.WorkerSupportsCancellation = true;
            _backgroundWorker.ReportProgressSafe(20, Strings.ReadingOpenOfficeFile);
          }

          _formattableDocument.ReadFile(FileName, backgroundWorker);

          break;

        case DocumentFileFormat.Rtf:

          if (_backgroundWorker != null)
          {
            backgroundWorker.WorkerSupportsCancellation = true;
            _backgroundWorker.ReportProgressSafe(20, Strings.ReadingRTFFile);
          }

          // Start reading the formattable document as a worker
          if (Environment.VerboseLogging) Log.Verbose(string.Empty, "FormatPublication > Reading file started", "formattableDocumentReaderBackgroundWorker_DoWork: {0}", FileName);
          _formattableDocument.ReadFile(FileName, backgroundWorker);

          break;

        default:
          // The exception reaches _backgroundReaderResult.Error and is rethrown by
          // FindPlaceholders.
          throw new ApplicationException(Strings.UnknownFileFormat);
      }

      // A read that was not cancelled leaves the document as the result that
      // FindPlaceholdersSuccessful asks for.
      if (!backgroundWorker.CancellationPending) e.Result = _formattableDocument;
    }

    /// <summary>
    ///   A worker thread is used to read the raw formattable document (that is either: RTF, Open Office (odt) or Word (doc, docx)).
    ///   This function bubbles the worker thread progress report up to the background worker thread that is monitoring the scan task as a whole.
    /// </summary>
    private void formattableDocumentReaderBackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
    {
      // Bubble the reader thread progress up to the evaluation thread
      if (_backgroundWorker != null)
      {
        // Scales the reader's 0–100 into 20–50. For example, 50% gives 20 + 15 = 35.
        var progress = e.ProgressPercentage*0.3f;
        _backgroundWorker.ReportProgressSafe(20 + (int) progress);
      }
    }

    private void formattableDocumentReaderBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
      _backgroundReaderResult = e;
    }

    #endregion
  }
}
