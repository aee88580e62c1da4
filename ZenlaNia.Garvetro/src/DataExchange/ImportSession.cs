/*
 * Base class for an import run: subclasses implement ImportAll to fill References and the project
 * lists, and the session reports progress through an optional BackgroundWorker. Assigning Worker
 * hooks its DoWork to run ImportAsync synchronously. ImportAsync runs ImportAll on the thread
 * pool, and the OnProgress overloads build ProgressEventArgs and send them through the worker.
 * Abort, or a Cancel flag on the last reported args, sets _cancelRequested; after that the status
 * overload reports only Cancel. EndImport picks the final status text from the references, the
 * exception and the bibliography lookup, and then clears IsWorking. BuildReferenceKeys caches per
 * reference the keys used to match duplicates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using ZenlaNia.Garvetro.BackOffice;
using ZenlaNia.ApplicationInsights;
using ZenlaNia.Collections;
using ZenlaNia.Resources;

namespace ZenlaNia.Garvetro.DataExchange
{
    /// <summary>
    /// Represents an import session. Use this to configure and start an import session.
    /// </summary>
    public abstract class ImportSession : IDisposable
    {

				#region Fields;
        /// <summary>
        /// Set by Abort or when the last reported args carry Cancel. From then on
        /// OnProgress(ProgressStatus) drops every status except Cancel, and OnProgress(Int32)
        /// reports nothing.
        /// </summary>
        Boolean _cancelRequested;
        /// <summary>
        /// Starts true and is cleared only by EndImport, so a session counts as working from the
        /// moment it is built.
        /// </summary>
        Boolean _isWorking = true;
        String _name = String.Empty;
        /// <summary>
        /// The maximum last given to OnProgress(Int32); it is shown as the total in the cancelled
        /// text.
        /// </summary>
        Int32 _maxProgressCount;
        Project _project;
        DataExchangeProperty _dataExchangeProperty;
        NotificationCollection<Reference> _references;
        List<Category> _projectCategories;
        List<KnowledgeItem> _projectThougths;
        List<Keyword> _projectKeywords;
        List<Periodical> _projectPeriodicals;
        List<SeriesTitle> _projectSeriesTitles = new List<SeriesTitle>();
        /// <summary>
        /// The args last sent through the worker. A handler that sets Cancel on them makes the next
        /// OnProgress call raise _cancelRequested.
        /// </summary>
        ProgressEventArgs _progressEventArgs = new ProgressEventArgs(ProgressStatus.Initializing);
        protected Hashtable _parentReferenceTable = new Hashtable();
        String _progressText;
        String _displayQuery = String.Empty;
        /// <summary>
        /// -1 means no Progress status has been reported yet; the first one sets it to 1 instead of
        /// 0.
        /// </summary>
        int _progressCount = -1;
        List<Group> _projectGroups = new List<Group>();
        BackgroundWorker _worker;
        Boolean _isDisposed;
        /// <summary>
        /// Caches the keys built for each reference by BuildReferenceKeys; the shown code only adds
        /// entries.
        /// </summary>
        Dictionary<Reference, IEnumerable<string>> _referenceKeys = new Dictionary<Reference, IEnumerable<string>>(); 
				#endregion

				#region Constructors:
        /// <summary>
        /// Creates an empty in-memory project and empty lists, then subscribes to the reference
        /// collection so that added references get short titles.
        /// </summary>
        protected ImportSession()
        {
            _project = new Project();
            _references = new NotificationCollection<Reference>(false, true, true, true);
            _projectCategories = new List<Category>();
            _projectKeywords = new List<Keyword>();
            _projectThougths = new List<KnowledgeItem>();
            _projectPeriodicals = new List<Periodical>();
            Observe(true);
        }
				#endregion

				#region Events;
        public event EventHandler Changed;

        /// <summary>
        /// Raises Changed synchronously on the calling thread, which may be the worker thread. It
        /// is called from the DisplayQuery, Name and ProgressText setters and for each Progress
        /// status.
        /// </summary>
        private void OnChanged()
        {
            if (Changed != null)
                Changed(this, EventArgs.Empty);
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a value that indicates whether cancellation of the import has been requested.
        /// </summary>
        protected Boolean CancelRequested
        {
            get { return _cancelRequested; }
            set { _cancelRequested = value; }
        }

        /// <summary>
        /// Exposes the DataExchange property that is beeing used by this instance.
        /// </summary>
        public DataExchangeProperty DataExchangeProperty
        {
            get { return _dataExchangeProperty; }
            internal set { _dataExchangeProperty = value; }
        }

        /// <summary>
        /// Gets or sets a custom Display Query text. Gets set in Online Imports by default if the Transformer has customized the Query.
        /// Use this property to override that text in your implementation.
        /// </summary>
        public String DisplayQuery
        {
            get { return _displayQuery; }
            set
            {
                _displayQuery = value;
                OnChanged();
            }
        }

        /// <summary>
        /// Gets the Exception that was occured while the Import was running or null if no Exception occured.
        /// </summary>
        public Exception Exception { get; protected set; }

        /// <summary>
        /// Gets a value that indicates if the import is still running or not by its Internal worker process.
        /// </summary>
        public Boolean IsWorking
        {
            get { return _isWorking; }
            set { _isWorking = value; }
        }

        public Int32 Index { get; set; }

        /// <summary>
        /// Gets the user friendly name for this Import.
        /// </summary>
        public String Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnChanged();
            }
        }
        /// <summary>
        /// Setting the text raises Changed, so the status texts that OnProgress and EndImport set
        /// reach listeners without a separate report.
        /// </summary>
        public String ProgressText
        {
            get => _progressText;
            set
            {
                _progressText = value;
                OnChanged();
            }
        }

        /// <summary>
        /// Unlike ProgressText, setting this raises no Changed event.
        /// </summary>
        public int ProgressCount
        {
            get
            { return _progressCount; }
            set
            { _progressCount = value; }
        }

        /// <summary>
        /// Exposes the actual project (in-memory).
        /// </summary>
        [Bindable(false)]
        internal Project Project
        {
            get { return _project; }
        }
        [Bindable(false)]
        public List<KnowledgeItem> ProjectThoughts
        {
            get { return _projectThougths; }
        }
        [Bindable(false)]
        public List<Category> ProjectCategories
        {
            get { return _projectCategories; }
        }
        [Bindable(false)]
        public List<Keyword> ProjectKeywords
        {
            get { return _projectKeywords; }
        }
        [Bindable(false)]
        public List<Group> ProjectGroups
        {
            get { return _projectGroups; }
        }
        /// <summary>
        /// Exposes a list of references that are available after a successful import.
        /// </summary>
        [Bindable(false)]
        public NotificationCollection<Reference> References
        {
            get { return _references; }
        }
        internal Boolean ReportProgress
        {
            // True only when a worker is assigned and it reports progress; EndImport sends its End
            // status only in that case.
            get { return Worker != null && Worker.WorkerReportsProgress; }
        }
        public BackgroundWorker Worker
        {
            get { return _worker; }
            // The previous worker is unhooked, cancelled if it supports cancellation, and disposed
            // before the new one is attached, so an assigned worker belongs to the session.
            // Assigning null only tears down the old worker.
            set
            {
                if (_worker != null)
                {
                    _worker.DoWork -= _worker_DoWork;
                    if (_worker.WorkerSupportsCancellation)
                        _worker.CancelAsync();
                    _worker.Dispose();
                }
                _worker = value;
                if (_worker != null)
                    _worker.DoWork += _worker_DoWork;
            }
        }
        #endregion
        #region Methods


        /// <summary>
        /// Runs ImportAll on the thread pool and then returns the References collection itself. The
        /// token only keeps the work from starting if it is already cancelled, and an exception
        /// from ImportAll faults the returned task.
        /// </summary>
        public virtual Task<IEnumerable<Reference>> ImportAsync(CancellationToken cancellationToken = default, IProgress<System.Threading.Tasks.PercentageAndTextProgressInfo> progress = null) => Task.Run(() => { ImportAll(); return References.AsEnumerable(); }, cancellationToken);
        public abstract void ImportAll();
        /// <summary>
        /// Cancels an ongoing import.
        /// </summary>
        public void Abort()
        {
            // CancelPending is reported before the flag is set, because OnProgress drops
            // non-Cancel statuses once _cancelRequested is true; in the other order, the pending
            // text would never appear.
            OnProgress(ProgressStatus.CancelPending);
            _cancelRequested = true;
        }

        /// <summary>
        /// Returns cached keys if present; otherwise it collects ISBN digits, the DOI and one
        /// normalized title key. For example, ISBN "978-3-16-148410-0" gives "9783161484100", and
        /// Title "Deep Learning", Year "2016" and authors "Smith, J." give
        /// "deeplearning2016smithj".
        /// </summary>
        protected IEnumerable<String> BuildReferenceKeys(Reference reference)
        {
            if (_referenceKeys.ContainsKey(reference))
                return _referenceKeys[reference];
            var keys = new List<string>();
            try
            {
                // ISBN
                if (!String.IsNullOrEmpty(reference.Isbn))
                    keys.Add(Regex.Replace(reference.Isbn, "\\D", String.Empty));
                if (!String.IsNullOrEmpty(reference.Doi))
                    keys.Add(reference.Doi);
                var titleString = reference.Title + reference.Subtitle;
                var year = reference.Year;
                // For proceedings, the title comes from SpecificField7 plus SpecificField1, then
                // from Title, and the year falls back to SpecificField4. Without any title the
                // year is cleared, so no title key is made.
                if (reference.ReferenceType == ReferenceType.ConferenceProceedings)
                {
                    titleString = reference.SpecificField7 + reference.SpecificField1;
                    if (String.IsNullOrEmpty(titleString))
                        titleString = reference.Title;
                    if (String.IsNullOrEmpty(year))
                        year = reference.SpecificField4;
                    if (String.IsNullOrEmpty(titleString))
                        year = string.Empty;
                }
                // Without a title and a year, only the ISBN and DOI keys are returned, and the
                // result may be empty.
                if (String.IsNullOrEmpty(titleString) && String.IsNullOrEmpty(year))
                    return keys.Distinct();

                var title = titleString + year + reference.AuthorsOrEditorsOrOrganizations;
                // \W removes spaces and punctuation (underscores stay) and the result is
                // lower-cased, so differences in spacing, punctuation and case do not change the
                // key.
                title = Regex.Replace(title, "\\W", String.Empty).Trim().ToLowerInvariant();
                keys.Add(title);
                return keys.Distinct();
            }
            finally
            {
                // Runs on every path, including a throwing property read, so the list collected so
                // far is cached and returned by later calls.
                _referenceKeys.Add(reference, keys);
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// On .NET Framework this attribute lets the catch block also receive corrupted-state
        /// exceptions such as access violations.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(Boolean disposing)
        {
            if (_isDisposed)
                return;
            // Marked before cleanup, so a repeated call, or one after a failed cleanup, does
            // nothing.
            _isDisposed = true;
            try
            {
                if (disposing)
                {
                    if (Worker != null)
                    {
                        // Same teardown as the Worker setter, but the field is also cleared so
                        // ReportProgress becomes false.
                        _worker.DoWork -= _worker_DoWork;
                        if (_worker.WorkerSupportsCancellation)
                            _worker.CancelAsync();
                        _worker.Dispose();
                        _worker = null;
                    }
                    Observe(false);
                    // Drops every subscriber before the project is disposed; any exception during
                    // cleanup is logged, not thrown.
                    Changed = null;
                    Project.Dispose();
                }
            }
            catch (Exception ex)
            {
                Telemetry.TrackException(ex);
            }
        }

        [HandleProcessCorruptedStateExceptions]
        internal void EndImport()
        {
            try
            {
                if (ReportProgress)
                {
                    var e = new ProgressEventArgs(this);
                    e.Status = ProgressStatus.End;
                    // With no references, an UnauthorizedAccessException selects the
                    // credential-check text and any other outcome selects the not-successful text.
                    if (!References.Any())
                    {
                        if (Exception != null && Exception is System.UnauthorizedAccessException)
                        {
                            ProgressText = Strings.OnlineCredentialCheckNotOK;
                        }
                        else
                        {
                            ProgressText = Strings.ImportSourceStatusCaption_NotSuccess;
                        }

                    }
                    else
                    {
                        if (DataExchangeProperty.BibliographyEntry != null 
                            && !DataExchangeProperty.BibliographyEntry.Found)
                        {
                            ProgressText = Strings.BibliographyImport_NotFound_Progress;
                        }
                        else
                        {
                            // The success text is formatted with the reference count, for example
                            // 25 for twenty-five imported references.
                            ProgressText = Strings.ImportSourceStatusCaption_ImportSuccess_Smart.FormatSmart(
                                    References.Count);
                        }
                    }

                    // This overload skips the cancellation and IsBusy checks, so End is sent even
                    // after a cancel request.
                    OnProgress(e);
                }
                IsWorking = false;
            }
            catch (Exception ex)
            {
                Telemetry.TrackException(ex, SeverityLevel.Warning);
            }
        }
        void Observe(Boolean start)
        {
            if (start)
                _references.CollectionChanged += References_CollectionChanged;
            else
                _references.CollectionChanged -= References_CollectionChanged;
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// The order of steps matters: after a cancel request only Cancel passes, nothing happens
        /// without a worker, a Cancel flag on the previous args is promoted, and then new args are
        /// built and the text for the status is set. The args are sent only while the worker is
        /// busy.
        /// </summary>
        protected void OnProgress(ProgressStatus progressStatus)
        {
            if (_cancelRequested && progressStatus != ProgressStatus.Cancel)
                return;
            if (Worker == null)
				return;

            // This check runs after the early return above, so a Cancel set on the args takes
            // effect from the next call; the current status is still reported.
            if (_progressEventArgs.Cancel)
            {
                _cancelRequested = true;
            }
            
            _progressEventArgs = new ProgressEventArgs(this, progressStatus);

            switch (progressStatus)
            {
                case ProgressStatus.Cancel:
                    // With ProgressCount 12 and a maximum of 40, both numbers are passed to the
                    // cancelled format string.
                    ProgressText = String.Format(Strings.ImportProgressCancelled, this.ProgressCount, _maxProgressCount);
                    break;

                case ProgressStatus.CancelPending:
                    // Export types and the combined FileExport | OnlineImport value leave the
                    // current text unchanged; only the file, online and application imports get a
                    // pending-cancel text.
                    switch (this.DataExchangeProperty.TransformerType)
                    {
                        case TransformerType.FileExport:
                        case TransformerType.FileExport | TransformerType.OnlineImport:
                        case TransformerType.OnlineExport:
                            break;
                        case TransformerType.FileImport:
                            ProgressText = Strings.Import_File_CancelPending;
                            break;
                        case TransformerType.OnlineImport:
                            ProgressText = Strings.Import_Online_CancelPending;
                            break;
                        case TransformerType.ApplicationImport:
                            ProgressText = Strings.Import_File_CancelPending;
                            break;
                        default:
                            break;
                    }
                    break;

                case ProgressStatus.Progress:
                    // The first Progress takes the counter from -1 to 1, and each later Progress
                    // adds one.
                    if (_progressCount == -1)
                        _progressCount = 1;
                    else
                        _progressCount++;
                    OnChanged();
                    break;

                case ProgressStatus.Start:
                    break;

                default:
                    break;
            }
            if (Worker.IsBusy)
            {
                try
                {
                    // A failure while reporting is logged so that progress reporting cannot stop
                    // the import.
                    Worker.ReportProgressSafe(0, _progressEventArgs);
                }
                catch (Exception ex)
                {
                    Telemetry.TrackException(ex);
                }
            }
        }

        /// <summary>
        /// Sends the given args as they are, with no cancellation or IsBusy check and without
        /// updating _progressEventArgs.
        /// </summary>
        protected void OnProgress(ProgressEventArgs e)
        {
            if (Worker == null)
                return;
            Worker.ReportProgressSafe(0, e);
        }

        protected void OnProgress()
        {
            OnProgress(ProgressStatus.Progress);
        }

        /// <summary>
        /// Stores the maximum and sends a Start status that carries it in its details. Unlike the
        /// status overload, it returns on any cancel request and reports without checking IsBusy.
        /// </summary>
        protected void OnProgress(Int32 maximum)
        {
            if (_cancelRequested)
                return;
            if (Worker == null)
                return;

            if (_progressEventArgs.Cancel)
            {
                _cancelRequested = true;
            }
            _maxProgressCount = maximum;
            _progressEventArgs = new ProgressEventArgs(this, ProgressStatus.Start, new ProgressEventArgsDetails(String.Empty, maximum, false, true));
            Worker.ReportProgressSafe(0, _progressEventArgs);
        }
        #endregion
        #region Events
        /// <summary>
        /// Blocks the worker thread until the whole import has finished, so the worker stays busy
        /// and passes the IsBusy check in OnProgress during the import.
        /// </summary>
        void _worker_DoWork(object sender, DoWorkEventArgs e)
        {
            AsyncHelper.RunSync(() => ImportAsync());
        }
        /// <summary>
        /// Only additions are handled; each added reference without a short title gets one built
        /// from its own data.
        /// </summary>
        void References_CollectionChanged(object sender, CollectionChangedEventArgs<Reference> e)
        {
            if (e.ChangeType == CollectionChangeType.Added)
            {
                foreach (var reference in e.Records)
                {
                    if (String.IsNullOrEmpty(reference.Item.ShortTitle))
                    {
                        reference.Item.ShortTitle = reference.Item.BuildAutoShortTitle();
                    }
                }
            }
        }
        #endregion
    }
}
