/*
 * Fetches the previewed address and asks for a login when one is needed, and it holds the
 * control's core state properties. Download either shows a credential form, which is built on
 * first need on the download tab page, or it starts caching the active address. While caching runs
 * it watches the task's progress and the engine-wide background-task fault event. A fault on that
 * task carrying an HTTP 401 or 407 or an FTP not-logged-in response sets the matching flag on the
 * last download info and calls Download again, so the form appears. The OK button then clears that
 * flag, stores the credentials and calls Download once more. The ActivePreviewType setter maps
 * each preview state to a tab key, raises its change event, refreshes the toolbar and status bar,
 * and switches tabs.
 */
using Infragistics.Shared;
using Infragistics.Win;
using Infragistics.Win.UltraWinDock;
using Infragistics.Win.UltraWinEditors;
using Infragistics.Win.UltraWinGrid.ExcelExport;
using Infragistics.Win.UltraWinSchedule;
using Infragistics.Win.UltraWinStatusBar;
using Infragistics.Win.UltraWinSuperTip;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinToolbars;
using ZenlaNia.Garvetro.Controls;
using ZenlaNia.Garvetro.Controls.Wpf;
using ZenlaNia.Garvetro.Shell.Properties;
using ZenlaNia.Controls;
//using ZenlaNia.Controls.Interfaces; (a namespace no part has)
using ZenlaNia.Drawing;
using ZenlaNia.Epub;
using ZenlaNia.IO;
using ZenlaNia.Resources;
using ZenlaNia.WordProcessing;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Forms;

namespace ZenlaNia.Garvetro.Shell.Controls.Preview
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public partial class PreviewControl : GarvetroUserControl, IObserveChildControls
    {
        #region // WINDOWS METHODS

        #region DownloadControl
        /// <summary>
        /// Set once the credential texts are assigned and the editors aligned to them. While it is
        /// false, the next Download call reassigns the texts and realigns, so labels whose width
        /// changes with their text still push the editors clear.
        /// </summary>
        private bool _downloadLocalized;
        /// <summary>
        /// The info of the latest download that got past the credential check. The fault handler
        /// sets a login flag on it and passes it back into Download.
        /// </summary>
        private DownloadInfo _lastDownloadInfo;
        private ZenlaNia.Controls.Button _downloadCredentialsOKButton;
        private ZenlaNia.Controls.Label _downloadCredentialsPasswordLabel;
        private ZenlaNia.Controls.TextEditor _downloadCredentialsPasswordEditor;
        private ZenlaNia.Controls.Label _downloadCredentialsTitleLabel;
        private ZenlaNia.Controls.Label _downloadCredentialsUserNameLabel;
        private ZenlaNia.Controls.TextEditor _downloadCredentialsUserNameEditor;
        /// <summary>
        /// Builds the credential form on the download tab page. Download and
        /// ShowDownloadCredentialsControls call it only while the title label is null, so the
        /// controls are created once. The labels sit at a fixed left, and the editors start right
        /// of the wider label.
        /// </summary>
        private void InitializeDownloadCredentialsControls()
        {
            _downloadCredentialsTitleLabel = new ZenlaNia.Controls.Label();
            _downloadCredentialsTitleLabel.Location = new Point(Control2.ScaleX(83), Control2.ScaleY(42));
            _downloadCredentialsTitleLabel.Style = ZenlaNia.Controls.LabelStyle.Bold;
            _downloadCredentialsTitleLabel.Text = ControlTexts.PreviewControl_downloadCredentialsTitleLabel;
            this.downloadTabControlPage.Controls.Add(_downloadCredentialsTitleLabel);

            _downloadCredentialsUserNameLabel = new ZenlaNia.Controls.Label();
            _downloadCredentialsUserNameLabel.Location = new Point(Control2.ScaleX(83), Control2.ScaleY(74));
            _downloadCredentialsUserNameLabel.Text = ControlTexts.PreviewControl_downloadCredentialsUserNameLabel;
            this.downloadTabControlPage.Controls.Add(_downloadCredentialsUserNameLabel);

            _downloadCredentialsPasswordLabel = new ZenlaNia.Controls.Label();
            _downloadCredentialsPasswordLabel.Location = new Point(Control2.ScaleX(83), Control2.ScaleY(94));
            _downloadCredentialsPasswordLabel.Text = ControlTexts.PreviewControl_downloadCredentialsPasswordLabel;
            this.downloadTabControlPage.Controls.Add(_downloadCredentialsPasswordLabel);

            _downloadCredentialsUserNameEditor = new ZenlaNia.Controls.TextEditor();
            // Editors start ten scaled units past the wider of the two labels. For example, at
            // unit scale a user label ending at 150 and a password label ending at 170 put both
            // editors at 180.
            int leftOfEditors = Math.Max(_downloadCredentialsUserNameLabel.Right, _downloadCredentialsPasswordLabel.Right) + Control2.ScaleX(10);
            _downloadCredentialsUserNameEditor.Location = new Point(leftOfEditors, Control2.ScaleY(71));
            _downloadCredentialsUserNameEditor.Width = Control2.ScaleX(160);
            this.downloadTabControlPage.Controls.Add(_downloadCredentialsUserNameEditor);

            _downloadCredentialsPasswordEditor = new ZenlaNia.Controls.TextEditor();
            // The password editor's top is one pixel above the user editor's bottom, so their
            // borders overlap. The password label is then moved to three scaled units below that
            // top, which replaces its first position of 94.
            _downloadCredentialsPasswordEditor.Location = new Point(leftOfEditors, _downloadCredentialsUserNameEditor.Bottom - 1);
            _downloadCredentialsPasswordLabel.Top = _downloadCredentialsPasswordEditor.Top + Control2.ScaleY(3);
            _downloadCredentialsPasswordEditor.PasswordChar = '*';
            _downloadCredentialsPasswordEditor.Width = Control2.ScaleX(160);
            this.downloadTabControlPage.Controls.Add(_downloadCredentialsPasswordEditor);

            _downloadCredentialsOKButton = new ZenlaNia.Controls.Button();
            _downloadCredentialsOKButton.Size = new Size(Control2.ScaleX(85), Control2.ScaleY(23));
            // Right-aligns the button with the password editor. An editor at 180 with width 160
            // ends at 340, so an 85-wide button starts at 255.
            _downloadCredentialsOKButton.Location = new Point(_downloadCredentialsPasswordEditor.Right - _downloadCredentialsOKButton.Width, _downloadCredentialsPasswordEditor.Bottom + Control2.ScaleX(10));
            _downloadCredentialsOKButton.Text = ControlTexts.okButton;
            // The click handler reads the DownloadInfo that Download puts in this button's Tag, so
            // the Tag has to be set before the form is used.
            _downloadCredentialsOKButton.Click += downloadCredentialsOKButton_Click;
            this.downloadTabControlPage.Controls.Add(_downloadCredentialsOKButton);

            // The texts were just assigned here, so the next Download skips its realignment pass.
            _downloadLocalized = true;
        }
        /// <summary>
        /// Entry point for fetching the active address. When the info has a login flag set, it only
        /// shows the credential form and returns without starting a transfer. Otherwise it shows
        /// the progress page, starts caching if the address is not cached yet, and watches the
        /// caching task. The OK handler and the fault handler call it again with the same info
        /// after changing its flags.
        /// </summary>
        private void Download(DownloadInfo downloadInfo)
        {
            // Reapplies the texts and realigns the editors and OK button to the new label widths.
            // Controls that have not been built are skipped.
            if (!_downloadLocalized)
            {
                _downloadLocalized = true;

                if (_downloadCredentialsTitleLabel != null)
                {
                    _downloadCredentialsTitleLabel.Text = ControlTexts.PreviewControl_downloadCredentialsTitleLabel;
                    _downloadCredentialsUserNameLabel.Text = ControlTexts.PreviewControl_downloadCredentialsUserNameLabel;
                    _downloadCredentialsPasswordLabel.Text = ControlTexts.PreviewControl_downloadCredentialsPasswordLabel;
                    _downloadCredentialsOKButton.Text = ControlTexts.okButton;

                    int leftOfEditors = Math.Max(_downloadCredentialsUserNameLabel.Right, _downloadCredentialsPasswordLabel.Right) + Control2.ScaleX(10);
                    _downloadCredentialsUserNameEditor.Left = leftOfEditors;
                    _downloadCredentialsPasswordEditor.Left = leftOfEditors;
                    _downloadCredentialsOKButton.Left = _downloadCredentialsPasswordEditor.Right - _downloadCredentialsOKButton.Width;
                }
            }

            if (downloadInfo.AuthenticationRequired || downloadInfo.ProxyAuthenticationRequired)
            {
                if (_downloadCredentialsTitleLabel == null)
                    InitializeDownloadCredentialsControls();

                // When both flags are set, the proxy login is asked for first. The OK handler
                // clears only the proxy flag, so the next pass asks for the site login.
                if (downloadInfo.ProxyAuthenticationRequired)
                {
                    _downloadCredentialsTitleLabel.Text = ControlTexts.PreviewControl_downloadCredentialsTitleLabel + " (Proxy)";
                }
                else
                {
                    _downloadCredentialsTitleLabel.Text = ControlTexts.PreviewControl_downloadCredentialsTitleLabel;
                }

                // The info reaches the OK handler through the button's Tag. The early return below
                // leaves _lastDownloadInfo and the current task untouched.
                _downloadCredentialsOKButton.Tag = downloadInfo;
                ShowDownloadCredentialsControls();
                _downloadCredentialsUserNameEditor.Focus();
                this.ActivePreviewType = PreviewType.DownloadCredentialsInput;
                return;
            }

            // Hides the form left from an earlier login prompt. This is skipped when the form was
            // never built.
            if (_downloadCredentialsTitleLabel != null)
            {
                HideDownloadCredentialsControls();
            }

            _lastDownloadInfo = downloadInfo;
            // A relayed address is shown when there is one; otherwise the active address is shown.
            Uri uri = downloadInfo.RelayedUri ?? downloadInfo.ActiveUri;
            FormatStringBold(downloadInfoTextEditor, ControlTexts.PreviewControl_FileIsBeingDownloaded, UriUtility.ToString(uri, UriFormatStyle.OriginalStringIfRelative));
            Wrap(downloadInfoTextEditor, new WrapInfo(downloadStatusLabel, 5));
            downloadStatusLabel.Text = ControlTexts.PreviewControl_DownloadIsBeingPrepared;
            downloadProgressBar.Value = 0;
            this.ActivePreviewType = PreviewType.Download;

            // Caching starts only for addresses that are not yet cached. Proxy credentials come
            // from the control-wide field set by the OK handler, and site credentials come from
            // the info itself.
            if (_addressOwner.Address.CachingStatus == CachingStatus.NotCached)
            {
                _addressOwner.Address.CacheAsync(new RemoteUriCacheInfo
                {
                    RelayedUri = downloadInfo.RelayedUri,
                    IsAuthenticationRequired = downloadInfo.AuthenticationRequired,
                    Credentials = downloadInfo.Credentials,
                    WebProxyCredentials = _proxyCredentials,
                    IsWebProxyAuthenticationRequired = downloadInfo.ProxyAuthenticationRequired,
                    OverridingUri = downloadInfo.ActiveUri
                });
            }

            // Stores the caching task in _task. The fault handler ignores every faulted task that
            // is not this instance.
            _task = _addressOwner.Address.GetCachingTask(true);
            ObserveDownloadTask(true);
        }
        /// <summary>
        /// With start true, subscribes to the task's progress and to the engine-wide fault event.
        /// With false, cancels the task and removes both subscriptions. The fault subscription is
        /// added or removed even when _task is null.
        /// </summary>
        private void ObserveDownloadTask(bool start)
        {
            if (_task != null)
            {
                if (start)
                    _task.Progress.ProgressChanged += this.ProgressChanged;
                else
                {
                    _task.Cancel();
                    _task.Progress.ProgressChanged -= this.ProgressChanged;
                }
            }
            if (start)
                GarvetroEngine.BackgroundTasks.BackgroundTaskFaulted += this.BackgroundTaskFaulted;
            else
                GarvetroEngine.BackgroundTasks.BackgroundTaskFaulted -= this.BackgroundTaskFaulted;
        }
        /// <summary>
        /// This event is raised for background tasks engine-wide, so the handler first filters for
        /// the download task. It then stops observing and asks for the task to be removed from the
        /// list. Login failures become a new Download pass that shows the credential form. Every
        /// other failure goes to ShowError, including non-web exceptions and other status codes.
        /// </summary>
        private void BackgroundTaskFaulted(object sender, BackgroundTaskRemoveableEventArgs e)
        {
            if (e.BackgroundTask != _task)
                return;

            ObserveDownloadTask(false);
            e.RemoveFromList = true;

            // Task.Exception is an AggregateException; its inner exception carries the actual
            // failure.
            Exception exception = e.BackgroundTask.Task.Exception.InnerException;
            if (exception is WebException webException)
            {
                // Only protocol errors are checked for a server response with a readable status
                // code.
                if (webException.Status == WebExceptionStatus.ProtocolError)
                {
                    if (webException.Response is HttpWebResponse httpWebResponse)
                    {
                        switch (httpWebResponse.StatusCode)
                        {
                            case HttpStatusCode.Unauthorized:
                                // A 401 answer re-enters Download with the last info object, which
                                // shows the credentials page instead of the progress page.
                                _lastDownloadInfo.AuthenticationRequired = true;
                                Download(_lastDownloadInfo);
                                return;
                            // A 407 answer sets the proxy flag. The credential title then gets the
                            // proxy suffix, and the OK handler stores the entry as proxy
                            // credentials.
                            case HttpStatusCode.ProxyAuthenticationRequired:
                                _lastDownloadInfo.ProxyAuthenticationRequired = true;
                                Download(_lastDownloadInfo);
                                return;
                        }
                    }
                    else if (webException.Response is FtpWebResponse ftpWebResponse)
                    {
                        // For FTP, only the not-logged-in code leads back to the credential form;
                        // other FTP codes fall through to ShowError.
                        switch (ftpWebResponse.StatusCode)
                        {
                            case FtpStatusCode.NotLoggedIn:
                                _lastDownloadInfo.AuthenticationRequired = true;
                                Download(_lastDownloadInfo);
                                return;
                        }
                    }
                }
            }

            ShowError(exception);
        }
        /// <summary>
        /// Updates the progress page from the caching task's reports. The percentage goes straight
        /// into the progress bar value.
        /// </summary>
        private void ProgressChanged(object sender, PercentageAndTextProgressInfo e)
        {
            downloadStatusLabel.Text = StringUtility.FormatString(ControlTexts.PreviewControl_FileIsBeingDownloaded, _addressOwner.Address.OriginalString);
            downloadProgressBar.Value = e.Percentage;
        }
        /// <summary>
        /// Switches the download tab page from progress view to credential view. It shows the six
        /// credential controls and hides the progress bar, info text, status label and cancel
        /// button.
        /// </summary>
        private void ShowDownloadCredentialsControls()
        {
            if (_downloadCredentialsTitleLabel == null) InitializeDownloadCredentialsControls();

            _downloadCredentialsTitleLabel.Visible = true;
            _downloadCredentialsUserNameLabel.Visible = true;
            _downloadCredentialsUserNameEditor.Visible = true;
            _downloadCredentialsPasswordLabel.Visible = true;
            _downloadCredentialsPasswordEditor.Visible = true;
            _downloadCredentialsOKButton.Visible = true;

            downloadProgressBar.Visible = false;
            downloadInfoTextEditor.Visible = false;
            downloadStatusLabel.Visible = false;
            cancelDownloadButton.Visible = false;
        }
        /// <summary>
        /// The null-conditional call covers a click before any task was fetched. Either way the
        /// page returns to file entry.
        /// </summary>
        private void cancelDownloadButton_Click(object sender, EventArgs e)
        {
            _task?.Cancel();
            ShowFileEntryPage();
        }
        /// <summary>
        /// Builds credentials from the editors and then empties them, so the password does not stay
        /// in the form. Proxy credentials go to the control-wide field that every later CacheAsync
        /// receives; site credentials are stored on the info. Clearing the flag that caused the
        /// prompt lets the next Download pass start the transfer, or ask for the other login if
        /// that flag is still set.
        /// </summary>
        private void downloadCredentialsOKButton_Click(object sender, EventArgs e)
        {
            NetworkCredential credentials = new NetworkCredential(_downloadCredentialsUserNameEditor.Text, _downloadCredentialsPasswordEditor.Text);
            _downloadCredentialsUserNameEditor.Text = string.Empty;
            _downloadCredentialsPasswordEditor.Text = string.Empty;

            DownloadInfo downloadInfo = _downloadCredentialsOKButton.Tag as DownloadInfo;
            // The Tag is emptied, so a later prompt has to supply its own info.
            _downloadCredentialsOKButton.Tag = null;

            if (downloadInfo.ProxyAuthenticationRequired)
            {
                downloadInfo.ProxyAuthenticationRequired = false;
                _proxyCredentials = credentials;
            }
            else
            {
                downloadInfo.AuthenticationRequired = false;
                downloadInfo.Credentials = credentials;
            }
            Download(downloadInfo);
        }
        #endregion // DownloadControl

        #region PreviewForm
        private Dictionary<NavPoint, HtmlElement> _jumpedElements = new Dictionary<NavPoint, HtmlElement>();
        private int _lastBrowserZoom = ZenlaNia.Controls.WebBrowserEx.DefaultBrowserZoom;
        #endregion // PreviewForm

        #endregion // // WINDOWS METHODS

        #region // FIELDS

        #region _activeKnowledgeItem
        private KnowledgeItem _activeKnowledgeItem
        {
            get { return __activeKnowledgeItem; }
            set { __activeKnowledgeItem = value; }
        }
        #endregion // _activeKnowledgeItem

        #region _activeLocation
        private Location _activeLocation
        {
            get { return __activeLocation; }
            set { __activeLocation = value; }
        }
        #endregion // _activeLocation

        #region _activePreviewType
        private PreviewType _activePreviewType = PreviewType.Unknown;
        #endregion // _activePreviewType


        #region _activeReference
        private Reference _activeReference
        {
            get { return __activeReference; }
            // Every assignment raises ActiveReferenceChanged, even when the same reference is set
            // again, because the setter does not compare values.
            set
            {
                __activeReference = value;
                OnActiveReferenceChanged(EventArgs.Empty);
            }
        }
        #endregion // _activeReference


        #region _currentZoom
        private int _currentZoom
        {
            get { return __currentZoom; }
            set { __currentZoom = value; }
        }
        private int __currentZoom = 100;
        #endregion // _currentZoom


        #region _style
        private PreviewControlStyle _style = PreviewControlStyle.MainFormPreview;
        #endregion // _style

        #region components
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        #endregion // components

        #endregion // // FIELDS

        #region Constructors
        public PreviewControl()
        {
            // Makes the control selectable before the designer setup, so it can take focus.
            this.SetStyle(ControlStyles.Selectable, true);
            InitializeComponent();
        }
        #endregion // Constructors

        #region Events

        #region ActivePreviewTypeChanged
        public event EventHandler ActivePreviewTypeChanged;
        protected virtual void OnActivePreviewTypeChanged(EventArgs e)
        {
            ActivePreviewTypeChanged?.Invoke(this, e);
        }
        #endregion // ActivePreviewTypeChanged


        #region ActiveReferenceChanged
        public event EventHandler ActiveReferenceChanged;
        protected virtual void OnActiveReferenceChanged(EventArgs e)
        {
            ActiveReferenceChanged?.Invoke(this, e);
        }
        #endregion // ActiveReferenceChanged

        #region ActiveUriChanged
        public event EventHandler ActiveUriChanged;
        protected virtual void OnActiveUriChanged(EventArgs e)
        {
            if (ActiveUriChanged != null)
                ActiveUriChanged(this, e);
        }
        #endregion // ActiveUriChanged

        #region BrowserDocumentCompleted
        // Forwards Browser.DocumentCompleted event.
        public event WebBrowserDocumentCompletedEventHandler BrowserDocumentCompleted;
        private void OnBrowserDocumentCompleted(WebBrowserDocumentCompletedEventArgs e)
        {
            if (BrowserDocumentCompleted != null)
                BrowserDocumentCompleted(this, e);
        }
        #endregion // BrowserDocumentCompleted

        #endregion // Events

        #region Methods

        #region OnLoad
        /// <summary>
        /// At design time the method returns before base.OnLoad as well, so Load handlers do not
        /// run in the designer.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            if (Environment.DesignTime)
                return;

            // A project in memory only (volatile) has no configuration; nothing restricts it.
            var isWritable = (Project.DesktopProjectConfiguration?.Permissions.PermissionResolved ?? ProjectPermissionResolved.Writable) == ProjectPermissionResolved.Writable;

            // Without write permission, the controls that add locations or skip entry pages are
            // hidden.
            if (!isWritable)
            {
                referenceHasNoLocationsRemoteUriAddPictureBox.Visible = false;
                referenceHasNoLocationsLocalFileAddPictureBox.Visible = false;
                newLocationFileUriLabel.Visible = false;
                newLocationRemoteUriLabel.Visible = false;
                fileEntryPageSkipEntryPageLabel.Visible = false;
                imageViewerSkipEntryPageLabel.Visible = false;
                mediaPlayerSkipEntryPageLabel.Visible = false;
                windowsPreviewSkipEntryPageLabel.Visible = false;
            }

            cancelDownloadButton.Image = Properties.Resources.StopLoading;
            pdfPageNumberEditor.SelectionAlignment = HorizontalAlignment.Center;

            #region Scale StatusBar.ScaledImageSize
            statusBar.ScaledImageSize = Control2.GetSize(16, false);
            statusBar.ScaleImages = ScaleImage.Always;
            #endregion // Scale StatusBar.ScaledImageSize

            #region Scale statusBar.Panels
            // Panel sizes of -1 are left as they are; every other MinWidth and Width goes through
            // ScaleX.
            foreach (UltraStatusPanel panel in statusBar.Panels)
            {
                if (panel.MinWidth != -1)
                    panel.MinWidth = Control2.ScaleX(panel.MinWidth);
                if (panel.Width != -1)
                    panel.Width = Control2.ScaleX(panel.Width);
            }
            #endregion // Scale statusBar.Panels

            #region Toolbar

            // BeginUpdate and EndUpdate bracket the tool changes, and the finally block runs
            // EndUpdate even if a step throws.
            try
            {
                toolbarsManager.BeginUpdate();
                // The blank spring caption and the shortcuts are set only for the main-form style,
                // and only at load. Changing Style later does not revisit them.
                if (_style == PreviewControlStyle.MainFormPreview)
                {
                    ((LabelTool)toolbarsManager.Tools["SpringLabel"]).SharedProps.Caption = string.Empty;

                    #region Set Shortcuts
                    // Most of these shortcuts are plain letter keys with no modifier, cast to
                    // Shortcut. The open command uses Ctrl+Alt+O.
                    toolbarsManager.Tools["NewQuotationDirect"].SharedProps.Shortcut = (Shortcut)Keys.D;
                    toolbarsManager.Tools["NewKeyword"].SharedProps.Shortcut = (Shortcut)Keys.W;
                    toolbarsManager.Tools["NewReferenceTask"].SharedProps.Shortcut = (Shortcut)Keys.T;
                    toolbarsManager.Tools["Open"].SharedProps.Shortcut = (Shortcut)(Keys.Control | Keys.Alt | Keys.O);
                    toolbarsManager.Tools["TextMarkerYellow"].SharedProps.Shortcut = (Shortcut)Keys.Y;
                    toolbarsManager.Tools["TextMarkerRed"].SharedProps.Shortcut = (Shortcut)Keys.Q;
                    toolbarsManager.Tools["TextSelectionPlus"].SharedProps.Shortcut = (Shortcut)Keys.E;
                    toolbarsManager.Tools["TextSelectionRectangle"].SharedProps.Shortcut = (Shortcut)Keys.R;
                    toolbarsManager.Tools["ShowNewFullScreen"].SharedProps.Shortcut = Shortcut.ShiftF11;
                    toolbarsManager.Tools["Screenshot"].SharedProps.Shortcut = (Shortcut)Keys.G;
                    toolbarsManager.Tools["NewQuotationSummary"].SharedProps.Shortcut = (Shortcut)Keys.S;
                    toolbarsManager.Tools["NewQuotationIndirect"].SharedProps.Shortcut = (Shortcut)Keys.F;
                    toolbarsManager.Tools["NewQuotationComment"].SharedProps.Shortcut = (Shortcut)Keys.C;
                    toolbarsManager.Tools["QuoteAbstract"].SharedProps.Shortcut = (Shortcut)Keys.A;
                    toolbarsManager.Tools["ShowHideSearchBar"].SharedProps.Shortcut = Shortcut.CtrlF3;
                    toolbarsManager.Tools["SetFocusToSearchInputBox"].SharedProps.Shortcut = Shortcut.CtrlShiftF3;
                    #endregion // Set Shortcuts
                }
            }
            finally
            {
                toolbarsManager.EndUpdate();
            }

            #endregion // Toolbar

            base.OnLoad(e);
        }
        #endregion // OnLoad

        #region OnProjectDisposing
        protected override void OnProjectDisposing(EventArgs e)
        {
            // Closes the PDF document before base disposing. This happens only when the PDF view
            // exists, the PDF preview is showing, and the project's auto-export setting is on.
            if (_pdfViewControl != null
                && ActivePreviewType == PreviewType.Pdf
                && this.Project.ProjectSettings.AutoExportPdfAnnotations)
            {
                _pdfViewControl.CloseDocument();
            }

            base.OnProjectDisposing(e);
        }
        #endregion // OnProjectDisposing

        #endregion // Methods

        #region Properties

        #region ActiveLocation
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Location ActiveLocation
        {
            get { return this._activeLocation; }
        }
        #endregion // ActiveLocation

        #region ActiveKnowledgeItem
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public KnowledgeItem ActiveKnowledgeItem
        {
            get { return this._activeKnowledgeItem; }
        }
        #endregion // ActiveKnowledgeItem


        #region ActivePreviewType
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public PreviewType ActivePreviewType
        {
            get { return _activePreviewType; }
            // Repeated values are ignored, so the event and the tab switch follow only a real
            // change. Several sub-states share a tab key: BrowserNavigating and Epub use the
            // Browser tab, DownloadCredentialsInput uses the Download tab, and each entry-page
            // state uses its viewer's tab. Any other state is its own key.
            private set
            {
                if (value == _activePreviewType)
                    return;

                _activePreviewType = value;

                PreviewType tabType;
                switch (_activePreviewType)
                {
                    case PreviewType.Browser:
                        tabType = PreviewType.Browser;
                        // A plain browser view always collapses the side panel, while Epub follows
                        // the sidebar setting.
                        browserSplitContainer.Panel1Collapsed = true;
                        break;
                    case PreviewType.BrowserNavigating:
                        tabType = PreviewType.Browser;
                        break;
                    case PreviewType.DownloadCredentialsInput:
                        tabType = PreviewType.Download;
                        break;
                    case PreviewType.Epub:
                        browserSplitContainer.Panel1Collapsed = !Program.Settings.Preview.IsSidebarVisible;
                        tabType = PreviewType.Browser;
                        break;
                    case PreviewType.ImageViewerEntryPage:
                        tabType = PreviewType.ImageViewer;
                        break;
                    case PreviewType.MediaPlayerEntryPage:
                        tabType = PreviewType.MediaPlayer;
                        break;
                    case PreviewType.Pdf:
                        tabType = PreviewType.Pdf;

                        if (_pdfViewControl != null)
                        {
                            // The sidebar and bitmap scaling settings reach the PDF view only in
                            // the main-form style, and only if the view already exists.
                            if (_style == PreviewControlStyle.MainFormPreview)
                            {
                                _pdfViewControl.IsSidebarVisible = Program.Settings.Preview.IsSidebarVisible;
                                _pdfViewControl.IsBitmapScalingActive = Program.Settings.Preview.IsBitmapScalingActive;
                            }
                        }
                        break;
                    case PreviewType.WindowsPreviewEntryPage:
                        tabType = PreviewType.WindowsPreview;
                        break;
                    default:
                        tabType = _activePreviewType;
                        break;
                }

                // Listeners, the toolbar and the status bar see the new state before the tab
                // changes.
                OnActivePreviewTypeChanged(EventArgs.Empty);
                UpdateToolbarForPreviewType();
                UpdateStatusBarForPreviewType();

                // Returns when the matching tab is already selected. For example, moving from
                // Download to DownloadCredentialsInput keeps the page and disposes nothing.
                if (mainTabControl.SelectedTab != null && mainTabControl.SelectedTab.Key.Equals(tabType.ToString(), StringComparison.Ordinal))
                    return;

                // The tab key has to match the enum name exactly. DisposeUnusedControls runs only
                // after an actual tab switch.
                mainTabControl.SelectedTab = mainTabControl.Tabs[tabType.ToString()];
                DisposeUnusedControls();
            }
        }
        #endregion // ActivePreviewType


        #region ActiveReference
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Reference ActiveReference
        {
            get { return _activeReference; }
        }
        #endregion // ActiveReference

        #region ActiveUri
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Uri ActiveUri
        {
            get { return _activeUri; }
            private set
            {
                // Uri equality compares values, so an equal address that is already set is ignored
                // before any rewrite.
                if (value == _activeUri)
                    return;

                // For hosts whose authority ends in the checked suffix, the guest-access page name
                // in the address is replaced by the download page name before the address is
                // stored.
                if (value != null && value.Authority.EndsWith("sharepoint.com", StringComparison.OrdinalIgnoreCase))
                {
                    value = new Uri(value.ToString().Replace("guestaccess.aspx", "download.aspx"));
                }

                _activeUri = value;

                // The tools menu icon follows the address: the gear image when the address is
                // cleared, otherwise the icon for the new URI.
                toolbarsManager.Tools["ToolsMenu"].SharedProps.AppearancesSmall.Appearance.Image = value == null ? Properties.Resources.Gear : _activeUri.GetIcon();
                OnActiveUriChanged(EventArgs.Empty);
            }
        }
        #endregion ActiveUri

        #region AnnotationFilter
        /// <summary>
        /// The filter is kept in a field and is also pushed into the PDF view when that view
        /// already exists.
        /// </summary>
        public Func<ZenlaNia.Garvetro.Annotation, bool> AnnotationFilter
        {
            get { return _annotationFilter; }
            set
            {
                _annotationFilter = value;
                if (_pdfViewControl != null)
                    _pdfViewControl.AnnotationFilter = value;
            }
        }
        #endregion // AnnotationFilter

        #region CanTakeScreenshot
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool CanTakeScreenshot
        {
            get
            {
                // Only these three states allow screenshots; sub-states such as BrowserNavigating,
                // Epub or the entry pages return false.
                switch (_activePreviewType)
                {
                    case PreviewType.ImageViewer:
                    case PreviewType.Pdf:
                    case PreviewType.Browser:
                        return true;
                }

                return false;
            }
        }
        #endregion // CanTakeScreenshot

        #region EventsSuspended
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool EventsSuspended
        {
            get
            {
                return _eventsSuspended;
            }
            set
            {
                // Suspending or resuming only touches the knowledge item repeater. It does so only
                // when knowledge items are the preview type at the moment of the change.
                if (value == _eventsSuspended)
                    return;

                _eventsSuspended = value;

                if (value)
                {
                    switch (this.ActivePreviewType)
                    {
                        case PreviewType.KnowledgeItems:
                            _knowledgeItemsSmartRepeater.SuspendRefresh();
                            break;
                    }
                }
                else
                {
                    switch (this.ActivePreviewType)
                    {
                        case PreviewType.KnowledgeItems:
                            _knowledgeItemsSmartRepeater.ResumeRefresh();
                            break;
                    }
                }
            }
        }
        #endregion // EventsSuspended

        #region Style
        [DefaultValue(typeof(PreviewControlStyle), "MainFormPreview")]
        public PreviewControlStyle Style
        {
            get { return _style; }
            // Changing the style refreshes the toolbar and status bar for the current preview
            // type.
            set
            {
                if (value == _style)
                    return;

                _style = value;
                UpdateToolbarForPreviewType();
                UpdateStatusBarForPreviewType();
            }
        }
        #endregion // Style


        #endregion // Properties
    }
}
