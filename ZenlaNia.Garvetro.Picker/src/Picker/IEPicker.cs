/*
 * Implements an Internet Explorer add-in object that receives its browser site through SetSite; a
 * background STA thread then repairs the MenuExt registry entry, loads settings and calls
 * Observe(true). Navigations pass through ValidateNavigate, which treats a fixed set of command
 * URLs as in-process commands, cancels them and opens menus, dialogs or ISBN/DOI searches.
 * Completed documents get a mouse-up hook that records right-clicked image paths. When ISBN
 * picking is on, they also get an STA worker that runs the page modifier and hunters on the page
 * and its frames. Context menus are rebuilt on each opening from the current image, selection and
 * settings, and their items route through PerformCommand to GarvetroEngine, SearchHelper and the
 * dialogs.
 */
using Microsoft.Win32;
using mshtml;
using SHDocVw;
using ZenlaNia.Garvetro.Picker.Hunters;
using ZenlaNia.Garvetro.Picker.Properties;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;

namespace ZenlaNia.Garvetro.Picker
{
  [ProgId("Garvetro Picker for Internet Explorer")]
  [Guid("609D670F-B735-4da7-AC6D-F3BD358E325E")]
  [ClassInterface(ClassInterfaceType.None)]
  [ComVisible(true)]
  public partial class IEPicker : IObjectWithSite, IOleCommandTarget
  {
    #region Win32 Api

    /// <summary>
    /// Imports the GDI GetDC function under the managed name GetDCCE; SetLastError lets
    /// Marshal.GetLastWin32Error report a failure.
    /// </summary>
    [DllImport("User32.dll", EntryPoint = "GetDC", SetLastError = true)]
    private static extern IntPtr GetDCCE(IntPtr hWnd);

    #endregion

    /// <summary>
    /// HRESULT raised when a frame's document is read across a security boundary;
    /// GetDocumentFromWindow compares COMException.ErrorCode against it to decide whether to try
    /// the service-provider route instead of giving up.
    /// </summary>
    private const int E_ACCESSDENIED = -2147024891;

    /// <summary>
    /// Service and interface identifiers for IServiceProvider.QueryService in
    /// GetDocumentFromWindow; they are static fields rather than constants because QueryService
    /// takes both by ref.
    /// </summary>
    private static Guid IID_IWebBrowserApp = new Guid("0002DF05-0000-0000-C000-000000000046");
    private static Guid IID_IWebBrowser2 = new Guid("D30C1661-CDAF-11D0-8A3E-00C04FC9E26E");

    /// <summary>
    /// Both fields receive the same site object in SetSite, cast to the newer and the older browser
    /// event interface, before the init thread calls Observe.
    /// </summary>
    private DWebBrowserEvents2_Event _webBrowser2Events;
    private DWebBrowserEvents_Event _webBrowser1Events;

    #region Etc

    /// <summary>
    /// Create a Screenshot of the visible area
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void screenshot1ToolStripMenuItem_Click(object sender, EventArgs e)
    {

      // Renders only the visible client area of the live document and passes the bitmap straight
      // on; unlike the full-page snapshot item, no hidden browser or page reload is involved.
      GarvetroEngine.SendCover(this.CreateScreenshot());

    }

    /// <summary>
    /// Create Screenshot
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void screenshot2KomToolStripMenuItem_Click(object sender, EventArgs e)
    {
      // Full-page snapshot: a hidden WebBrowser control is sized to the whole scrollable body of
      // the current page and loads the same URL again, so the capture reflects a fresh load rather
      // than the live page's state; the bitmap is taken later in w_DocumentCompleted.
      try
      {
        var w = new WebBrowser();
        w.CreateControl();
        w.ScriptErrorsSuppressed = true;

        var doc2 = Explorer.Document as IHTMLDocument2;
        var t = doc2.body;

        // use width and height of all origin scrollbar !

        w.Width = Convert.ToInt32(doc2.body.getAttribute("scrollWidth", 0));
        // Width equals scrollWidth, while height gets 10 extra pixels over scrollHeight; e.g. a
        // body with scrollHeight 2400 gives a control 2410 pixels tall. These sizes later become
        // the bitmap size in CreateScreenshotFull.
        w.Height = Convert.ToInt32(doc2.body.getAttribute("scrollHeight", 0))+10;

        // The handler is attached before Navigate so this load's completion cannot be missed; the
        // event may fire once per frame, which the ReadyState check in the handler filters.
        w.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(w_DocumentCompleted);
        w.Navigate(this.Explorer.LocationURL);
      }
      catch(Exception ex)
      {
        PickerEngine.Trace(ex);
      }
    }

    // screenshot generator - normaly the image is shot only from the visible area of the screen,
    // but is used only for COM servers which are in process (especially "mshtml.dll").
    // so its working for internet explorer provided that IE process must be the own process of the application.
    // Thus there is no visible IE app first.
    private Bitmap CreateScreenshot()
    {
      // Draws the live document through IViewObjectEx into a bitmap the size of the document's
      // client area, so only what fits the viewport is captured.
      var viewObj = this.Explorer.Document as IViewObjectEx;

      var doc = this.Explorer.Document as HTMLDocument;

      // Client width and height are read from the root element first; when the root reports 0 the
      // body's value is used instead, checked separately for each dimension.
      int width = Convert.ToInt32(((DispHTMLDocument)doc).documentElement.getAttribute("clientWidth",0));
      int height = Convert.ToInt32(((DispHTMLDocument)doc).documentElement.getAttribute("clientHeight", 0));

      // IE 8
      if(width==0)
      {
        width=Convert.ToInt32(((DispHTMLDocument)doc).body.getAttribute("clientWidth", 0));
     
      }

      if(height==0)
      {
        height = Convert.ToInt32(((DispHTMLDocument)doc).body.getAttribute("clientHeight", 0));
      }

      // The same rectangle, anchored at 0,0, serves as both bounds arguments of Draw, so the
      // rendered content maps one to one onto the bitmap pixels.
      var r2 = new RECT2 { Top = 0, Left = 0, Right = width, Bottom = height };

      Image img = new Bitmap(width, height);

      using (Graphics graphics = Graphics.FromImage(img))
      {
        IntPtr hdc = graphics.GetHdc();
        // DVASPECT_CONTENT requests the normal rendering of the document, drawn into the device
        // context of the bitmap's Graphics object.
        viewObj.Draw((uint)DVASPECT.DVASPECT_CONTENT, 1, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, hdc, r2, r2, IntPtr.Zero, 0);
      }

      return img as Bitmap;
    }

    // create image from a webbrowser object - is not depending on the position of the ie process.
    // OLE rendering allows Draw calls to be made on the object outside its natural container
    // in particular in a device context of a bitmap.
    private Bitmap CreateScreenshotFull(WebBrowser b)
    {
      try
      {
        // The fixed 200 ms pause gives the hidden control time after DocumentCompleted before it
        // is drawn.
        System.Threading.Thread.Sleep(200);

        var viewObj = b.Document.DomDocument as IViewObjectEx;

        Image img = new Bitmap(b.Width, b.Height);

        var dv = new DVTARGETDEVICE { tdExtDevmodeOffset = 2 };

        using (Graphics graphics = Graphics.FromImage(img))
        {
          IntPtr hdc = graphics.GetHdc();
          var r2 = new RECT2 { Top = 0, Left = 0, Right = b.Width, Bottom = b.Height };
          // The device context taken from the Graphics object is released right after Draw and
          // still inside the using block, before the Graphics is disposed.
          viewObj.Draw((uint)DVASPECT.DVASPECT_CONTENT, 0, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, hdc, r2, r2, IntPtr.Zero, 0);
          graphics.ReleaseHdc(hdc);
        }

        return img as Bitmap;
      }
      catch(Exception ex)
      {
        PickerEngine.Trace(ex);
      }

      // Any failure is traced and null is returned, which w_DocumentCompleted passes on unchanged
      // to SendCover.
      return null;


    }

    /// <summary>
    /// create screenshot event handler
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    void w_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
    {
      try
      {
        var b = sender as WebBrowser;
        // DocumentCompleted can fire for frames before the whole page has loaded; only the event
        // that finds the control fully complete triggers the capture.
        if (b.ReadyState == WebBrowserReadyState.Complete)
        {
          GarvetroEngine.SendCover(this.CreateScreenshotFull(b));
        }
      }
      catch (Exception ex)
      {
        PickerEngine.Trace(ex);
      }

    }

    #endregion
    #region Properties

    /// <summary>
    /// holds the image path for the right clicked image
    /// </summary>
    private string _imagePath = string.Empty;

    /// <summary>
    /// determines if the request should be cancelled ( fix for popup advertisments =(
    /// </summary>
    private bool _cancelRequest = true;

    /// <summary>
    /// Created on first use by the property below and kept for the lifetime of this add-in
    /// instance, so each browser window reuses its own menu.
    /// </summary>
    private PickerContextMenu _contextMenu;

    /// <summary>
    /// create picker ContextMenü - one for each IE Window
    /// </summary>
    private PickerContextMenu PickerContextMenu
    {
      get
      {
        if (this._contextMenu == null)
          this._contextMenu = new PickerContextMenu();
        return this._contextMenu;
      }
    }

    /// <summary>
    /// Static, so it is shared by every IEPicker in the process: while one window's search or
    /// preferences dialog runs, the search handlers of all windows return at once.
    /// </summary>
    private static bool _dialogIsOpen = false;

    /// <summary>
    /// Reference to the Internet Explorer application
    /// </summary>
    internal SHDocVw.WebBrowserClass Explorer
    {
      get {
        // The browser object is resolved from the stored site only once; afterwards the cached
        // instance is returned even if SetSite later clears the site.
        if (this._explorer == null && this.m_Site != null)
          this._explorer = IEfromSite(this.m_Site);
        return this._explorer; }
    }
    private object m_Site;

    private SHDocVw.WebBrowserClass _explorer;

    /// <summary>
    /// The HunterManager manages the availabe hunters
    /// </summary>
    internal HunterManager HunterManager
    {
      // Created lazily and given this instance; PageModifier below uses the null-coalescing form
      // of the same lazy pattern.
      get {
        if (this._hunters == null)
          this._hunters = new HunterManager(this);
        return this._hunters; }
    }

    private HunterManager _hunters;

    internal PageModifier PageModifier
    {
      get { return this._pageMod ?? (this._pageMod = new PageModifier()); }
    }

    /// <summary>
    /// Holds the PageManipulator Script
    /// </summary>
    private PageModifier _pageMod;

    /// <summary>
    /// Actives the Selection
    /// </summary>
    public IHTMLTxtRange ActiveSelection { get; set; }

    /// <summary>
    /// Returns the Active Range
    /// </summary>
    private IHTMLTxtRange ActiveRange
    {
      get
      {
        try
        {
          // Returns a text range over the current selection, first in the top document and, only
          // when the top selection is not of type Text, in each frame document read directly from
          // window.document. Pages whose URL contains the excluded host string always give null,
          // and any exception is traced and also yields null.
          if (this.Explorer.LocationURL.IndexOf("docs.google.com") != -1)
            return null;

          // check parent document
          var d = this.Explorer.Document as HTMLDocument;
          var sel = d.selection;

          if (sel != null)
          {
            if (sel.type == "Text")
            {
              var range = (IHTMLTxtRange)sel.createRange();
              // When the top selection is Text but its range has null text, the method falls
              // through to null without looking at frames.
              if (range.text != null)
                return range;
            }
            else
            {
              var iframes = d.frames;
              if (iframes.length > 0)
              {

                // check child documents

                for (int n = 0; n < iframes.length; n++)
                {
                  object index = n;
                  // FramesCollection.item takes a ref object, so the loop index is boxed first;
                  // the first frame holding a Text selection with non-null text wins.
                  var w = iframes.item(ref index) as IHTMLWindow2;
                  if (w != null)
                  {
                    var lw = w.document as HTMLDocument;
                    if (lw != null)
                    {
                      sel = lw.selection;
                      if (sel.type == "Text")
                      {
                        var range = (IHTMLTxtRange)sel.createRange();
                        if (range.text != null)
                          return range;
                      }
                    }
                  }
                }
              }
            }
          }
        }
        catch (Exception ex)
        {
          PickerEngine.Trace(ex);
        }
        return null;
      }
    }

    /// <summary>
    /// Returns the SelectedText
    /// </summary>
    private string SelectedText
    {
      get
      {
        try
        {
          // Same search order as ActiveRange, but returns plain text and reads frame documents
          // through GetDocumentFromWindow so frames that deny direct access are still tried. A
          // Text selection in the top document ends the search even when its text is null; that
          // case and every failure return an empty string, so callers can test Length without a
          // null check.
          if (this.Explorer.LocationURL.IndexOf("docs.google.com") != -1)
            return string.Empty;

          var d = this.Explorer.Document as HTMLDocument;
          var sel = d.selection;

          if (sel != null)
          {
            if (sel.type == "Text")
            {
              var range = (IHTMLTxtRange)sel.createRange();
              if (range.text != null)
                return range.text;

              return string.Empty;
            }

            var iframes = d.frames;

            if (iframes.length > 0)
            {
              for (int n = 0; n < iframes.length; n++)
              {
                // internet explorer 8 is little bit different than ie 5-7
                object index = n;

                var w = iframes.item(ref index) as IHTMLWindow2;
                if (w != null)
                {
                  var lw = this.GetDocumentFromWindow(w);

                  if (lw != null)
                  {
                    sel = lw.selection;
                    if (sel.type == "Text")
                    {
                      var range = (IHTMLTxtRange)sel.createRange();
                      if (range.text != null)
                        return range.text;
                    }
                  }
                }
              }
            }
          }
        }
        catch (Exception ex)
        {
          PickerEngine.Trace(ex);
        }
        return string.Empty;
      }
    }

    /// <summary>
    /// Gets the Site source
    /// </summary>
    private string SiteSource
    {
      get
      {
        try
        {
          // Builds the text sent with a new reference: an optional lastModified line, the title,
          // the URL and the concatenated inner HTML of every head element, each of the first three
          // ending in a newline.
          var d = Explorer.Document as HTMLDocument;
          string ret = string.Empty;

          string l = d.lastModified;

          // A slash means lastModified came in month/day/year form, which is rearranged into
          // day.month.year; e.g. 06/01/2010 18:32:35 splits into 06, 01 and 2010 18:32:35 and
          // becomes 01.06.2010 18:32:35, which DateTime.Parse then reads with the current culture.
          if (d.lastModified.IndexOf("/") != -1)
          {
            // it might be US pattern for areas with PC clock, but for
            // outted websides, like we used for our testing purposes ...
            l = d.lastModified.Split('/')[1] + ".";
            l = l + d.lastModified.Split('/')[0] + ".";
            l = l + d.lastModified.Split('/')[2];
          }

          try
          {
            var last = DateTime.Parse(l);
            // The lastModified line is included only when the parsed time lies more than 15
            // minutes in the past; an unparsable value is traced and skipped while the rest of the
            // text is still built.
            if ((DateTime.Now - TimeSpan.FromMinutes(15)) > last)
              ret = ret + "lastModified: " + l + "\n";
          }
          catch(Exception ex)
          {
            PickerEngine.Trace(ex);
          }

          ret = ret + "title: " + d.title + "\n";
          ret = ret + "URL: " + d.url.Replace(@"file://", @"file:///") + "\n";

          string sheadders = string.Empty;

          var localMetaTags = d.getElementsByTagName("head");
          for (int t = 0; t < localMetaTags.length; t++)
          {
            // Only items that are HTML head elements contribute, and their inner HTML is appended
            // without any separator.
            if (localMetaTags.item(null, t) is HTMLHeadElementClass)
              sheadders = sheadders + ((HTMLHeadElementClass)localMetaTags.item(null, t)).innerHTML;
          }

          sheadders = sheadders.Replace(@"<META", @"<meta");

          // Upper-case META tags are lowered, then every > in the head markup gets a double quote
          // in front, so <meta content=a> becomes <meta content=a">.
          sheadders = sheadders.Replace(@">", "\">");

          ret = ret + "Source: " + sheadders;

          return ret;
        }
        catch (Exception ex)
        {
          PickerEngine.Trace(ex);
        }
        return string.Empty;
      }
    }

    /// <summary>
    /// Gets the host window
    /// </summary>
    internal WindowWrapper Window
    {
      get
      {
        if (this._window == null)
        {
          // Get the browser's window handle
          IntPtr hWnd;
          // The browser document is queried as IOleWindow for its window handle on first access
          // and wrapped once; this wrapper is the owner passed to dialogs and message boxes
          // throughout the class.
          IOleWindow window = this.Explorer.Document as IOleWindow;
          window.GetWindow(out hWnd);
          this._window = new WindowWrapper(hWnd);

        }
        return this._window;
      }
    }

    private WindowWrapper _window;

    #endregion
    #region Methods

    /// <summary>
    /// check if registry is ok
    /// health check for context menu
    /// </summary>
    private void CheckContextMenu()
    {
      try
      {
        if (PickerEngine.IsVista)
        {
          if (Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Internet Explorer\MenuExt\&Garvetro Picker...") == null)
          {
          
            // for Vista and Windows7 we need an additional security approach in Explorer
            // you need administrator rights to update MenuExt array (MenuExt Context)

            PickerEngine.Trace("Context Menu vorhanden nicht");

            // A) no context menu then set one
            string helper = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"ZenlaNia Software\Garvetro Picker\Internet Explorer\GarvetroInternetExplorerPickerHelper.exe");

            PickerEngine.Trace("Start Helper:"+helper);

            // Process.Start does not wait for the helper to exit; this method returns right after
            // launching it.
            Process.Start(helper);
          }
          else
          {
            RegistryKey k = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Internet Explorer\MenuExt\&Garvetro Picker...");

            // B) context menu there check value of ShowContextMenu Html... if value is not the current one, update it
            // thats how multiuser concept is going to be implemented.
            var a = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            var path = Path.Combine(a, @"ZenlaNia Software\Garvetro Picker\Internet Explorer");

            // The default value is compared as an exact string, so any difference in case or in
            // the folder path counts as outdated.
            if ((k.GetValue("") as string) != @"file://" + path + @"\ShowContextMenu.html")
            {

              string helper = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"ZenlaNia Software\Garvetro Picker\Internet Explorer\GarvetroInternetExplorerPickerHelper.exe");

              PickerEngine.Trace("Start Helper:" + helper);

              Process.Start(helper);

              PickerEngine.Trace("Context Menu vorhanden, muss aber korrigiert werden");
            }
            else
              PickerEngine.Trace("Context Menu vorhanden");

          }
        }
        else
        {
          if (Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Internet Explorer\MenuExt\&Garvetro Picker...") == null)
          {
            // A) no context menu then set one
            var a = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            var path = Path.Combine(a, @"ZenlaNia Software\Garvetro Picker\Internet Explorer");

            // The MenuExt parent is created first so the child can be created beneath it;
            // CreateSubKey opens an existing key rather than failing.
            Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Microsoft\Internet Explorer\MenuExt");
            RegistryKey k = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Microsoft\Internet Explorer\MenuExt\&Garvetro Picker...");
            k.SetValue("", @"file://" + path + @"\ShowContextMenu.html");
          }
          else
          {
            // Opened writable here, since the stored value may be overwritten below.
            RegistryKey k = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Internet Explorer\MenuExt\&Garvetro Picker...", true);

            // B) context menu there check value of ShowContextMenu Html... if value is not the current one, update it
            // thats how multiuser concept is going to be implemented.
            var a = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            var path = Path.Combine(a, @"ZenlaNia Software\Garvetro Picker\Internet Explorer");

            if ((k.GetValue("") as string) != @"file://" + path + @"\ShowContextMenu.html")
            {
              k.SetValue("", @"file://" + path + @"\ShowContextMenu.html");
              PickerEngine.Trace("Context Menu vorhanden, muss aber korrigiert werden");
            }
            else
              PickerEngine.Trace("Context Menu vorhanden");
          }
        }
      }
      catch(Exception ex)
      {
        PickerEngine.Trace(ex);
      }

    }

    /// <summary>
    /// Checks for coins OpenUrl generators as used often in scientific content websites.
    /// Coins ( ContextObjects in Spans ) greatly improve import statistics for the Garvetro Picker.
    /// </summary>
    private void SendCoinsToGarvetro()
    {
      try
      {
        // Collects every span whose outer HTML contains the Z3988 marker, strips the closing SPAN
        // tag and prefixes each with Coins:, one per line; nothing is sent when no span matches,
        // and the success box appears only when SendCOInS reports true.
        var d = this.Explorer.Document as HTMLDocument;
        var spans = d.getElementsByTagName("span");
        string sCoins = string.Empty;
        foreach (IHTMLElement span in spans)
        {
          if (span.outerHTML != null)
          {
            if (span.outerHTML.IndexOf("Z3988") != -1)
            {
              sCoins = sCoins + "Coins:" + span.outerHTML.Replace("</SPAN>", string.Empty) + "\n";
            }
          }
        }

        if (sCoins.Length > 0)
        {
          if (GarvetroEngine.SendCOInS(sCoins))
            PickerEngine.ShowImportSuccessMsgBox(this.Window);
        }
      }
      catch (Exception ex)
      {
        PickerEngine.Trace(ex);
      }
    }

    /// <summary>
    /// DHTML Evt Click
    /// </summary>
    /// <param name="e"></param>
    private void DHTMLEvtClick(IHTMLEventObj e)
    {
      try
      {
        // Bound to mouse-up on the body in Explorer_DocumentComplete, so _imagePath later tells
        // ShowContextMenu whether the image menu applies. On the excluded host, for anything but
        // an image, or after any exception the path is cleared.
        if (this.Explorer.LocationURL.IndexOf("docs.google.com") != -1)
        {
          this._imagePath = string.Empty;
          return;
        }

        // Button value 2 is the right mouse button in the IE event object; the image's src
        // attribute is stored as the path.
        if (e.button == 2 && e.srcElement.tagName == "IMG")
        {
          this._imagePath = e.srcElement.getAttribute("src", 0).ToString();
        }
        else
        {
          this._imagePath = string.Empty;
        }
      }
      catch
      {
        this._imagePath = string.Empty;
      }
    }

    /// <summary>
    /// Click from Context Menu
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void hunterMenuItem_Click(object sender, EventArgs e)
    {
      // Opens the hunter preview for the top document of this browser.
      this.HunterManager.ShowPreview(this.Explorer.Document as HTMLDocument);
    }

    /// <summary>
    /// Insert Reference
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void citeReference_Click(object sender, EventArgs e)
    {
    }
    #endregion

    #region Context Menu 

    /// <summary>
    /// Linked Image MenuItems
    /// </summary>
    private MenuItem[] MenuImageItems
    {
      get
      {
        try
        {
          // Menu for a right-clicked image: a New Reference submenu with image quotation and
          // cover, direct quotation and cover items, an optional hunter entry, then preferences,
          // the ISBN toggle, tips and the launcher, with - items as separators. Unlike the text
          // and empty menus, the hunter entry here does not depend on ShowHunterContextMenu. Any
          // exception yields an empty array.
          var menuItems = new List<MenuItem>();
       
          // "New Reference..."
          MenuItem item1 = new MenuItem();
          item1.Text = Resources.MenuItem_SelectedImage_NewReference;

          // ImageQuotation
          MenuItem item1Child1 = new MenuItem();
          item1Child1.Text = Resources.MenuItem_SelectedImage_NewReference_ImageQuotation;
          item1Child1.Click += new EventHandler(this.referenceQuotationImage2Button_Click);
          item1.MenuItems.Add(item1Child1);

          // Cover
          MenuItem item1Child2 = new MenuItem();
          item1Child2.Text = Resources.MenuItem_SelectedImage_NewReference_Cover;
          item1Child2.Click += new EventHandler(this.referenceCover2Button_Click);
          item1.MenuItems.Add(item1Child2);
          item1.MenuItems.Add(item1Child2);

          // insert new reference
          menuItems.Add(item1);

          // Seperator "-"
          item1 = new MenuItem();
          item1.Text = "-";
          menuItems.Add(item1);

          // "Take image quotation"
          item1 = new MenuItem();
          item1.Text = Resources.MenuItem_SelectedImage_ImageQuotation;
          item1.Click += new EventHandler(this.referenceQuotationImageButton_Click);
          menuItems.Add(item1);

          // "Take as cover"
          item1 = new MenuItem();
          item1.Text = Resources.MenuItem_SelectedImage_Cover;
          item1.Click += new EventHandler(this.referenceCoverButton_Click);
          menuItems.Add(item1);

          // Add hunters
          if (this.HunterManager.ActiveHunter != null && this.HunterManager.ActiveHunter.ReferencesCount > 0)
          {
            var item3 = new MenuItem();
            item3.Text = "-";
            item3.Visible = true;
            item1 = new MenuItem();
            item1.Click += new EventHandler(this.hunterMenuItem_Click);

            if (this.HunterManager.ActiveHunter.ReferencesCount == 1)
              item1.Text = Resources.COIns_1Result;
            else
              item1.Text = String.Format(Resources.COIns_XResults, this.HunterManager.ActiveHunter.ReferencesCount.ToString());

            menuItems.Add(item3);
            menuItems.Add(item1);
          }

          // Seperator
          item1 = new MenuItem();
          item1.Text = "-";
          menuItems.Add(item1);

          // "Preferences"
          item1 = new MenuItem();
          item1.Text = Resources.MenuItem_Preferences;
          item1.Tag = "showPreferences";
          item1.Click += new EventHandler(perferencesToolStripMenuItem_Click);
          menuItems.Add(item1);

          // "Check for ISBN"
          item1 = new MenuItem();
          // The label offers the action, not the state: while PickIsbn is true the Off text is
          // shown, and the click handler flips the setting and reloads the page.
          item1.Text = UserSettings.PickIsbn ? Resources.ISBN_Detection_Info_Short_Off : Resources.ISBN_Detection_Info_Short_On;
          item1.Tag = "optionsPickIsbn";
          item1.Click += new EventHandler(OnCommandToolClick);
          menuItems.Add(item1);

          // "Tips & Tricks"
          item1 = new MenuItem();
          item1.Text = Resources.MenuItem_Tips;
          item1.Tag = "showTipps";
          item1.Click += new EventHandler(tippsToolStripMenuItem_Click);
          menuItems.Add(item1);

          // seperator
          item1 = new MenuItem();
          item1.Text = "-";
          menuItems.Add(item1);

          // "Run Garvetro"
          item1 = new MenuItem();
          item1.Text = Resources.MenuItem_RunGarvetro;
          item1.Tag = "runGarvetro";
          item1.Click += new EventHandler(runGarvetroToolStripMenuItem_Click);
          menuItems.Add(item1);

          // The list is copied into the MenuItem array type that all three menu properties return.
          var items = new MenuItem[menuItems.Count];
          menuItems.CopyTo(items);

          return items;
        }
        catch(Exception ex)
        {
          PickerEngine.Trace(ex);
        }
        return new MenuItem[] { };
      }
    }

    /// <summary>
    /// Text MenuItems
    /// </summary>
    private MenuItem[] MenuTextItems
    {
      get
      {
        try
        {
          // Menu for a text selection. Most items carry a Tag of the form Garvetro.Field: or
          // Garvetro.Field.NewReference: and share childMenuItem_Click, which passes the tag to
          // PerformCommand; the tag is therefore the command name, and its NewReference part
          // decides whether a new reference is created first.
          var menuItems = new List<MenuItem>();
          // "New Reference..."
          MenuItem item1 = new MenuItem();
          item1.Text = Resources.MenuItem_SelectedText_NewReference;
          // QuotationText
          MenuItem item1Child1 = new MenuItem();
          item1Child1.Text = Resources.MenuItem_SelectedText_NewReference_Quotation;
          item1Child1.Tag = "Garvetro.QuotationText.NewReference:";
          item1Child1.Click += new EventHandler(this.childMenuItem_Click);
          item1.MenuItems.Add(item1Child1);

          // Abstract
          MenuItem item1Child2 = new MenuItem();
          item1Child2.Text = Resources.MenuItem_SelectedText_NewReference_Abstract;
          item1Child2.Tag = "Garvetro.Abstract.NewReference:";
          item1Child2.Click += new EventHandler(this.childMenuItem_Click);

          item1.MenuItems.Add(item1Child2);

          // Table of Contents...
          item1Child2 = new MenuItem();
          item1Child2.Text = Resources.MenuItem_SelectedText_NewReference_Toc;
          item1Child2.Tag = "Garvetro.TableOfContents.NewReference:";
          item1Child2.Click += new EventHandler(this.childMenuItem_Click);

          item1.MenuItems.Add(item1Child2);

          // Keywords...
          item1Child2 = new MenuItem();
          item1Child2.Text = Resources.MenuItem_SelectedText_NewReference_Keyword;
          item1Child2.Tag = "Garvetro.Keywords.NewReference:";
          item1Child2.Click += new EventHandler(this.childMenuItem_Click);

          item1.MenuItems.Add(item1Child2);

          menuItems.Add(item1);

          // Seperator "-"
          item1 = new MenuItem();
          item1.Text = "-";
          menuItems.Add(item1);

          // "Quotation text"
          item1 = new MenuItem();
          item1.Text = Resources.MenuItem_SelectedText_Quotation;
          item1.Tag = "Garvetro.QuotationText:";
          item1.Click += new EventHandler(this.childMenuItem_Click);

          menuItems.Add(item1);

          // "Abstract"
          item1 = new MenuItem();
          item1.Text = Resources.MenuItem_SelectedText_Abstract;
          item1.Tag = "Garvetro.Abstract:";
          item1.Click += new EventHandler(this.childMenuItem_Click);

          menuItems.Add(item1);

          // "Table of Contents..."
          item1 = new MenuItem();
          item1.Text = Resources.MenuItem_SelectedText_Toc;
          item1.Tag = "Garvetro.TableOfContents:";
          item1.Click += new EventHandler(this.childMenuItem_Click);

          menuItems.Add(item1);

          // "Keywords..."
          item1 = new MenuItem();
          item1.Text = Resources.MenuItem_SelectedText_Keyword;
          item1.Tag = "Garvetro.Keywords:";
          item1.Click += new EventHandler(this.childMenuItem_Click);

          menuItems.Add(item1);

          // "Search OPAC"
          item1 = new MenuItem();
          item1.Text = Resources.MenuItem_Search_OPAC;
          menuItems.Add(item1);
          // The selection is shortened for the label only: more than 15 characters keeps the first
          // 15 plus ..., so a 20-character selection shows 15 characters and an ellipsis, while
          // the search itself reads the full SelectedText again later.
          var text = this.SelectedText;
          if (text.Length > 15) text = text.Substring(0, 15) + "...";
          item1Child1 = new MenuItem();
          item1Child1.Text = string.Format(Resources.MenuItem_Search_SelectedText, text);
          item1Child1.Tag = "searchOpac";
          item1Child1.Click += new EventHandler(this.searchOPACStartToolStripMenuItem_Click);
          item1.MenuItems.Add(item1Child1);

          // isbn is separate
          if (ISBNValidator.Validate(this.SelectedText))
          {
            item1Child1 = new MenuItem();
            item1Child1.Text = string.Format(Resources.MenuItem_Search_ISBN, this.SelectedText);
            item1Child1.Tag = "searchOpacIsbn";
            item1Child1.Click += new EventHandler(this.searchOPACIsbnStartToolStripMenuItem_Click);
            item1.MenuItems.Add(item1Child1);
          }

          item1Child1 = new MenuItem();
          item1Child1.Text = Resources.MenuItem_Search_Detail;
          item1Child1.Tag = "detailSearch";
          item1Child1.Click += new EventHandler(this.searchOPACDetailStripMenuItem_Click);
          item1.MenuItems.Add(item1Child1);

          // Seperator "-"
          item1 = new MenuItem();
          item1.Text = "-";
          menuItems.Add(item1);

          // "Copy to Clipboard"
          item1 = new MenuItem();
          item1.Text = Resources.MenuItem_CopyToClipboard;
          item1.Click += new EventHandler(this.urlToolStripButton_Click);
          item1.Tag = "copyToClipboard";
          menuItems.Add(item1);

          // Add hunters
          if(this.HunterManager.ActiveHunter != null && this.HunterManager.ActiveHunter.ReferencesCount > 0 && UserSettings.ShowHunterContextMenu)
          {
            var item2 = new MenuItem();
            item2.Text = "-";
            item2.Visible = true;
            item1 = new MenuItem();
            item1.Click += new EventHandler(this.hunterMenuItem_Click);

            if (this.HunterManager.ActiveHunter.ReferencesCount == 1)
              item1.Text = Resources.COIns_1Result;
            else
              item1.Text = String.Format(Resources.COIns_XResults, this.HunterManager.ActiveHunter.ReferencesCount.ToString());

            menuItems.Add(item2);
            menuItems.Add(item1);
          }

          // Seperator "-"
          item1 = new MenuItem();
          item1.Text = "-";
          menuItems.Add(item1);

          // "Preferences"
          item1 = new MenuItem();
          item1.Text = Resources.MenuItem_Preferences;
          item1.Tag = "showPreferences";
          item1.Click += new EventHandler(perferencesToolStripMenuItem_Click);
          menuItems.Add(item1);

          // "Check for ISBN"
          item1 = new MenuItem();
          item1.Text = UserSettings.PickIsbn ? Resources.ISBN_Detection_Info_Short_Off : Resources.ISBN_Detection_Info_Short_On;
          item1.Tag = "optionsPickIsbn";
          item1.Click += new EventHandler(OnCommandToolClick);
          menuItems.Add(item1);

          // "Tips & Tricks"
          item1 = new MenuItem();
          item1.Text = Resources.MenuItem_Tips;
          item1.Tag = "showTipps";
          item1.Click += new EventHandler(tippsToolStripMenuItem_Click);
          menuItems.Add(item1);

          // seperator
          item1 = new MenuItem();
          item1.Text = "-";
          menuItems.Add(item1);

          // Run Garvetro
          item1 = new MenuItem();
          item1.Text = Resources.MenuItem_RunGarvetro;
          item1.Tag = "runGarvetro";
          item1.Click += new EventHandler(runGarvetroToolStripMenuItem_Click);
          menuItems.Add(item1);

          var items = new MenuItem[menuItems.Count];
          menuItems.CopyTo(items);

          return items;

        }
        catch(Exception ex)
        {
          PickerEngine.Trace(ex);
        }
        return new MenuItem[] { };
      }
    }

    /// <summary>
    /// Empty MenuItems
    /// </summary>
    private MenuItem[] MenuEmptyItems
    {
      get
      {
        try
        {
          var menuItems = new List<MenuItem>();
          // screenshots

          var idString = Regex.Match(((HTMLDocument)this.Explorer.Document).location.href, @"docs.google.com/doc\?(ID=|DOCID=)(?<DOCID>.+?)&", RegexOptions.IgnoreCase).Groups["DOCID"].Value;

          if (idString.Length > 0 && GarvetroEngine.GarvetroIsRunning)
          {
            var item = new MenuItem();
            item.Text = "Zitation";
            item.Tag = "Citation";
            menuItems.Add(item);

            var item1Child = new MenuItem();
            item1Child.Text = "-";
            menuItems.Add(item1Child);

            var childItem = new MenuItem();
            // Labelled with the short title of the reference active in the main program, read at
            // the moment the menu is built.
            childItem.Text = GarvetroEngine.GetActiveReferenceShortTitle();
            childItem.Tag = "CiteActiveReference";
            childItem.Click += new EventHandler(citeReference_Click);
            item.MenuItems.Add(childItem);

            childItem = new MenuItem();
            childItem.Text = "Literaturliste...";
            childItem.Tag = "CiteActiveReference";
            item.MenuItems.Add(childItem);

            item1Child = new MenuItem();
            item1Child.Text = "-";
            item.MenuItems.Add(item1Child);

            childItem = new MenuItem();
            childItem.Text = "Publikation formatieren";
            childItem.Tag = "CiteFormatPublication";
            childItem.Click += new EventHandler(citeReference_Click);
            item.MenuItems.Add(childItem);


          }

          // "sendPageToGarvetro"
          var item1 = new MenuItem();
          item1.Text = Resources.MenuItem_SendPageToGarvetro;
          item1.Tag = "sendPageToGarvetro";
          item1.Click += new EventHandler(this.newReferenceToolStripButton_Click);
          menuItems.Add(item1);

          // "sendSnapShotToGarvetro"
          item1 = new MenuItem();
          item1.Text = Resources.MenuItem_SendSnapShotToGarvetro;
          menuItems.Add(item1);
          // Two snapshot variants: the first renders only the visible area of the live page, the
          // second reloads the page in a hidden browser sized to the full scroll area.
          var item1Child1 = new MenuItem();
          item1Child1 = new MenuItem();
          item1Child1.Text = Resources.MenuItem_SendSnapShotToGarvetro1;
          item1Child1.Tag = "sendSnapShotToGarvetro";
          item1Child1.Click += new EventHandler(screenshot1ToolStripMenuItem_Click);
          item1.MenuItems.Add(item1Child1);
          item1Child1 = new MenuItem();
          item1Child1.Text = Resources.MenuItem_SendSnapShotToGarvetro2;
          item1Child1.Tag = "sendSnapShot2ToGarvetro";
          item1Child1.Click += new EventHandler(screenshot2KomToolStripMenuItem_Click);
          item1.MenuItems.Add(item1Child1);

          // seperator
          var item2 = new MenuItem();
          item2.Text = "-";
          menuItems.Add(item2);

          // "Selection Text..."
          item1 = new MenuItem();
          item1.Text = Resources.MenuItem_TextSelection;
          // The two selection entries are disabled labels with no click handler.
          item1.Enabled = false;
          menuItems.Add(item1);

          // "Selection Image..."
          item1 = new MenuItem();
          item1.Text = Resources.MenuItem_ImageSelection;
          item1.Enabled = false;
          menuItems.Add(item1);

          // Add hunters
          if (this.HunterManager.ActiveHunter != null && this.HunterManager.ActiveHunter.ReferencesCount > 0 && UserSettings.ShowHunterContextMenu)
          {
            var item3 = new MenuItem();
            item3.Text = "-";
            item3.Visible = true;
            item1 = new MenuItem();
            item1.Click += new EventHandler(this.hunterMenuItem_Click);

            if (this.HunterManager.ActiveHunter.ReferencesCount == 1)
              item1.Text = Resources.COIns_1Result;
            else
              item1.Text = String.Format(Resources.COIns_XResults, this.HunterManager.ActiveHunter.ReferencesCount.ToString());

            menuItems.Add(item3);
            menuItems.Add(item1);
          }

          // Seperator
          item2 = new MenuItem();
          item2.Text = "-";
          menuItems.Add(item2);

          // "Preferences"
          item1 = new MenuItem();
          item1.Text = Resources.MenuItem_Preferences;
          item1.Tag = "showPreferences";
          item1.Click += new EventHandler(perferencesToolStripMenuItem_Click);
          menuItems.Add(item1);

          // "Check for ISBN"
          item1 = new MenuItem();
          item1.Text = UserSettings.PickIsbn ? Resources.ISBN_Detection_Info_Short_Off : Resources.ISBN_Detection_Info_Short_On;
          item1.Tag = "optionsPickIsbn";
          item1.Click += new EventHandler(OnCommandToolClick);
          menuItems.Add(item1);

          // "Tips & Tricks"
          item1 = new MenuItem();
          item1.Text = Resources.MenuItem_Tips;
          item1.Tag = "showTipps";
          item1.Click += new EventHandler(tippsToolStripMenuItem_Click);
          menuItems.Add(item1);

          // seperator
          item2 = new MenuItem();
          item2.Text = "-";
          menuItems.Add(item2);

          // run Garvetro
          item1 = new MenuItem();
          item1.Text = Resources.MenuItem_RunGarvetro;
          item1.Tag = "runGarvetro";
          item1.Click += new EventHandler(runGarvetroToolStripMenuItem_Click);
          menuItems.Add(item1);

          var items = new MenuItem[menuItems.Count];
          menuItems.CopyTo(items);

          return items;
        }
        catch (Exception ex)
        {
          PickerEngine.Trace(ex);
        }
        return new MenuItem[] { };
      }
    }

    /// <summary>
    /// Start Garvetro if not already started
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void runGarvetroToolStripMenuItem_Click(object sender, EventArgs e)
    {
      GarvetroEngine.StartGarvetro();
    }

    /// <summary>
    /// Add a new reference and transmit the current site
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void newReferenceToolStripButton_Click(object sender, EventArgs e)
    {
      // The page description from SiteSource is the content of the new reference; the success box
      // appears only when creation reports true.
      if (GarvetroEngine.CreateNewReference(this.SiteSource))
      {
        PickerEngine.ShowImportSuccessMsgBox(this.Window);
      }

    }

    /// <summary>
    /// Create new coins reference
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void newReferenceCoinsToolStripButton_Click(object sender, EventArgs e)
    {
      this.SendCoinsToGarvetro();
    }

    /// <summary>
    /// Menu item in the context menu was clicked
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void childMenuItem_Click(object sender, EventArgs e)
    {
      var item = sender as MenuItem;

      // Precondition: the item has a non-null Tag, as every item wired to this handler in the text
      // menu does; the tag text is the command.
      this.PerformCommand(item.Tag.ToString());
    }

    /// <summary>
    /// Transmit the link of the active link
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void referenceQuotationImageButton_Click(object sender, EventArgs e)
    {
      // _imagePath was set by the mouse-up hook before the menu opened; an empty path makes the
      // image items do nothing.
      if (this._imagePath.Length > 0)
      {
        GarvetroEngine.SendQuotationImage(this._imagePath);
      }
    }

    private void referenceQuotationImage2Button_Click(object sender, EventArgs e)
    {
      if (this._imagePath.Length > 0)
      {
        // The new reference is created first and its result ignored; the success box depends only
        // on the image being sent.
        GarvetroEngine.CreateNewReference(this.SiteSource);
        if (GarvetroEngine.SendQuotationImage(this._imagePath))
        {
          PickerEngine.ShowImportSuccessMsgBox(this.Window);
        }
      }
    }

    /// <summary>
    /// Transmit the chosen image to the active record in the main program
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void referenceCoverButton_Click(object sender, EventArgs e)
    {
      if (this._imagePath.Length > 0)
      {
        GarvetroEngine.SendCover(this._imagePath);
      }
    }

    /// <summary>
    /// Create a new reference and save the cover
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void referenceCover2Button_Click(object sender, EventArgs e)
    {
      if (this._imagePath.Length > 0)
      {
        GarvetroEngine.CreateNewReference(this.SiteSource);
        GarvetroEngine.SendCover(this._imagePath);
        // Here the success box is shown after both calls regardless of their results.
        PickerEngine.ShowImportSuccessMsgBox(this.Window);
      }
    }

    /// <summary>
    /// Copy the selected text and the URL to the clipboard
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void urlToolStripButton_Click(object sender, EventArgs e)
    {
      if (this.SelectedText.Length > 0)
      {
        // Clipboard text is the selection in double quotes, a newline, then the page URL; e.g.
        // selection abc gives "abc" on one line and the URL on the next.
        PickerEngine.CopyToClipboard(string.Format("\"{0}\"\n{1}", this.SelectedText, this.Explorer.LocationURL));
      }
    }

    /// <summary>
    /// Transmit the seleted text to Garvetro and start a OPAC / ISBN search
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void searchOPACStartToolStripMenuItem_Click(object sender, EventArgs e)
    {
      // Returns while any picker dialog is open in any window; otherwise the command is deferred
      // through PerformCommand's timer instead of running inside the menu click.
      if (_dialogIsOpen) return;
      this.PerformCommand("StartOnlineRequest", true);
    }

    /// <summary>
    /// Transmit the seleted text to Garvetro and start a OPAC / ISBN search
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void searchOPACIsbnStartToolStripMenuItem_Click(object sender, EventArgs e)
    {
      if (_dialogIsOpen) return;
      this.PerformCommand("StartISBNRequest", true);
    }

    /// <summary>
    /// Open the detailed search dialog
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void searchOPACDetailStripMenuItem_Click(object sender, EventArgs e)
    {
      if (_dialogIsOpen) return;
      this.PerformCommand("StartOnlineDetailRequest", true);
    }

    /// <summary>
    /// Open the Picker Settings
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void perferencesToolStripMenuItem_Click(object sender, EventArgs e)
    {
      // This handler does not check _dialogIsOpen itself; the ShowPreferencesDialog case checks it
      // when the timer fires.
      this.PerformCommand("ShowPreferencesDialog", true);
    }

    /// <summary>
    /// Show the context menu
    /// </summary>
    private void ShowContextMenu()
    {
      try
      {
        // Picks one of three menus: a recorded image path wins, then no selected text gives the
        // empty-page menu, and any selected text gives the text menu. Items are built anew on each
        // opening, so they reflect the current selection, hunter results and settings.
        if (this._imagePath.Length > 0)
        {
          this.PickerContextMenu.Show();
          this.PickerContextMenu.ShowContextMenu(System.Windows.Forms.Cursor.Position, this.MenuImageItems);
        
        }
        else
        {
          if (this.SelectedText.Length == 0)
          {
            var items = this.MenuEmptyItems;

            this.PickerContextMenu.Show();
            this.PickerContextMenu.ShowContextMenu(System.Windows.Forms.Cursor.Position, items);
          }
          else
          {
           
            this.PickerContextMenu.Show();
            this.PickerContextMenu.ShowContextMenu(System.Windows.Forms.Cursor.Position, this.MenuTextItems);
          }
        }
      }
      catch(Exception ex)
      {
        PickerEngine.Trace(ex);
      }
    }

    /// <summary>
    /// Open tips in new Tab
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void tippsToolStripMenuItem_Click(object sender, EventArgs e)
    {
      // Opens the tips page in a new tab of this browser through IEHelper.
      IEHelper.OpenUrlInNewTab(this.Explorer, "http://www.vendor.example/softlink?linkid=pickertippsie");
    }

    /// <summary>
    /// Checks for available updates
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void updatesÜberprüfenToolStripMenuItem_Click(object sender, EventArgs e)
    {
      // When an update exists, the download page opens in a new tab once the information box is
      // closed with OK; otherwise a second box reports that none is available.
      if (PickerEngine.GarvetroWebService.IsUpdateAvailable)
      {
        if (MessageBox.Show(Resources.UpdateAvailable, "Garvetro Picker", MessageBoxButtons.OK, MessageBoxIcon.Asterisk) == DialogResult.OK)
          IEHelper.OpenUrlInNewTab(this.Explorer, "http://www.vendor.example/softlink?linkid=pickerupdateie");
      }
      else
      {
        MessageBox.Show(Resources.UpdateNotAvailable, "Garvetro Picker", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
      }
    }

    #endregion

    #region Script Handling

    /// <summary>
    /// Execute the JavaScript part ( for each frame to handle )
    /// </summary>
    private void ExecuteJavaScriptWorker()
    {
      try
      {
        // Runs on its own STA thread started by Explorer_DocumentComplete. It reads the current
        // top document from Explorer rather than the queued window, runs the page modifier and
        // hunter check on that window, then on each frame whose document GetDocumentFromWindow can
        // reach. The finally block removes one entry from _pending whatever happened.
        try
        {
          IHTMLWindow2 window = ((DispHTMLDocument)(HTMLDocument)this.Explorer.Document).parentWindow;

          this.PageModifier.Start(window);
          this.HunterManager.CheckSite(window);
          FramesCollection frames = window.document.frames;

          if (frames == null)
          {

            return;
          }

          for (int i = 0; i < frames.length; i++)
          {
            object index = i;
            IHTMLWindow2 frame = frames.item(ref index) as IHTMLWindow2;

            if (frame != null)
            {
              IHTMLDocument2 iframe = this.GetDocumentFromWindow(frame);
              if (iframe != null)
              {
                //check frame
                this.PageModifier.Start(iframe.parentWindow);
                this.HunterManager.CheckSite(iframe.parentWindow);
              }
              else
              {
                // A frame whose document cannot be obtained ends the scan; later frames are not
                // checked, but the finally block still dequeues.
                return;
              }

              // must release manually
              Marshal.ReleaseComObject(iframe);
              // ReleaseComObject drops this thread's wrapper references to the frame and its
              // document as soon as they are checked, instead of at finalization.
              Marshal.ReleaseComObject(frame);
            }
          }
        }
        catch (Exception ex)
        {
          PickerEngine.Trace(ex);
        }
      }
      finally
      {
        // remove from IE pending queue

        try
        {
          lock (this._pending)
          {
            // Dequeue takes the oldest entry, not necessarily the window this worker was started
            // for; the lock matches the one used when enqueuing on the browser thread. On an empty
            // queue Dequeue throws and the exception is only traced.
            var w = this._pending.Dequeue();
            Marshal.ReleaseComObject(w);
          }
        }
        catch(Exception ex)
        {
          PickerEngine.Trace(ex);
        }
      }

    }

    /// <summary>
    /// Internet Explorer 8 has an challenging own code using for rendering and Drill-Down into child documents.
    /// Unhandled exceptions like shown below arise. This checks for each Document if list-oriented access is 
    /// allowed. This is not HRESULT only techique, but just the way ...
    /// 01/06/2010 18:32:35:284 System.Runtime.InteropServices.COMException (0x80070005): Zugriff verweigert. (Ausnahme von HRESULT: 0x80070005 (E_ACCESSDENIED))
    /// bei System.UnauthorizedAccessException.GetExceptionForHR(Int32 hresult)
    /// bei SHDocVw.IWebBrowser2.get_Document()
    /// 01/06/2010 18:32:35:300 IEPicker.IEPicker.GetDocumentFromWindow
    /// For more details see http://blogs.msdn.com/ieinternals/archive/2009/03/12/Obtaining-document-objects-from-extended-IHTMLWindow2.aspx
    /// </summary>
    /// <param name="htmlWindow"></param>
    /// <returns></returns>
    private IHTMLDocument2 GetDocumentFromWindow(IHTMLWindow2 htmlWindow)
    {
      // Returns null for a null window. The direct document read is tried first; an access-denied
      // COMException or an UnauthorizedAccessException falls through to the service-provider
      // route, while any other COM error code or exception type returns null at once.
      if (htmlWindow == null) return null;

      try
      {
        var doc = htmlWindow.document; // <-error
        return doc;
      }
      catch (COMException ex)
      {
        // -2147024891 => E_ACCESSDENIED - since IE 8   
        // -2147467259 =>            NS_ERROR_FAILURE

        if (ex.ErrorCode != E_ACCESSDENIED)
          return null;
      }
      catch (UnauthorizedAccessException)
      { // <-error
      }
      catch
      {
        return null;
      }

      // ie8 sec err handling approach

      // parentWindow is not the correct name - non-top windows
      // window = new HTMLWindow ...
      // doc = window.parent.document ...
      // ref: http://blogs.msdn.com/ie/archive/2005/04/11/407189.aspx

      try
      {
        // Second route: the window is queried as an IServiceProvider for the browser object
        // hosting it, and that browser's Document is returned as the frame document. Any failure
        // on this path ends with null.
        IServiceProvider sp = (IServiceProvider)htmlWindow;

        object brws = null;
        sp.QueryService(ref IID_IWebBrowserApp, ref IID_IWebBrowser2, out brws);

        SHDocVw.IWebBrowser2 ieBrowser = (SHDocVw.IWebBrowser2)brws;

        IHTMLDocument2 targetDocument = (IHTMLDocument2)ieBrowser.Document;

        return targetDocument;
      }
      catch
      {
        // no more attempts
      }
      return null;
    }

    /// <summary>
    /// Reload the current page in the main loop with executeScript
    /// </summary>
    private void ReloadPage()
    {
      try
      {
        if (Explorer.Document is mshtml.HTMLDocument)
        {
          var doc = Explorer.Document as mshtml.HTMLDocument;
          // Assigning location.href to itself through execScript makes the page navigate to its
          // own URL from script, so the page loads again and the completion handler reads the
          // current settings.
          doc.parentWindow.execScript("window.location.href=window.location.href", "JScript");
        }
      }
      catch(Exception ex)
      {
        PickerEngine.Trace(ex);
      }
    }

    #endregion

    #region Events

    /// <summary>
    /// Validates the possible Navigate
    /// </summary>
    /// <param name="url"></param>
    /// <param name="cancel"></param>
    private void ValidateNavigate(string url, ref bool cancel)
    {
      try
      {
        // _cancelRequest is set before the checks and cleared only for ordinary URLs, so
        // Explorer_DocumentComplete skips the completion that follows a cancelled command URL.
        // Exceptions are traced, leaving cancel as set so far.
        this._cancelRequest = true;

        // These garvetro.com URLs work as a command channel from the injected page script and the
        // MenuExt HTML; every such URL is cancelled so the browser never loads it.
        if (url.StartsWith("http://www.garvetro.com/PickIsbn/"))
        {
          cancel = true;

          // The rest of the URL after the prefix is the identifier: one starting with 10. goes to
          // the DOI search, any other suffix to the ISBN search; e.g. a suffix 10.1000/xyz counts
          // as a DOI.
          var id = url.Replace("http://www.garvetro.com/PickIsbn/", string.Empty);

          if (id.StartsWith("10."))
            SearchHelper.StartDOIRequest(id, this.Window);
          else
            SearchHelper.StartISBNRequest(id, this.Window);
            
          // When the browser has no location of its own, nothing was loaded before this command
          // URL, and the browser window is closed after the search call returns.
          if (this.Explorer.LocationURL == "")
          {
            this.Explorer.Quit();
          }
        }
        else if (url.StartsWith("http://www.garvetro.com/IEPickerCode/showHunterMenu"))
        {
          cancel = true;

          // call hunter menu
          this.HunterManager.ShowPreview(this.Explorer.Document as mshtml.HTMLDocument);
        }
        else if (url == @"http://www.garvetro.com/IEPickerCode/ShowContextMenu")
        {
          cancel = true;
          this.ShowContextMenu();
        }
        else if (url == @"http://www.garvetro.com/IEPickerCode/ShowSettingsDialog")
        {
          cancel = true;
          // Settings are shown modally with the first tab selected; this path neither sets nor
          // checks _dialogIsOpen, unlike the ShowPreferencesDialog command.
          using (var frmSettings = new Dialogs.SettingsDialog())
          {
            frmSettings.SelectedTabIndex = 0;
            frmSettings.Explorer = this.Explorer;
            frmSettings.ShowDialog(this.Window);
          }
        }
        else
          this._cancelRequest = false;

      }
      catch(Exception ex)
      {
        PickerEngine.Trace(ex);
      }
    }

    private void Explorer_BeforeNavigate(string URL, int Flags, string TargetFrameName, ref object PostData, string Headers, ref bool Cancel)
    {
      // Top-level and frame navigations run through the same check, so command URLs are recognised
      // from frames as well.
      ValidateNavigate(URL, ref Cancel);
    }

    private void Explorer_FrameBeforeNavigate(string URL, int Flags, string TargetFrameName, ref object PostData, string Headers, ref bool Cancel)
    {
      ValidateNavigate(URL, ref Cancel);
    }

    private void Explorer_NavigateComplete2(object pDisp, ref object URL)
    {
      // NavigateComplete2 is routed to the document-complete logic; the ReadyState check there
      // makes these calls return early until the browser reports the whole document complete.
      this.Explorer_DocumentComplete(pDisp, ref URL);
    }

    private void Explorer_DocumentComplete(object pDisp, ref object URL)
    {
      try
      {
        // _checkSite guards against re-entry while this handler runs; the finally block clears it
        // on every exit, including this early return.
        if (_checkSite)
          return;

        this._checkSite = true;

        // check document state - pDisp is sometimes not reliable
        if (this.Explorer.ReadyState != tagREADYSTATE.READYSTATE_COMPLETE)
        {
          return;
        }

        // Set by ValidateNavigate: a command URL was the last navigation seen, or no ordinary URL
        // has been validated yet, since the field starts true.
        if (this._cancelRequest)
        {
          return;
        }

        // Blacklisted URLs get neither the mouse hook nor the worker.
        if (Html.HtmlDocumentManager.SiteIsBlacklisted(Explorer.LocationURL))
        {
          PickerEngine.Trace("SiteIsBlacklisted: " + Explorer.LocationURL);
          return;
        }

        if (this.Explorer.Document is mshtml.HTMLDocument)
        {
          var d = this.Explorer.Document as mshtml.HTMLDocument;
          if (d == null)
            return;

          // hook DHTML event handling on the main document for getting image properties
          if (((mshtml.DispHTMLDocument)d).body!=null)
          {
            var doc = new DHTMLDoc(d);
            DHTMLElement el = new DHTMLElement(doc, ((mshtml.DispHTMLDocument)d).body);
            el.onMouseUp += new DHTMLEvent(DHTMLEvtClick);
          }

          // NOTE: isbn search must be done in all available frames 
          // NOTE: nevessary check node for correct injection / should prevent img exceptions

          if (UserSettings.PickIsbn && Html.HtmlDocumentManager.CanModifyDocument(d))
          {
            // A window already waiting in _pending is not queued twice and starts no second
            // worker. The worker runs on a new STA thread at highest priority, as the mshtml
            // objects it touches are apartment-threaded COM objects.
            IHTMLWindow2 window = ((DispHTMLDocument)d).parentWindow;

            lock (this._pending)
            {
              if (this._pending.Contains(window))
              {
                return;
              }

              this._pending.Enqueue(window);
            }

            Thread js = new Thread(new ThreadStart(this.ExecuteJavaScriptWorker));
            js.Priority = System.Threading.ThreadPriority.Highest;
            js.SetApartmentState(ApartmentState.STA);
            js.Start();
          }
          
          Marshal.ReleaseComObject(d);
        }
      }
      catch(Exception ex)
      {
        PickerEngine.Trace(ex);
      }
      finally
      {
        this._checkSite = false;
      }
    }

    private bool _checkSite = false;

    /// <summary>
    /// FIFO of windows with a worker outstanding, shared between the browser thread that enqueues
    /// and the worker threads that dequeue; both sides lock on the queue itself.
    /// </summary>
    private Queue<IHTMLWindow2> _pending = new Queue<IHTMLWindow2>();

    #endregion

    #region IObjectWithSite Members

    public void SetSite(object pUnkSite)
    {
      // Called with the site on attach and with null on detach. The site is stored first so the
      // Explorer property can resolve from it. On attach the event interfaces are captured, thread
      // exceptions go to tracing and the communication window is set up on the calling thread;
      // registry checking, settings loading and Observe(true) then run on a separate STA thread,
      // so this call returns without waiting for them. All exceptions are swallowed.
      m_Site = pUnkSite;

      //added thread for initialisation for execution speed

      try
      {
        if (pUnkSite == null)
        {
          Observe(false);
        }
        else
        {
          _webBrowser2Events = (DWebBrowserEvents2_Event)pUnkSite;
          _webBrowser1Events = (DWebBrowserEvents_Event)pUnkSite;

          Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(Application_ThreadException);
          Application.EnableVisualStyles();
        
          // The resource culture is taken from the UI culture of the thread that calls SetSite,
          // before the init thread starts.
          Helper.ResourceHelper.ActiveCulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
          GarvetroEngine.InitializeCommunicationWindow();

          Thread th = new Thread(new ThreadStart(this.InitThreadStart));
          th.SetApartmentState(ApartmentState.STA);
          th.Start();
        }
      }
      catch
      {
        // ignore exception if there will be any problems on WoW
      }
    }

    private void InitThreadStart()
    {
      try
      {
        // Order matters: the registry check runs first and settings are loaded before
        // Observe(true); an exception in any step skips the steps after it without notice.
        this.CheckContextMenu();
        UserSettings.Load();
        Observe(true);
      }
      catch 
      { //ignore - no need to respond to the user
      }
    }

    /// <summary>
    /// Writes unhandled Windows Forms thread exceptions to the trace instead of letting them
    /// surface.
    /// </summary>
    private void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
    {
      if (e != null && e.Exception != null)
        PickerEngine.Trace(e.Exception.ToString());
    }


    private void Explorer_OnQuit()
    {
      try
      {
        // Settings are saved when the browser quits; any failure is ignored.
        UserSettings.Save();
      }
      catch
      {
      }
    }

    public void GetSite(ref Guid riid, out object ppvSite)
    {
      // Returns the stored site whatever interface riid asks for, and null after detach.
      ppvSite = m_Site;
    }

    #endregion

    #region IOleCommandTarget Members

    public void QueryStatus(Guid pguidCmdGroup, uint cCmds, ref OLECMD prgCmds, IntPtr pCmdText)
    {
      // Reports the command as supported and enabled on every query, so IE always treats it as
      // available.
      prgCmds.cmdf = SHDocVw.OLECMDF.OLECMDF_SUPPORTED | SHDocVw.OLECMDF.OLECMDF_ENABLED;
    }

    public void Exec(Guid pguidCmdGroup, uint nCmdID, SHDocVw.OLECMDEXECOPT nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
    {
      try
      {
        // Opens the empty-page menu when nothing is selected. Otherwise the selection is
        // recoloured with fixed back and fore colours while the text menu is shown, and the
        // previous colours read through queryCommandValue are written back afterwards. ActiveRange
        // is recomputed on every access, so each call works on a newly created range over the
        // selection.
        this.PickerContextMenu.Show();
        if (this.SelectedText.Length == 0)
        {
          this.PickerContextMenu.ShowContextMenu(Cursor.Position, MenuEmptyItems);
        }
        else
        {
          var actForeColor = this.ActiveRange.queryCommandValue("ForeColor").ToString();
          var actBackColor = this.ActiveRange.queryCommandValue("BackColor").ToString();
          this.ActiveRange.execCommand("BackColor", false, "rgb(049,106,197)");
          this.ActiveRange.execCommand("ForeColor", false, "White");

          this.PickerContextMenu.ShowContextMenu(Cursor.Position, MenuTextItems);

          this.ActiveRange.execCommand("BackColor", false, actBackColor);
          this.ActiveRange.execCommand("ForeColor", false, actForeColor);
        }
      }
      catch(Exception ex)
      {
        PickerEngine.Trace(ex);
      }
    }

    #endregion

    #region COM Internet Explorer Event Schnittstellen

    /// <summary>
    /// Perform the selected commang in Garvetro or with Garvetro
    /// </summary>
    /// <param name="command">Command that was selected</param>
    private void PerformCommand(System.Windows.Forms.Timer timer, string command)
    {
      // Stopping the timer first makes the deferred command run once, on the first tick.
      timer.Stop();
      this.PerformCommand(command);
    }
    /// <summary>
    /// Perform the selected commang in Garvetro or with Garvetro
    /// </summary>
    /// <param name="command">Command that was selected</param>
    private void PerformCommand(string command)
    {
      PerformCommand(command, false);
    }

    /// <summary>
    /// Perform the selected commang in Garvetro or with Garvetro
    /// </summary>
    /// <param name="command">Command that was selected</param>
    /// <param name="usePerformCommandTimerAction">Should execute command after a 100ms timer.</param>
    /// <remarks>
    /// Required Because of replacement of the page while still in this routine.
    /// </remarks>
    private void PerformCommand(string command, bool usePerformCommandTimerAction)
    {
      if(usePerformCommandTimerAction)
      {
        var timer = new System.Windows.Forms.Timer();
        // The lambda captures timer and command; the Windows Forms timer ticks on the message loop
        // of the thread that created it, so the command runs about 100 ms later, after the menu
        // click handler has returned.
        timer.Tick += (param0, param1) => { PerformCommand(timer,command); };
        timer.Interval = 100;
        timer.Start();
        return;
      }
      try
      {
        switch(command)
        {
          case "ShowPreferencesDialog":
            // Checked here as well because the deferred call from the preferences item has not
            // checked it; the static flag is cleared once the modal dialog closes.
            if (_dialogIsOpen)
              return;
       
            _dialogIsOpen = true;
            using (var frmSettings = new Dialogs.SettingsDialog())
            {
              frmSettings.Explorer = this.Explorer;
              frmSettings.ShowDialog(this.Window);
            }
            _dialogIsOpen = false;
            break;

          // The search cases set _dialogIsOpen around the SearchHelper call, so the search menu
          // handlers of every window do nothing while it runs.
          case "StartOnlineRequest":
            _dialogIsOpen = true;
            SearchHelper.StartOnlineRequest(SelectedText, this.Window);
            _dialogIsOpen = false;
            break;

          case "StartOnlineDetailRequest":
            _dialogIsOpen = true;
            SearchHelper.ShowSearchDialog(SelectedText, this.Window);
            _dialogIsOpen = false;
            break;

          case "StartISBNRequest":
            _dialogIsOpen = true;
            SearchHelper.StartISBNRequest(SelectedText, this.Window);
            _dialogIsOpen = false;
            break;

          // This path refreshes the browser, whereas OnCommandToolClick toggles the same setting
          // and reloads through script.
          case "optionsPickIsbn":
            UserSettings.PickIsbn = !UserSettings.PickIsbn;
            this.Explorer.Refresh();
            break;

          // Any other command is treated as a field tag: .NewReference, Garvetro. and : are
          // stripped to get the field name. E.g. Garvetro.Abstract.NewReference: becomes
          // Garvetro.Abstract:, then Abstract:, then Abstract; because the original tag contains
          // NewReference, a reference is created from SiteSource before the selection is sent as
          // Abstract, and only that path can show the success box.
          default:
            {
              // command stands for selected text = send page part command

              // retrieve selection or related 
              var selection = this.SelectedText;

              // clean up command tag
              var name = command.Replace(".NewReference", string.Empty);
              name = name.Replace("Garvetro.", string.Empty);
              name = name.Replace(":", string.Empty);

              if (command.IndexOf("NewReference") != -1)
              {
                GarvetroEngine.CreateNewReference(this.SiteSource);

                if (GarvetroEngine.SendTitleData(selection, name))
                {
                  PickerEngine.ShowImportSuccessMsgBox(this.Window);
                }
              }
              else
              {
                GarvetroEngine.SendTitleData(selection, name);
              }
            }
            break;
        }
              
      }
      catch(Exception ex)
      {
        PickerEngine.Trace(ex);
      }

    }


    #endregion

    /// <summary>
    /// User has toggled the ISBN detection. The result needs to be reflected in the settings.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnCommandToolClick(object sender, EventArgs e)
    {
      MenuItem item = sender as MenuItem;
      if (item != null)
      {
        // Only the optionsPickIsbn tag is handled and other tags fall through silently; the
        // toggled setting takes effect after ReloadPage makes the page load again, when
        // Explorer_DocumentComplete reads PickIsbn.
        switch (item.Tag.ToString())
        {
          case "optionsPickIsbn":
            UserSettings.PickIsbn = !UserSettings.PickIsbn;
            this.ReloadPage();
            break;
        }

      }
    }
  }

}
