using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;

namespace ZenlaNia.Garvetro.DataExchange;

public class Filter : MarshalByRefObject, IFetcher, IDisposable
{

    private         DataExchangeProperty _dataExchangeProperty;
    private         Transformer          _transformer = null;
    private         string               _query       = string.Empty;
    private         IDisposable          _importDomain = null;

    #region Constructor

    public Filter() { }

    #endregion Constructor

    #region IDisposable Support

    public void Dispose()
    {

    } // End of void Dispose () 

    #endregion IDisposable Support

    #region Public Properties

    public DataExchangeProperty DataExchangeProperty
    {
        get => _dataExchangeProperty;
        set => _dataExchangeProperty = value;
        
    } // End of DataExchangeProperty

    #endregion Public Properties

    #region Private Methods

    private XmlReaderSettings GetSecureXmlReaderSettings()
    {
        // These settings drop comments, processing instructions and whitespace from the loaded
        // document, and ignore any DTD rather than rejecting it, so a file carrying a DOCTYPE
        // still loads.
        XmlReaderSettings readerSettings = new XmlReaderSettings();

        // Disable external entity resolution to prevent XXE attacks
        readerSettings.IgnoreComments = true;
        readerSettings.IgnoreProcessingInstructions = true;
        readerSettings.IgnoreWhitespace = true;
        readerSettings.DtdProcessing = DtdProcessing.Ignore;
        // With no resolver, no external resource named in the input is fetched while reading.
        readerSettings.XmlResolver = null; // Disable external resolution

        return readerSettings;

    } // End of GetSecureXmlReaderSettings ()

    #endregion Private Methods

    #region IFetcher Members

    /// <summary>
    /// True whenever a context has been assigned.
    /// </summary>
    public bool RunInDataExchangeDomain => _importDomain != null;
    public IDisposable Context
    {
        get => _importDomain;
        set => _importDomain = value;
        
    } // End of Context
    public Transformer Transformer
    {
        get => _transformer;
        set => _transformer = value;
        
    } // End of Transformer
    public string Query
    {
        get => _query;
        set => _query = value;
        
    } // End of Query
    public IFetchResultSet Fetch()
    {
        // A property of any other type makes the cast yield null, and the next line then throws
        // NullReferenceException.
        FileImportDataExchangeProperty fileImportDataExchangeProperty = this.DataExchangeProperty as FileImportDataExchangeProperty;
        string fileName = fileImportDataExchangeProperty.FileName;
        XmlDocument document = new XmlDocument();
        // A file on disk takes precedence; the stream is read only when no file exists at that
        // name.
        if (File.Exists(fileName))
        {
            using (XmlReader reader = XmlReader.Create(fileName, GetSecureXmlReaderSettings()))
            {
                document.Load(reader);
            }
        }
        else if (fileImportDataExchangeProperty.Stream != null)
        {
            // The reader is disposed after loading, which may also close the caller's stream.
            using (XmlReader reader = XmlReader.Create(fileImportDataExchangeProperty.Stream, GetSecureXmlReaderSettings()))
            {
                document.Load(reader);
            }
        }
        else if (!string.IsNullOrEmpty(fileImportDataExchangeProperty.Content))
        {
            // The text handed over itself, as the picker's import passes it.
            using (XmlReader reader = XmlReader.Create(new StringReader(fileImportDataExchangeProperty.Content), GetSecureXmlReaderSettings()))
            {
                document.Load(reader);
            }
        }

        // When neither a file, a stream nor a text is available, the result wraps an empty document rather
        // than failing.
        return new ResultSet(document);

    } // End of IFetchResultSet Fetch ()
    /// <summary>
    /// Runs synchronously on the calling thread and ignores the token; the task is already
    /// completed when returned.
    /// </summary>
    public Task<IFetchResultSet> FetchAsync(CancellationToken token) => Task.FromResult(Fetch());

    #endregion IFetcher Members


}
