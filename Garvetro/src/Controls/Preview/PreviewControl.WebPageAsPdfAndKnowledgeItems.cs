/*
 * Saves the browsed page or an EPUB as a PDF on a background worker and attaches the file to the
 * active reference. It also routes browser navigation between in-place display, preview-cache hits
 * and downloads, and shows knowledge items in a list preview. The DoWork handler configures the
 * converter, writes the PDF to a path proposed from _activeReference and returns that path as its
 * result; the completion handler resets the toolbar and adds the path as an electronic-address
 * location. The navigation handlers classify each URL with EvaluatePreviewType and then let it
 * load, cancel it, or pass a DownloadInfo to Download through Invoke. The knowledge-item preview
 * creates one smart repeater on first use, then subscribes to the project's filtered item
 * collection and to the repeater's row events so that removals prune the shown list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using ZenlaNia.ApplicationInsights;
using ZenlaNia.Garvetro.Metadata;
using ZenlaNia.Collections;

namespace ZenlaNia.Garvetro.Shell.Controls.Preview
{
  public partial class PreviewControl : GarvetroUserControl, ZenlaNia.Controls.IObserveChildControls
  {
    #region ScreenshotService

    /// <summary>
    /// Runs on the worker thread; the path it stores in e.Result is what the completion handler
    /// attaches. If the argument, its URL or the absolute URI is missing or empty, it returns
    /// without setting a result.
    /// </summary>
    private void browserSaveLocalCopyAsPdfWaitBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
    {
      var arg = (BrowserSaveHtmlAsPdfBackgroundWorkerArgument)e.Argument;

      if (arg == null || arg.Url == null)
        return;

      var absoluteUri = arg.Url.AbsoluteUri;

      if (string.IsNullOrEmpty(absoluteUri))
        return;

      Uri url = new Uri(absoluteUri);

      if (url == null)
        return;

      var htmlToPdfConverter = new EvoPdf.HtmlToPdfConverter();
      // With scripts off and a zero conversion delay, rendering starts at once from the supplied
      // HTML.
      htmlToPdfConverter.JavaScriptEnabled = false;
      htmlToPdfConverter.ConversionDelay = 0;
      htmlToPdfConverter.LicenseKey = ZenlaNia.Pdf.LicenseUtility.ProductLicenseKey;
      htmlToPdfConverter.PdfDocumentOptions.AvoidImageBreak = true;
      htmlToPdfConverter.PdfDocumentOptions.ShowHeader = true;
      htmlToPdfConverter.PdfHeaderOptions.HeaderHeight = 25;
      // Renders with the page's print media rules instead of its screen rules.
      htmlToPdfConverter.MediaType = "print";

      htmlToPdfConverter.PdfDocumentOptions.LeftMargin = 20;
      htmlToPdfConverter.PdfDocumentOptions.TopMargin = 20;
      htmlToPdfConverter.PdfDocumentOptions.RightMargin = 20;
      htmlToPdfConverter.PdfDocumentOptions.BottomMargin = 20;

      // The header is enabled for the whole document, but this per-page callback keeps it only on
      // page 1, so the header line appears once at the top of the PDF.
      htmlToPdfConverter.PrepareRenderPdfPageEvent += (prepareRenderPdfPageParams) =>
      {
        prepareRenderPdfPageParams.Page.ShowHeader = prepareRenderPdfPageParams.PageNumber == 1;
      };

      #region Proxy

      if (Program.Engine.Settings.DataExchange.WebProxy.ProxyType == ZenlaNia.Garvetro.DataExchange.WebProxyType.Custom)
      {
        // The proxy is used as HTTP for HTTPS and other pages, in both the custom and the
        // auto-detect branch.
        htmlToPdfConverter.ProxyOptions.Type = EvoPdf.NetworkProxyType.Http;

        htmlToPdfConverter.ProxyOptions.HostName = Program.Engine.Settings.DataExchange.WebProxy.Host;

        // A port that does not parse as an integer, such as an empty setting, leaves the
        // converter's default port in place instead of throwing.
        if (int.TryParse(Program.Engine.Settings.DataExchange.WebProxy.Port, out int port))
          htmlToPdfConverter.ProxyOptions.PortNumber = port;

        // In both proxy branches, credentials come from the same settings and are set only when
        // GetAuthentication returns true.
        if (Program.Engine.Settings.DataExchange.WebProxy.GetAuthentication(out string username, out string password, encode: true))
        {
          htmlToPdfConverter.ProxyOptions.Username = username;
          htmlToPdfConverter.ProxyOptions.Password = password;
        }
      }
      else if (Program.Engine.Settings.DataExchange.WebProxy.ProxyType == ZenlaNia.Garvetro.DataExchange.WebProxyType.AutoDetect)
      {
        // Auto-detect asks the system proxy for this URL; a null proxy or a bypassed URL leaves
        // the proxy options untouched.
        var webProxy = WebRequest.GetSystemWebProxy();

        if (webProxy != null && !webProxy.IsBypassed(arg.Url))
        {
          Uri proxyUri = webProxy.GetProxy(new Uri(arg.Url.AbsoluteUri));

          if (proxyUri != null)
          {
            htmlToPdfConverter.ProxyOptions.Type = EvoPdf.NetworkProxyType.Http;

            var hostName = proxyUri.Host;

            if (!string.IsNullOrEmpty(hostName))
              htmlToPdfConverter.ProxyOptions.HostName = hostName;

            var port = proxyUri.Port;

            // The host and port are copied only when present, so an empty host or port 0 keeps the
            // converter's defaults.
            if (port != 0)
              htmlToPdfConverter.ProxyOptions.PortNumber = port;

            if (Program.Engine.Settings.DataExchange.WebProxy.GetAuthentication(out string username, out string password, encode: true))
            {
              htmlToPdfConverter.ProxyOptions.Username = username;
              htmlToPdfConverter.ProxyOptions.Password = password;
            }
          }
        }
      }

      #endregion Proxy

      var headerString = string.Empty;

      // Only Browser and Epub produce header text. Any other preview type leaves headerString
      // empty and adds no header element, although the header band stays enabled on page 1. The
      // date uses the general "g" pattern, which gives the short date and short time.
      switch (arg.PreviewType)
      {
        case PreviewType.Browser:
          headerString = string.Format(ZenlaNia.Resources.Strings.HtmlToPdfConversionHeaderText, Environment.DefaultFont.Name, Environment.InformationalVersion.Major, Environment.InformationalVersion.Minor, DateTime.Now.ToString("g") ,arg.Url);
          break;
        case PreviewType.Epub:
          // Path.GetFileName strips the directory, so only the EPUB's file name appears in the
          // header.
          headerString = string.Format(ZenlaNia.Resources.Strings.HtmlToPdfConversionHeaderTextForEpub, Environment.DefaultFont.Name, Path.GetFileName(arg.SourceName), Environment.InformationalVersion.Major, Environment.InformationalVersion.Minor, DateTime.Now.ToString("g"));
          break;
      }

      if (!string.IsNullOrEmpty(headerString))
        htmlToPdfConverter.PdfHeaderOptions.AddElement(new EvoPdf.HtmlToPdfElement(0, 0, headerString, null));

      // The PDF file name is derived from the active reference with a .pdf extension; this field
      // is read from the worker thread.
      var localFilePath = FileNameUtility.ProposeLocalFilePath(_activeReference, ".pdf", true);

      try
      {
        Telemetry.TrackTrace("PDF Conversion: SavePdfFromHtmlStringToFile",
            ("Html", arg.Html),
            ("localFilePath", localFilePath),
            ("AbsoluteUri", arg.Url.AbsoluteUri));

        // Asks the converter to record where img elements end up, so the mapping result can be
        // traced after conversion.
        htmlToPdfConverter.HtmlElementsMappingOptions.HtmlElementSelectors = new string[] { "img" };
        // Converts the HTML already captured from the browser and uses the page URL as the base,
        // so relative links and images resolve.
        htmlToPdfConverter.ConvertHtmlToFile(arg.Html, arg.Url.AbsoluteUri, localFilePath);
        Telemetry.TrackTrace("PDF Conversion: HtmlElementsMappingResult for img",
          ("HtmlElementsMappingResult", htmlToPdfConverter.HtmlElementsMappingOptions.HtmlElementsMappingResult.ToString()));
      }
      catch (EvoPdf.HtmlConvertException hce)
      {
        Telemetry.TrackException(hce,
            ("Description", "PDF Conversion: HtmlConvertException - Trying SavePdfFromUrlToFile"),
            ("Url", arg.Url),
            ("localFilePath", localFilePath));

        // Fallback: if converting the captured HTML fails, the converter loads the URL itself and
        // writes to the same path. An exception here leaves DoWork and reaches the completion
        // handler as e.Error.
        htmlToPdfConverter.ConvertUrlToFile(
            arg.Url.ToString(),
            localFilePath);
      }

      e.Result = localFilePath;
    }


    /// <summary>
    /// Runs on the UI thread after DoWork. The toolbar is reset before the error check, so the wait
    /// state ends whether the conversion succeeded or failed.
    /// </summary>
    private void browserSaveLocalCopyAsPdfWaitBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
      #region Reset Progressbar

      toolbarsManager.Tools["browserSaveLocalCopyAsPdfLabel"].SharedProps.Visible = true;
      browserSaveLocalCopyAsPdfProgressBar.Style = ProgressBarStyle.Blocks;
      toolbarsManager.Tools["progressBarContainer"].SharedProps.Visible = false;
      toolbarsManager.Tools["browserSaveLocalCopyAsPdfWaitLabel"].SharedProps.Visible = false;
      Cursor = Cursors.Default;

      #endregion Reset Progressbar

      if (e.Error != null)
      {
        Telemetry.TrackException(e.Error, SeverityLevel.Error);
        // The error is shown as a message box owned by the top-level window, and no location is
        // added.
        MessageBox.Show(TopLevelControl, e.Error.Message, ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        return;
      }

      // Result is null when DoWork returned early for a missing URL, and nothing is attached then.
      if (e.Result == null)
        return;

      var localPath = e.Result.ToString();

      // The saved PDF becomes a new location of the same _activeReference that was used to propose
      // its file name.
      _activeReference.Locations.Add(LocationType.ElectronicAddress, localPath, "");
    }

    #endregion ScreenshotService

    #region Browser

    #region Events

    private void browser_Navigating(object sender, WebBrowserNavigatingEventArgs e)
    {
      // Browser and ImageViewer URLs load in place and Unknown ones are blocked. Every other type
      // is cancelled and handled as a file preview, served from the preview cache or downloaded.
      var previewType = EvaluatePreviewType(e.Url);

      switch (previewType)
      {
        case PreviewType.Browser:
        case PreviewType.ImageViewer:
          // Nothing to do here, because user wants to navigate
          break;
        case PreviewType.Unknown:
          e.Cancel = true;
          break;
        default:
          // Navigations to the browser's own ieframe.dll pages are let through.
          if (e.Url.Host.Equals("ieframe.dll", StringComparison.Ordinal))
            break;

          e.Cancel = true;

          // A URL equal to _activeUri is passed as a null relayed URI, so the lookup and download
          // work on the active source; any other URL is relayed.
          var relayedUri = e.Url == _activeUri ? null : e.Url;
          var pfcUri = PreviewFileCache.FindCacheFileForSource(relayedUri);

          if (pfcUri != null)
          {
            // Cache hit! We already have the cached file – so skip the downloading part, display cached version immediatly
            ActiveUri = pfcUri;
            ShowFile(PreviewBehaviour.DisableDownload);
            return;
          }

          var downloadInfo = new DownloadInfo() { ActiveUri = _activeUri, PreviewType = previewType, RelayedUri = relayedUri };
          // Invoke runs Download synchronously on the thread that owns the control.
          Invoke(new DownloadInvoker(Download), downloadInfo);

          break;
      }
    }
    /// <summary>
    /// Acts after a navigation has finished. If the control has switched away from a browser-type
    /// preview, any page other than about:blank is replaced by about:blank. Non-browser types stop
    /// the load and go straight to Download; unlike browser_Navigating, this path does not check
    /// the preview cache.
    /// </summary>
    private void browser_Navigated(object sender, WebBrowserNavigatedEventArgs e)
    {
      if (ActivePreviewType != PreviewType.BrowserNavigating
        && ActivePreviewType != PreviewType.Browser
        && ActivePreviewType != PreviewType.Epub
        && !e.Url.ToString().Equals("about:blank", StringComparison.OrdinalIgnoreCase))
      {
        _browser.Stop();
        _browser.Navigate("about:blank");
        return;
      }

      // about: URLs are ignored here except in EPUB mode, where they still reach the
      // classification below.
      if (ActivePreviewType != PreviewType.Epub)
      {
        if (e.Url.Scheme.Equals("about", StringComparison.OrdinalIgnoreCase))
          return;
      }

      var previewType = EvaluatePreviewType(e.Url);

      switch (previewType)
      {
        case PreviewType.Browser:
        case PreviewType.ImageViewer:
          return;
        case PreviewType.Unknown:
          _browser.Stop();
          return;
        default:

          if (e.Url.Host.Equals("ieframe.dll", StringComparison.Ordinal))
            break;

          _browser.Stop();

          var relayedUri = e.Url == _activeUri ? null : e.Url;

          var downloadInfo = new DownloadInfo() { ActiveUri = _activeUri, PreviewType = previewType, RelayedUri = relayedUri };
          Invoke(new DownloadInvoker(Download), downloadInfo);

          break;
      }
    }
    /// <summary>
    /// Settles the final preview type and shows the save-as-PDF label when the page qualifies. It
    /// then raises the completion again with the document's actual URL.
    /// </summary>
    private void browser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
    {
      if (ActivePreviewType != PreviewType.BrowserNavigating
        && ActivePreviewType != PreviewType.Browser
        && ActivePreviewType != PreviewType.Epub
        && !e.Url.ToString().Equals("about:blank", StringComparison.OrdinalIgnoreCase))
      {
        _browser.Stop();
        _browser.Navigate("about:blank");
        return;
      }

      // The type follows the originally requested _activeUri, so an EPUB stays Epub while its
      // inner HTML pages load. A completed about:blank returns early, and other about: pages leave
      // the type unchanged.
      if (_activeUri != null && EvaluatePreviewType(_activeUri) == PreviewType.Epub)
      {
        ActivePreviewType = PreviewType.Epub;
      }
      else
      {
        if (e.Url.Scheme.Equals("about", StringComparison.OrdinalIgnoreCase))
        {
          if (e.Url.AbsolutePath.Equals("blank", StringComparison.OrdinalIgnoreCase))
            return;
        }
        // If preview type of original URL isn't epub, reset preview type to browser, because HTML is shown
        else
        {
          ActivePreviewType = PreviewType.Browser;
        }
      }
      // Falls back to the event URL when no document is loaded.
      Uri currentUri = _browser.Document == null ? e.Url : _browser.Document.Url;

      // Disable ScreenshotService on blank pages, pdfs or in cache preview mode
      if (Style == PreviewControlStyle.ReadOnly
        && !currentUri.IsFile
        && !currentUri.Scheme.Equals("about", StringComparison.Ordinal)
        && _browser.Document != null
        && _browser.DocumentText != null
        && !_browser.DocumentText.Contains("res://ieframe.dll")
        && Project.DesktopProjectConfiguration.Permissions.PermissionResolved == ProjectPermissionResolved.Write
      )
      {
        // A loaded web page qualifies in read-only style with write permission, unless it is a
        // file, an about: page or an ieframe.dll error page. The label is shown and the wait
        // indicators are hidden.
        toolbarsManager.Tools["browserSaveLocalCopyAsPdfLabel"].SharedProps.Visible = true;
        toolbarsManager.Tools["progressBarContainer"].SharedProps.Visible = false;
        toolbarsManager.Tools["browserSaveLocalCopyAsPdfWaitLabel"].SharedProps.Visible = false;
      }
      else if(ActivePreviewType == PreviewType.Epub && !PreviewFileCache.IsCacheFile(_activeUri))
      {
        // EPUBs qualify too, unless the active URI is already a preview-cache file. Neither branch
        // hides the label when the page does not qualify.
        toolbarsManager.Tools["browserSaveLocalCopyAsPdfLabel"].SharedProps.Visible = true;
        toolbarsManager.Tools["progressBarContainer"].SharedProps.Visible = false;
        toolbarsManager.Tools["browserSaveLocalCopyAsPdfWaitLabel"].SharedProps.Visible = false;
      }

      // The new event args carry currentUri, so listeners see the document's URL instead of the
      // raw event URL.
      var pdce = new WebBrowserDocumentCompletedEventArgs(currentUri);

      OnBrowserDocumentCompleted(pdce);
    }
    private void browser_ProgressChanged(object sender, WebBrowserProgressChangedEventArgs e)
    {
      // Progress is shown only while the Browser tab is selected.
      if (!mainTabControl.SelectedTab.Key.Equals("Browser", StringComparison.Ordinal))
        return;

      if (e.CurrentProgress > 0)
      {
        ShowProgressBar();

        // Progress arrives as long values, so each is clamped to int.MaxValue before conversion
        // and Convert.ToInt32 cannot overflow. Max is then raised to current, so Value never
        // exceeds Maximum; for example, current 150 and max 100 become 150 and 150. Maximum is set
        // before Value for the same reason.
        int current = e.CurrentProgress > int.MaxValue ? int.MaxValue : Convert.ToInt32(e.CurrentProgress);
        int max = e.MaximumProgress > int.MaxValue ? int.MaxValue : Convert.ToInt32(e.MaximumProgress);

        if (current > max)
          max = current;

        progressBar.Maximum = max;
        progressBar.Value = current;
      }
      else
        HideProgressBar();

    }
    private void browser_StatusTextChanged(object sender, EventArgs e)
    {
      // Status text is copied to the status bar only while the Browser tab is selected.
      if (!mainTabControl.SelectedTab.Key.Equals("Browser", StringComparison.Ordinal))
        return;

      statusBar.Panels["StatusText"].Text = _browser.StatusText;
    }
    /// <summary>
    /// Marks each script error as handled so the browser shows no error prompt, then records it as
    /// an information-level trace. Any exception while building the trace, such as from a missing
    /// current document, is reported instead of leaving the handler.
    /// </summary>
    private void Window_Error(object sender, HtmlElementErrorEventArgs e)
    {
      e.Handled = true;

      try
      {
        SasTraceTelemetry sasTT = new SasTraceTelemetry();
        {
          sasTT.Message = "Script Error on page was suppressed";
          sasTT.SeverityLevel = SeverityLevel.Information;
        }

        sasTT.Properties.Add("page", _browser.Document.Url.ToStringSafe());
        sasTT.Properties.Add("file", e.Url.ToStringSafe());
        sasTT.Properties.Add("line", e.LineNumber.ToStringSafe());
        sasTT.Properties.Add("error", e.Description.ToStringSafe());

        Telemetry.TrackTrace(sasTT);
      }
      catch (Exception ex)
      {
        Telemetry.TrackException(ex);
      }
    }

    #endregion Events
    #endregion Browser

    #region Knowledge Item Preview

    /// <summary>
    /// Attaches the three row handlers when start is true and detaches them otherwise. The same
    /// handler set is used in both cases, so a detach undoes an attach.
    /// </summary>
    private void ObserveKnowledgeItemsSmartRepeater(bool start)
    {
      if (start)
      {
        _knowledgeItemsSmartRepeater.RowDoubleClick += knowledgeItemsSmartRepeater_RowDoubleClick;
        _knowledgeItemsSmartRepeater.RowMouseDown += knowledgeItemsSmartRepeater_RowMouseDown;
        _knowledgeItemsSmartRepeater.RowMouseUp += knowledgeItemsSmartRepeater_RowMouseUp;
      }
      else
      {
        _knowledgeItemsSmartRepeater.RowDoubleClick -= knowledgeItemsSmartRepeater_RowDoubleClick;
        _knowledgeItemsSmartRepeater.RowMouseDown -= knowledgeItemsSmartRepeater_RowMouseDown;
        _knowledgeItemsSmartRepeater.RowMouseUp -= knowledgeItemsSmartRepeater_RowMouseUp;
      }
    }
    /// <summary>
    /// Unsubscribing is skipped once the project is disposed.
    /// </summary>
    private void ObserveProjectAllKnowledgeItems(bool start)
    {
      if (start)
      {
        Project.AllKnowledgeItemsFiltered.CollectionChanged += ProjectAllKnowledgeItems_CollectionChanged;
      }
      else
      {
        // Uses crossover event
        if (!Project.IsDisposed)
          Project.AllKnowledgeItemsFiltered.CollectionChanged -= ProjectAllKnowledgeItems_CollectionChanged;
      }
    }

    #endregion

    #region Knowledge Item Preview (Private)
    /// <summary>
    /// Preview for Knowledge Overview (quickly add / remove ko. links)
    /// </summary>
    private void ShowKnowledgeItems(IList<KnowledgeItem> knowledgeItems, bool isReferenceEditorOverviewKnowledgeItemPreview = false)
    {
      // The flag is stored on every call and later chooses the right-click menu, but the
      // composition is chosen only when the repeater is first created.
      _isReferenceEditorOverviewKnowledgeItemPreview = isReferenceEditorOverviewKnowledgeItemPreview;
      if (_knowledgeItemsSmartRepeater == null)
      {
        _knowledgeItemsSmartRepeater = new SmartRepeaters.KnowledgeItemPreviewSmartRepeater();
        _knowledgeItemsSmartRepeater.AutoSelectAfterDataSourceChange = false;
        _knowledgeItemsSmartRepeater.KnowledgeItemComposition = isReferenceEditorOverviewKnowledgeItemPreview ? Program.Settings.MainForm.ReferenceEditorQuotationPreviewComposition : Program.Settings.MainForm.KnowledgeOrganizerPreviewComposition;
        _knowledgeItemsSmartRepeater.ShowLineBetweenRows = true;
        _knowledgeItemsSmartRepeater.ShowBottomLine = true;
        _knowledgeItemsSmartRepeater.Dock = DockStyle.Fill;

        // Adopts the color scheme of the hosting form when it is a FormBase; otherwise the
        // repeater keeps its own.
        var colorProviderControl = this.TopLevelControl as ZenlaNia.Controls.FormBase;

        if (colorProviderControl != null)
          _knowledgeItemsSmartRepeater.ChangeColorScheme(colorProviderControl.ColorScheme);

        knowledgeItemsTabControlPage.Controls.Add(_knowledgeItemsSmartRepeater);
      }

      ActivePreviewType = PreviewType.KnowledgeItems;
      // The data source is replaced on every call, before the collection and row subscriptions are
      // made.
      _knowledgeItemsSmartRepeater.DataSource = new NotificationCollection<KnowledgeItem>(false, false, true, false, knowledgeItems);

      ObserveProjectAllKnowledgeItems(true);
      ObserveKnowledgeItemsSmartRepeater(true);
    }
    #endregion

    #region Project Task Group Preview (Events)
    /// <summary>
    /// Keeps the preview in step with the project's filtered items. On a clear or a removal, every
    /// shown item that is no longer in the filtered collection is dropped, and an empty preview
    /// falls back to ShowNoPreview. Other change types are ignored, and nothing happens while
    /// events are suspended or before the repeater has data.
    /// </summary>
    private void ProjectAllKnowledgeItems_CollectionChanged(object sender, CollectionChangedEventArgs<KnowledgeItem> e)
    {
      if (this.IsDisposed || this.Disposing) return;
      if (_eventsSuspended)
        return;

      if (_knowledgeItemsSmartRepeater == null || _knowledgeItemsSmartRepeater.DataSource == null)
        return;

      switch (e.ChangeType)
      {
        case CollectionChangeType.CollectionCleared:
          // A clear is acted on only when its records include an item currently shown; otherwise
          // the preview is left as it is.
          if (!e.HasRecords || !e.Records.Any(record => _knowledgeItemsSmartRepeater.DataSource.Contains(record.Item)))
            return;

          _knowledgeItemsSmartRepeater.DataSource.RemoveAll(item => !Project.AllKnowledgeItemsFiltered.Contains(item));

          if (!_knowledgeItemsSmartRepeater.DataSource.Any())
            ShowNoPreview();
          break;
        case CollectionChangeType.ItemRemoved:
          _knowledgeItemsSmartRepeater.DataSource.RemoveAll(item => !Project.AllKnowledgeItemsFiltered.Contains(item));

          if (!_knowledgeItemsSmartRepeater.DataSource.Any())
            ShowNoPreview();
          break;
      }
    }
    #endregion

    #region Knowledge Item Preview (Events)
    /// <summary>
    /// Opens the knowledge-item form for the double-clicked row. With Alt held, it opens through
    /// the shell form for the row's item. Otherwise it goes through the row as an inplace-editor
    /// parent, with the clicked control as the initial focus. Events already marked handled are
    /// skipped.
    /// </summary>
    void knowledgeItemsSmartRepeater_RowDoubleClick(object sender, Garvetro.Shell.Controls.SmartRepeaters.SmartRepeaterRowMouseEventArgs<KnowledgeItem> e)
    {
      if (this.IsDisposed || this.Disposing) return;
      if (e.Handled)
        return;

      try
      {
        TopLevelControl.Cursor = Cursors.WaitCursor;
        if ((ModifierKeys & Keys.Alt) == Keys.Alt)
        {
          var projectShellForm = this.TopLevelControl as ProjectShellForm;
          if (projectShellForm == null)
            return;
          projectShellForm.ProjectShell.ShowKnowledgeItemFormForExistingItem(projectShellForm, e.Row.ListItem);
        }
        else
        {
          var parent = (IKnowledgeItemTextInplaceEditorParent)e.Row;
          parent.SetInitialFocusInfo(e.Control, e);
          parent.ProjectShellForm.ProjectShell.ShowKnowledgeItemFormForExistingItem(parent);
        }
      }
      finally
      {
        // The finally block restores the cursor even when the Alt branch returns early because the
        // top-level form is not a ProjectShellForm.
        TopLevelControl.Cursor = Cursors.Default;
      }
    }
    /// <summary>
    /// Marks a press on the reference-index field as handled; the navigation to the reference
    /// happens on mouse-up.
    /// </summary>
    void knowledgeItemsSmartRepeater_RowMouseDown(object sender, Garvetro.Shell.Controls.SmartRepeaters.SmartRepeaterRowMouseEventArgs<KnowledgeItem> e)
    {
      if (this.IsDisposed || this.Disposing) return;
      var context = e.GetControlContext();
      if (context == null)
        return;

      var kipd = context.Property as KnowledgeItemPropertyDescriptor;
      if (kipd == null)
        return;

      switch (kipd.PropertyId)
      {
        // Handle clicks on references when we are in read-only mode
        case KnowledgeItemPropertyId.ReferenceIndex:
          e.Handled = true;
          break;
      }
    }
    /// <summary>
    /// A left click on the reference index makes that item's reference active and switches the main
    /// form to the reference editor. A right click selects the row if it is not already selected,
    /// then opens the context menu that matches the preview's mode.
    /// </summary>
    void knowledgeItemsSmartRepeater_RowMouseUp(object sender, Garvetro.Shell.Controls.SmartRepeaters.SmartRepeaterRowMouseEventArgs<KnowledgeItem> e)
    {
      if (this.IsDisposed || this.Disposing) return;
      if (e.Button == MouseButtons.Left)
      {
        // Handle clicks on references when we are in read-only mode
        var context = e.GetControlContext();
        if (context == null)
          return;

        var kipd = context.Property as KnowledgeItemPropertyDescriptor;
        if (kipd == null)
          return;

        switch (kipd.PropertyId)
        {
          // Handle clicks on references when we are in read-only mode
          case KnowledgeItemPropertyId.ReferenceIndex:
            // We are handling the event here
            e.Handled = true;
            // Items without a reference stay marked handled but do nothing.
            if (e.Row.ListItem.Reference == null)
              return;

            var shellForm = this.TopLevelControl as ProjectShellForm;
            if (shellForm == null)
              return;

            try
            {
              TopLevelControl.Cursor = Cursors.WaitCursor;
              shellForm.ProjectShell.PrimaryMainForm.ActiveReference = e.Row.ListItem.Reference;
              shellForm.ProjectShell.PrimaryMainForm.ActiveWorkspace = MainFormWorkspace.ReferenceEditor;
            }
            finally
            {
              TopLevelControl.Cursor = Cursors.Default;
            }
            break;
        }
      }
      else if (e.Button == MouseButtons.Right)
      {
        // Right-clicking inside an existing selection keeps that selection intact.
        if (!_knowledgeItemsSmartRepeater.SelectedItems.Contains(e.Row.ListItem))
          _knowledgeItemsSmartRepeater.SelectAndActivate(e.Row.ListItem);

        if (_isReferenceEditorOverviewKnowledgeItemPreview)
          toolbarsManager.ShowPopup("ReferenceQuotationsPreviewContextMenu");
        else
          toolbarsManager.ShowPopup("KnowledgeOrganizerPreviewContextMenu");
      }
    }
    #endregion

    #region Download Credentials
    /// <summary>
    /// Switches the download panel from the credential prompt back to the progress view: the six
    /// credential controls are hidden, and the progress bar, info text, status label and cancel
    /// button are shown.
    /// </summary>
    void HideDownloadCredentialsControls()
    {
      _downloadCredentialsTitleLabel.Visible = false;
      _downloadCredentialsUserNameLabel.Visible = false;
      _downloadCredentialsUserNameEditor.Visible = false;
      _downloadCredentialsPasswordLabel.Visible = false;
      _downloadCredentialsPasswordEditor.Visible = false;
      _downloadCredentialsOKButton.Visible = false;

      downloadProgressBar.Visible = true;
      downloadInfoTextEditor.Visible = true;
      downloadStatusLabel.Visible = true;
      cancelDownloadButton.Visible = true;
    }
    #endregion
  }
}
