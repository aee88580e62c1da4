/*
 * Internet Explorer gives this browser helper object its site through SetSite, which casts that
 * site to the browser event interfaces and turns observation on, or off when the site is null.
 * When a document completes, the object injects a script and attaches a mouse-down handler to the
 * page and its frames. That handler records the image or link that was right-clicked. It may also
 * start an STA worker that runs page modification and hunter checks, tracked in a locked queue of
 * windows. A menu request arrives through Exec or through an intercepted navigation to a fixed
 * Picker URL. ShowContextMenu then builds image, text or empty-area items from the recorded image
 * path and the current selection, and their handlers pass selection text, page metadata, image
 * paths or a rendered screenshot to the bridge class.
 */
using mshtml;
using Microsoft.Win32;
using System;
using System.Drawing;
using System.IO;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using SHDocVw;
using ZenlaNia.Garvetro.IEPicker.Hunters;
using ZenlaNia.Garvetro.IEPicker.Dialogs;
using System.Windows;
using ZenlaNia.Garvetro.IEPicker.Hunters.Javascript;
using ZenlaNia.Garvetro.IEPicker.Html;

namespace ZenlaNia.Garvetro.IEPicker
{
    [ProgId("Garvetro Picker for Internet Explorer")]
    [ComVisible(true), Guid("609D670F-B735-4da7-AC6D-F3BD358E325E"), ClassInterface(ClassInterfaceType.None)]
    public partial class Picker : IObjectWithSite, IOleCommandTarget
    {
        #region Properties

        /// <summary>
        /// The src of the image last right-clicked. An empty string means no image, which makes
        /// ShowContextMenu choose a selection-based menu and makes every image handler do nothing.
        /// </summary>
        private string _imagePath = string.Empty;
        private static bool _dialogIsOpen = false;
        /// <summary>
        /// These interface IDs go to QueryService in GetDocumentFromWindow, to reach a frame's
        /// browser object when reading window.document is refused.
        /// </summary>
        private static Guid IID_IWebBrowserApp = new Guid("0002DF05-0000-0000-C000-000000000046");
        private static Guid IID_IWebBrowser2 = new Guid("D30C1661-CDAF-11D0-8A3E-00C04FC9E26E");
        /// <summary>
        /// The HRESULT is compared with COMException.ErrorCode. The literal exceeds int.MaxValue,
        /// so unchecked is needed to store it as a negative int.
        /// </summary>
        private const int E_ACCESSDENIED = unchecked((int)0x80070005L);

        // create an instance of our JavaScript bridge class
        private JSBridge _jsBridge = new JSBridge();

        /// <summary>
        /// The site object Internet Explorer passed to SetSite. It is null again once the browser
        /// releases the object, and after that Explorer can no longer resolve a browser.
        /// </summary>
        private object m_Site;

        /// <summary>
        /// Both event views are cast from the same site object in SetSite.
        /// </summary>
        private SHDocVw.DWebBrowserEvents2_Event _webBrowser2Events;
        private SHDocVw.DWebBrowserEvents_Event _webBrowser1Events;
        private PickerContextMenu _contextMenu;
        private WindowWrapper _window = null;
        private SHDocVw.WebBrowserClass _explorer;
        private HunterManager _hunters;
        private PageModifier _pageMod;
        /// <summary>
        /// Holds the windows that have a JavaScript worker in flight. Explorer_DocumentComplete
        /// enqueues and each worker dequeues one in its finally block. Every access takes a lock on
        /// the queue, because workers run on their own threads.
        /// </summary>
        private Queue<IHTMLWindow2> _pending = new Queue<IHTMLWindow2>();
        /// <summary>
        /// The link target that Mouse_Down records for a right-clicked anchor, or for an image
        /// whose parent is an anchor.
        /// </summary>
        private string _clickedUrl;

        /// <summary>
        /// Returns the PickerContextMenu instance
        /// </summary>
        private PickerContextMenu PickerContextMenu
        {
            get
            {
                // The menu is created on first access and then reused, so every menu this object
                // shows goes through one instance.
                if (_contextMenu == null)
                    _contextMenu = new PickerContextMenu();
                return _contextMenu;
            }
        }

        /// <summary>
        /// Reference to the InternetExplorer instance
        /// </summary>
        internal WebBrowserClass Explorer
        {
            get
            {
                // The browser is resolved lazily from the site and cached. While no site is set
                // this stays null, and callers that dereference it throw into their own catch
                // blocks.
                if (_explorer == null && m_Site != null)
                    _explorer = IEfromSite(m_Site);
                return _explorer;
            }
        }

        internal HunterManager HunterManager
        {
            get
            {
                // The manager receives this object, so it is created only once a Picker exists and
                // is shared by every later hunter check.
                if (_hunters == null)
                    _hunters = new HunterManager(this);
                return _hunters;
            }
        }

        internal PageModifier PageModifier
        {
            get
            {
                if (_pageMod == null)
                    _pageMod = new PageModifier();
                return _pageMod;
            }
        }

        /// <summary>
        /// Currently selected text range, if it's from a txtRange
        /// </summary>
        private IHTMLTxtRange ActiveRange
        {
            get
            {

                try
                {
                    // Pages whose URL contains this host never yield a range, so they are treated
                    // as having no selection.
                    if (Explorer.LocationURL.IndexOf("docs.google.com") != -1)
                        return null;

                    HTMLDocument currentDoc = (HTMLDocument)Explorer.Document;

                    IHTMLSelectionObject currentSelection = currentDoc.selection;
                    if (currentSelection != null)
                    {
                        IHTMLTxtRange range;
                        // Only a "Text" selection in the top document yields a range here. Any
                        // other type sends the search through the frames, and the first frame with
                        // a text selection wins. A top-level text selection whose text is null
                        // returns null without checking the frames.
                        if (currentSelection.type == "Text")
                        {
                            range = (IHTMLTxtRange)currentSelection.createRange();
                            if (range.text != null)
                            {
                                return range;
                            }
                        }
                        else
                        {
                            FramesCollection frames = currentDoc.frames;
                            if (frames.length > 0)
                            {
                                for (int i = 0; i < frames.length; i++)
                                {
                                    object index = i;
                                    IHTMLWindow2 frame = frames.item(ref index) as IHTMLWindow2;
                                    if (frame != null)
                                    {
                                        // The frame document is read directly here. A frame that
                                        // refuses access throws, the outer catch traces it and
                                        // null is returned, which ends the search.
                                        HTMLDocument frameDocument = frame.document as HTMLDocument;
                                        if (frameDocument != null)
                                        {
                                            currentSelection = frameDocument.selection;
                                            if (currentSelection.type == "Text")
                                            {
                                                range = (IHTMLTxtRange)currentSelection.createRange();
                                                if (range.text != null)
                                                {
                                                    return range;
                                                }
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
                    PickerEngine.Trace(ex, "ActiveRange");
                }
                // Null means no usable text selection in the top document or in any reachable
                // frame.
                return null;
            }
        }

        /// <summary>
        /// Selected Text
        /// </summary>
        private string SelectedText
        {
            get
            {
                try
                {
                    // This follows the same search as ActiveRange but returns text, with an empty
                    // string in place of null, so callers can test Length without a null check.
                    if (Explorer.LocationURL.IndexOf("docs.google.com") != -1)
                        return string.Empty;

                    HTMLDocument currentDoc = (HTMLDocument)Explorer.Document;

                    IHTMLSelectionObject currentSelection = currentDoc.selection;
                    if (currentSelection != null)
                    {
                        IHTMLTxtRange range;
                        if (currentSelection.type == "Text")
                        {
                            range = (IHTMLTxtRange)currentSelection.createRange();
                            if (range.text != null)
                            {
                                return range.text;
                            }
                            else
                            {
                                // A top-level text selection whose text is null gives an empty
                                // string and the frames are not searched.
                                return "";
                            }
                        }
                        else
                        {
                            FramesCollection frames = currentDoc.frames;
                            if (frames.length > 0)
                            {
                                for (int i = 0; i < frames.length; i++)
                                {
                                    object index = i;
                                    IHTMLWindow2 frame = frames.item(ref index) as IHTMLWindow2;
                                    if (frame != null)
                                    {
                                        // Unlike ActiveRange, this uses GetDocumentFromWindow,
                                        // which falls back to the browser service on access
                                        // denied, so a cross-origin frame's selection can still be
                                        // read here.
                                        IHTMLDocument2 frameDocument = GetDocumentFromWindow(frame);
                                        if (frameDocument != null)
                                        {
                                            currentSelection = frameDocument.selection;
                                            if (currentSelection.type == "Text")
                                            {
                                                range = (IHTMLTxtRange)currentSelection.createRange();
                                                if (range.text != null)
                                                {
                                                    return range.text;
                                                }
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
                    PickerEngine.Trace(ex, "SelectedText");
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Site source
        /// </summary>
        private string SiteSource
        {
            get
            {
                try
                {
                    // Builds a newline-separated block of "lastModified: ", "title: ", "URL: " and
                    // "Source: " lines. The new-reference handlers pass it to CreateNewReference.
                    HTMLDocument structuredReference = (Explorer.Document as HTMLDocument);
                    string sourcestring = "";

                    string lastmodified = ((DispHTMLDocument)structuredReference).lastModified;

                    // A slash-separated value is reordered so the first two fields swap and dots
                    // join them: "a/b/c rest" splits into a, b and "c rest", giving "b.a.c rest".
                    // DateTime.Parse then reads it under the current culture.
                    if (((DispHTMLDocument)structuredReference).lastModified.IndexOf('/') != -1)
                    {
                        lastmodified = ((DispHTMLDocument)structuredReference).lastModified.Split('/')[1] + ".";
                        lastmodified += ((DispHTMLDocument)structuredReference).lastModified.Split('/')[0] + ".";
                        lastmodified += ((DispHTMLDocument)structuredReference).lastModified.Split('/')[2];
                    }
                    try
                    {
                        DateTime lastmodifyDateTime = DateTime.Parse(lastmodified);
                        // The line is written only when the modification time is more than 15
                        // minutes before now. Newer times, and values that fail to parse, leave
                        // the lastModified line out.
                        if (DateTime.Now - TimeSpan.FromMinutes(15) > lastmodifyDateTime)
                            sourcestring += "lastModified: " + lastmodified + "\n";
                    }
                    catch (Exception ex)
                    {
                        PickerEngine.Trace(ex, "SiteSource");
                    }
                    sourcestring += "title: " + ((DispHTMLDocument)structuredReference).title + "\n";
                    sourcestring += "URL: " + ((DispHTMLDocument)structuredReference).url.Replace("file://", "file:///") + "\n";

                    string metaInfo = string.Empty;
                    IHTMLElementCollection elc = ((DispHTMLDocument)structuredReference).getElementsByTagName("head");
                    // The innerHTML of every head element in the document is appended in order.
                    for (int i = 0; i < elc.length; i++)
                    {
                        if (elc.item(null, i) is HTMLHeadElementClass)
                        {
                            metaInfo += ((HTMLHeadElementClass)elc.item(null, i)).innerHTML;
                        }
                    }
                    metaInfo = metaInfo.Replace("<META", "<meta");
                    // Every closing bracket is rewritten, so "<META name=a content=b>" ends up as
                    // "<meta name=a content=b\">".
                    metaInfo = metaInfo.Replace(">", "\">");
                    sourcestring += "Source: " + metaInfo;
                    return sourcestring;

                }
                catch (Exception ex)
                {
                    PickerEngine.Trace(ex, "SiteSource");
                }
                // Returned after any failure. For example, when the document is not an HTML
                // document, the as-cast gives null and the first member access throws.
                return string.Empty;
            }
        }

        internal WindowWrapper Window
        {
            get
            {
                // The window handle is fetched once through IOleWindow on the current document and
                // cached. Later documents reuse it as the owner for dialogs and menus.
                if (_window == null)
                {
                    IntPtr hwnd;
                    (Explorer.Document as IOleWindow).GetWindow(out hwnd);
                    _window = new WindowWrapper(hwnd);
                }
                return _window;
            }
        }

        #endregion

        #region Event Handler

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
        }

        /// <summary>
        /// Handler attached by AttachClickEvent to onmousedown. It records what the next context
        /// menu should act on.
        /// </summary>
        void Mouse_Down(IHTMLEventObj e)
        {
            try
            {
                if (Explorer.LocationURL.IndexOf("docs.google.com") != -1)
                {
                    this._imagePath = string.Empty;
                    return;
                }

                if (e.srcElement == null)
                    return;

                // Button 2 is the right button in IHTMLEventObj. For an image, the src is stored,
                // and when the image sits directly inside an anchor, that anchor's href is stored
                // as well.
                if (e.button == 2 && e.srcElement.tagName.ToLowerInvariant() == "img")
                {
                    _imagePath = e.srcElement.getAttribute("src", 0).ToString();
                    if (e.srcElement.parentElement != null)
                    {
                        if (e.srcElement.parentElement.tagName.ToLowerInvariant() == "a")
                            _clickedUrl = e.srcElement.parentElement.getAttribute("href", 0).ToString();
                    }
                }
                else if (e.button == 2 && e.srcElement.tagName.ToLowerInvariant() == "a")
                {
                    // For a right-clicked anchor only the href is recorded, and _imagePath is left
                    // as it is.
                    _clickedUrl = e.srcElement.getAttribute("href", 0).ToString();
                }
                else
                {
                    // Every other click, including every left click, clears the image path, so the
                    // next menu is chosen from the selection.
                    _imagePath = string.Empty;
                }
            }
            catch
            {
                // Any failure, such as an image without a src attribute making ToString throw,
                // also clears the path.
                _imagePath = string.Empty;
            }
        }

        #endregion

        #region COM Registration

        [ComRegisterFunction]
        public static void Register(string typ)
        {
            try
            {
                // The install folder is built under the 32-bit Program Files folder. It serves as
                // the broker path and as the location of the menu page.
                string codeBase = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "Internet Explorer\\Garvetro Picker\\");

                // Gives the class key a display name and adds it to a component category.
                RegistryKey rkClass = Registry.ClassesRoot.CreateSubKey(@"CLSID\{609D670F-B735-4da7-AC6D-F3BD358E325E}");
                rkClass.SetValue(string.Empty, "Garvetro Picker");
                rkClass.CreateSubKey(@"Implemented Categories\{59fb2056-d625-48d0-a944-1a85b5ab2640}");
                rkClass.Close();

                // Registers the class as a browser helper object. NoExplorer set to 1 keeps
                // Windows Explorer from loading it.
                rkClass = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Browser Helper Objects\{609D670F-B735-4da7-AC6D-F3BD358E325E}");
                rkClass.SetValue("NoExplorer", 1);
                rkClass.Close();

                // An elevation policy entry naming the broker executable and its folder.
                rkClass = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Internet Explorer\Low Rights\ElevationPolicy\{629D670F-B735-4da7-AC6D-F3BD358E325E}");
                rkClass.SetValue("AppName", "IEPickerBroker.exe");
                rkClass.SetValue("AppPath", codeBase);
                rkClass.SetValue("Policy", 3);
                rkClass.Close();

                // For every hive loaded under HKEY_USERS, a browser context-menu entry is added
                // whose default value points at the local ShowContextMenu.html. The "&" marks the
                // menu access key.
                var names = Registry.Users.GetSubKeyNames();
                foreach (var name in names)
                {
                    rkClass = Registry.Users.CreateSubKey(name + "\\SOFTWARE\\Microsoft\\Internet Explorer\\MenuExt\\");
                    rkClass = rkClass.CreateSubKey("&Garvetro Picker...");
                    rkClass.SetValue(string.Empty, "file://" + codeBase + @"ShowContextMenu.html");
                    rkClass.Close();
                }
            }
            catch (Exception) { }
        }

        [ComUnregisterFunction]
        public static void UnRegister(string typ)
        {
            try
            {
                // Only these three machine keys are deleted. Passing false makes a missing key
                // count as success, and the class key and per-user menu entries written by
                // Register are left in place.
                Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Microsoft\Internet Explorer\Extensions\{609D670F-B735-4da7-AC6D-F3BD358E325E}", false);
                Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Browser Helper Objects\{609D670F-B735-4da7-AC6D-F3BD358E325E}", false);
                Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Microsoft\Internet Explorer\Low Rights\ElevationPolicy\{629D670F-B735-4da7-AC6D-F3BD358E325E}", false);
            }
            catch (Exception) { }
        }

        #endregion

        #region IObjectWithSite
        public int SetSite(object pUnkSite)
        {
            // The site is stored before the null check, so a release also makes Explorer stop
            // resolving.
            m_Site = pUnkSite;

            try
            {
                // A null site means the browser is releasing the object, so observation is
                // switched off before returning.
                if (pUnkSite == null)
                {
                    Observe(false);
                    return 0;
                }

                // These casts throw when the site lacks the event interfaces. The empty catch then
                // swallows the exception and 0 is still returned, with setup cut short.
                _webBrowser2Events = (SHDocVw.DWebBrowserEvents2_Event)pUnkSite;
                _webBrowser1Events = (SHDocVw.DWebBrowserEvents_Event)pUnkSite;

                // The handler is added again on each non-null SetSite call.
                Application.ThreadException += new ThreadExceptionEventHandler(Application_ThreadException);

                Application.EnableVisualStyles();

                ResourceHelper.ActiveCulture = Thread.CurrentThread.CurrentUICulture;

                PickerBroker.CheckContextMenu();

                Observe(true);
            }
            catch
            {
            }

            // S_OK is returned in every case.
            return 0;
        }

        private void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            if (e != null && e.Exception != null)
                PickerEngine.Trace(e.Exception.ToString(), "Application_ThreadException");
        }

        public int GetSite(ref Guid riid, out object ppvSite)
        {
            // The stored site is returned regardless of riid, and it is null before SetSite runs.
            ppvSite = m_Site;
            return 0;
        }
        #endregion

        #region IOLECommandTarget
        /// <summary>
        /// Only the single OLECMD passed by reference is written, and cCmds is ignored.
        /// </summary>
        public void QueryStatus(Guid pguidCmdGroup, uint cCmds, ref OLECMD prgCmds, IntPtr pCmdText)
        {
            // Always report the command as supported and enabled.
            prgCmds.cmdf = OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED;
        }


        /// <summary>
        /// The command group and id are ignored, so every invocation shows the menu, and the
        /// current selection alone picks the empty or text items.
        /// </summary>
        public void Exec(Guid pguidCmdGroup, uint nCmdID, OLECMDEXECOPT nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
        {
            try
            {
                this.PickerContextMenu.Show();
                if (SelectedText.Length == 0)
                {
                    this.PickerContextMenu.ShowContextMenu(Cursor.Position, MenuEmptyItems);
                }
                else
                {
                    // The selection's colors are saved and it is painted with a fixed blue
                    // background and white text, so it stays visible while the menu is open. The
                    // colors are restored after ShowContextMenu returns. Each ActiveRange access
                    // creates a new range from the current selection.
                    string foreColor = ActiveRange.queryCommandValue("ForeColor").ToString();
                    string backColor = ActiveRange.queryCommandValue("BackColor").ToString();
                    ActiveRange.execCommand("BackColor", false, "rgb(049,106,197)");
                    ActiveRange.execCommand("ForeColor", false, "White");
                    this.PickerContextMenu.ShowContextMenu(Cursor.Position, MenuTextItems);
                    ActiveRange.execCommand("BackColor", false, backColor);
                    ActiveRange.execCommand("ForeColor", false, foreColor);
                }
            }
            catch (Exception ex)
            {
                PickerEngine.Trace(ex, "Exec");
            }
        }
        #endregion

        /// <summary>
        /// Menu entries for image Menu
        /// </summary>
        private MenuItem[] MenuImageItems
        {
            // The item array is rebuilt with fresh handlers on every access. It holds a submenu
            // that creates a reference and adds the image as a quotation or a cover, the same two
            // actions for the current reference, then settings and the run command. Items whose
            // text is "-" render as separators.
            get
            {
                try
                {
                    List<MenuItem> c = new List<MenuItem>();
                    MenuItem m1, m2;

                    m1 = new MenuItem();
                    m1.Text = Properties.Resources.AddReferenceAndAddSelection;

                    m2 = new MenuItem();
                    m2.Text = Properties.Resources.AsImageQuotation;
                    m2.Click += new EventHandler(this.referenceQuotationImage2Button_Click);
                    m1.MenuItems.Add(m2);

                    m2 = new MenuItem();
                    m2.Text = Properties.Resources.AsCoverArt;
                    m2.Click += new EventHandler(this.referenceCover2Button_Click);
                    m1.MenuItems.Add(m2);
                    m1.MenuItems.Add(m2);
                    c.Add(m1);

                    m1 = new MenuItem();
                    m1.Text = "-";
                    c.Add(m1);

                    m1 = new MenuItem();
                    m1.Text = Properties.Resources.AddSelectionAsImageQuotation;
                    m1.Click += new EventHandler(this.referenceQuotationImageButton_Click);
                    c.Add(m1);

                    m1 = new MenuItem();
                    m1.Text = Properties.Resources.AsCoverArt;
                    m1.Click += new EventHandler(this.referenceCoverButton_Click);
                    c.Add(m1);

                    m1 = new MenuItem();
                    m1.Text = "-";
                    c.Add(m1);

                    m1 = new MenuItem();
                    m1.Text = Properties.Resources.Settings;
                    m1.Tag = "showPreferences";
                    m1.Click += new EventHandler(this.optionsToolStripMenuItem_Click);
                    c.Add(m1);

                    m1 = new MenuItem();
                    m1.Text = "-";
                    c.Add(m1);

                    m1 = new MenuItem();
                    m1.Text = Properties.Resources.RunGarvetro;
                    m1.Tag = "runGarvetro";
                    m1.Click += new EventHandler(RunGarvetroToolStripMenuItem_Click);
                    c.Add(m1);

                    MenuItem[] reItems = new MenuItem[c.Count];
                    c.CopyTo(reItems);
                    return reItems;

                }
                catch (Exception ex)
                {
                    PickerEngine.Trace(ex, "MenuImageItems");
                }
                return new MenuItem[0];
            }
        }

        /// <summary>
        /// Menu entries for context menu
        /// </summary>
        private MenuItem[] MenuTextItems
        {
            get
            {
                try
                {
                    // Each field item carries a tag that ChildMenuItem_Click parses. Submenu tags
                    // contain ".NewReference" and create a reference from the page first, while
                    // top-level tags send the selection to the current reference.
                    List<MenuItem> c = new List<MenuItem>();
                    MenuItem m1, m2;

                    m1 = new MenuItem();
                    m1.Text = Properties.Resources.AddReferenceAndAddSelection;

                    m2 = new MenuItem();
                    m2.Text = Properties.Resources.AsQuotation;
                    m2.Tag = "Garvetro.QuotationText.NewReference:";
                    m2.Click += new EventHandler(this.ChildMenuItem_Click);
                    m1.MenuItems.Add(m2);

                    m2 = new MenuItem();
                    m2.Text = Properties.Resources.AsAbstract;
                    m2.Tag = "Garvetro.Abstract.NewReference:";
                    m2.Click += new EventHandler(this.ChildMenuItem_Click);
                    m1.MenuItems.Add(m2);

                    m2 = new MenuItem();
                    m2.Text = Properties.Resources.AsTableOfContents;
                    m2.Tag = "Garvetro.TableOfContents.NewReference:";
                    m2.Click += new EventHandler(this.ChildMenuItem_Click);
                    m1.MenuItems.Add(m2);

                    m2 = new MenuItem();
                    m2.Text = Properties.Resources.AsKeyword;
                    m2.Tag = "Garvetro.Keywords.NewReference:";
                    m2.Click += new EventHandler(this.ChildMenuItem_Click);
                    m1.MenuItems.Add(m2);

                    c.Add(m1);

                    m1 = new MenuItem();
                    m1.Text = "-";
                    c.Add(m1);

                    m1 = new MenuItem();
                    m1.Text = Properties.Resources.AddSelectionAsQuotation;
                    m1.Tag = "Garvetro.QuotationText:";
                    m1.Click += new EventHandler(this.ChildMenuItem_Click);
                    c.Add(m1);

                    m1 = new MenuItem();
                    m1.Text = Properties.Resources.AsAbstract;
                    m1.Tag = "Garvetro.Abstract:";
                    m1.Click += new EventHandler(this.ChildMenuItem_Click);
                    c.Add(m1);

                    m1 = new MenuItem();
                    m1.Text = Properties.Resources.AsTableOfContents;
                    m1.Tag = "Garvetro.TableOfContents:";
                    m1.Click += new EventHandler(this.ChildMenuItem_Click);
                    c.Add(m1);

                    m1 = new MenuItem();
                    m1.Text = Properties.Resources.AsKeyword;
                    m1.Tag = "Garvetro.Keywords:";
                    m1.Click += new EventHandler(this.ChildMenuItem_Click);
                    c.Add(m1);

                    m1 = new MenuItem();
                    m1.Text = "-";
                    c.Add(m1);

                    m1 = new MenuItem();
                    m1.Text = Properties.Resources.CopySelectionAndURLToClipboard;
                    // The Tag values on utility items identify the action and are not parsed by
                    // ChildMenuItem_Click.
                    m1.Click += new EventHandler(this.copyToClipboardToolStripButton_Click);
                    m1.Tag = "copyToClipboard";
                    c.Add(m1);

                    m1 = new MenuItem();
                    m1.Text = "-";
                    c.Add(m1);

                    m1 = new MenuItem();
                    m1.Text = Properties.Resources.Settings;
                    m1.Tag = "showPreferences";
                    m1.Click += new EventHandler(this.optionsToolStripMenuItem_Click);
                    c.Add(m1);

                    m1 = new MenuItem();
                    m1.Text = "-";
                    c.Add(m1);

                    m1 = new MenuItem();
                    m1.Text = Properties.Resources.RunGarvetro;
                    m1.Tag = "runGarvetro";
                    m1.Click += new EventHandler(RunGarvetroToolStripMenuItem_Click);
                    c.Add(m1);

                    MenuItem[] reItems = new MenuItem[c.Count];
                    c.CopyTo(reItems);
                    return reItems;
                }
                catch (Exception ex)
                {
                    PickerEngine.Trace(ex, "MenuTextItems");
                }
                // An empty array is returned when building fails, after the failure has been
                // traced.
                return new MenuItem[0];
            }
        }

        private void RunGarvetroToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Hands the start request to the broker with no dependence on page state.
            PickerBroker.RunGarvetro();
        }

        /// <summary>
        /// Menu entries for empty area
        /// </summary>
        private MenuItem[] MenuEmptyItems
        {
            get
            {
                try
                {
                    // Used when neither an image path nor selected text exists. It offers the
                    // whole page as a reference, a screenshot, settings and the run command.
                    List<MenuItem> c = new List<MenuItem>();
                    MenuItem m, m2;

                    m = new MenuItem();
                    m.Text = Properties.Resources.AddWebPageAsReference;
                    m.Tag = "sendPageToGarvetro";
                    m.Click += new EventHandler(this.NewReferenceToolStripButton_Click);
                    c.Add(m);

                    m = new MenuItem();
                    m.Text = Properties.Resources.AddScreenAsScreenshot;
                    m.Click += new EventHandler(this.ScreenshotToolStripMenuItem_Click);
                    m.Tag = "sendSnapShotToGarvetro";
                    c.Add(m);

                    m2 = new MenuItem();
                    m2.Text = "-";
                    c.Add(m2);

                    m = new MenuItem();
                    m.Text = Properties.Resources.Settings;
                    m.Tag = "showPreferences";
                    m.Click += new EventHandler(this.optionsToolStripMenuItem_Click);
                    c.Add(m);

                    m2 = new MenuItem();
                    m2.Text = "-";
                    c.Add(m2);

                    m = new MenuItem();
                    m.Text = Properties.Resources.RunGarvetro;
                    m.Tag = "runGarvetro";
                    m.Click += new EventHandler(RunGarvetroToolStripMenuItem_Click);
                    c.Add(m);

                    MenuItem[] reItems = new MenuItem[c.Count];
                    c.CopyTo(reItems);
                    return reItems;
                }
                catch (Exception ex)
                {
                    PickerEngine.Trace(ex, "MenuEmptyItems");
                }
                return new MenuItem[0];
            }
        }

        #region ClickEventHandler

        private void NewReferenceToolStripButton_Click(object sender, EventArgs e)
        {
            // The page metadata from SiteSource becomes the new reference. The success box appears
            // only when the bridge returns true.
            if (GarvetroBridge.CreateNewReference(SiteSource))
            {
                PickerEngine.ShowImportSuccessMsgBox(Window);
            }
        }

        private void ChildMenuItem_Click(object sender, EventArgs e)
        {
            MenuItem item = sender as MenuItem;
            // The tag holds the field name with markers. For example,
            // "Garvetro.Abstract.NewReference:" yields the field "Abstract" and, because it contains
            // "NewReference", creates a reference from the page first.
            string garvetroField = item.Tag.ToString();

            // The selection is read before any reference is created, so the text sent is the text
            // that was selected when the item was clicked.
            string content = SelectedText;

            string fieldname = garvetroField.Replace(".NewReference", string.Empty);
            fieldname = fieldname.Replace("Garvetro.", string.Empty);
            fieldname = fieldname.Replace(":", string.Empty);

            if (garvetroField.IndexOf("NewReference") != -1)
            {
                if (GarvetroBridge.CreateNewReference(SiteSource))
                {
                    // A success message appears only when both the new reference and the field
                    // data succeed. The plain branch below ignores the result and shows nothing.
                    if (GarvetroBridge.SendTitleData(content, fieldname))
                        PickerEngine.ShowImportSuccessMsgBox(Window);
                }
            }
            else
            {
                GarvetroBridge.SendTitleData(content, fieldname);
            }
        }

        private void referenceQuotationImageButton_Click(object sender, EventArgs e)
        {
            // The image path is set only by a right-click on an image, and an empty path makes the
            // click do nothing.
            if (_imagePath.Length > 0)
            {
                GarvetroBridge.SendQuotationImage(_imagePath);
            }
        }

        private void referenceQuotationImage2Button_Click(object sender, EventArgs e)
        {
            if (_imagePath.Length > 0)
            {
                // A reference is created from the page first, and the image is sent only when that
                // succeeds.
                if (GarvetroBridge.CreateNewReference(SiteSource))
                {
                    if (GarvetroBridge.SendQuotationImage(_imagePath))
                        PickerEngine.ShowImportSuccessMsgBox(Window);
                }
            }
        }

        private void referenceCoverButton_Click(object sender, EventArgs e)
        {
            if (_imagePath.Length > 0)
            {
                GarvetroBridge.SendCover(_imagePath);
            }
        }

        private void referenceCover2Button_Click(object sender, EventArgs e)
        {
            if (_imagePath.Length > 0)
            {
                // Same order as the quotation variant, with the image sent as a cover.
                if (GarvetroBridge.CreateNewReference(SiteSource))
                {
                    if (GarvetroBridge.SendCover(_imagePath))
                        PickerEngine.ShowImportSuccessMsgBox(Window);
                }
            }
        }

        private void copyToClipboardToolStripButton_Click(object sender, EventArgs e)
        {
            string selectedText = SelectedText;
            if (!String.IsNullOrEmpty(selectedText))
            {
                // The clipboard text is the quoted selection, a newline, then the page URL. A
                // selection of abc gives "\"abc\"\n" followed by the URL. An empty selection
                // copies nothing.
                PickerEngine.CopyToClipboard(String.Format("\"{0}\"\n{1}", selectedText, this.Explorer.LocationURL));
            }
        }

        private void optionsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The options dialog is modal and owned by the browser window, and it is disposed
                // when it closes.
                using (OptionsDialog dlg = new OptionsDialog())
                    dlg.ShowDialog(Window);
            }
            catch (Exception ex)
            {
                PickerEngine.Trace(ex, "optionsToolStripMenuItem_Click");
            }
        }

        private void ShowContextMenu(IWin32Window owner)
        {
            try
            {
                // A null owner falls back to the cached browser window handle.
                if (owner == null)
                    owner = this.Window;

                // The priority order is a recorded image path first, then no selection for the
                // empty-area items, then the text items.
                if (_imagePath.Length > 0)
                {
                    this.PickerContextMenu.Show(owner);
                    this.PickerContextMenu.ShowContextMenu(Cursor.Position, MenuImageItems);
                }
                else if (SelectedText.Length == 0)
                {
                    var items = MenuEmptyItems; // assigned to avoid race condition
                    this.PickerContextMenu.Show(owner);
                    this.PickerContextMenu.ShowContextMenu(Cursor.Position, items);
                }
                else
                {
                    this.PickerContextMenu.Show(owner);
                    this.PickerContextMenu.ShowContextMenu(Cursor.Position, MenuTextItems);
                }
            }
            catch (Exception ex)
            {
                PickerEngine.Trace(ex, "ShowContextMenu");
            }
        }

        private void ScreenshotToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The rendered page goes to the bridge as a cover. Exceptions from CreateScreenshot
            // are not caught in this handler.
            GarvetroBridge.SendCover(CreateScreenshot());
        }

        private void JsBridge_ShowHunterImportMenuCalled(object sender, EventArgs e)
        {
            // Opens the hunter preview for the current top-level document.
            HunterManager.ShowPreview(this.Explorer.Document as HTMLDocument);
        }

        private void JsBridge_FetchRequestCalled(object sender, string e)
        {
            // A value starting with "10." is treated as a DOI and anything else as an ISBN:
            // "10.1000/182" takes the DOI path, "9780306406157" the ISBN path.
            if (e.StartsWith("10."))
            {
                SearchHelper.StartDOIRequest(e, Window);
            }
            else
            {
                SearchHelper.StartISBNRequest(e, Window);
            }
        }

        private void JsBridge_ShowContextMenuCalled(object sender, EventArgs e)
        {
            // Shows the menu owned by the cached browser window.
            ShowContextMenu(this.Window);
        }
        #endregion

        #region IE Events and Functions

        private void AttachClickEvent()
        {
            try
            {
                // Assigning onmousedown replaces any handler the page had set on the document.
                HTMLDocument currentDoc = (HTMLDocument)Explorer.Document;
                DispHTMLDocument doc = currentDoc;
                DOMEventHandler h1 = new DOMEventHandler(doc);
                h1.Handler += new DHTMLEvent(Mouse_Down);
                doc.onmousedown = h1;

                if (currentDoc.frames.length > 0)
                {
                    FramesCollection frames = currentDoc.frames;
                    for (int i = 0; i < frames.length; i++)
                    {
                        object index = i;
                        // The casts here are hard. The first frame that refuses access throws, the
                        // empty catch ends the loop, and the remaining frames get no handler.
                        IHTMLWindow2 frame = (IHTMLWindow2)frames.item(ref index);
                        HTMLDocument frameDocument = (HTMLDocument)frame.document;
                        DispHTMLDocument frameDispDoc = frameDocument;
                        DOMEventHandler h2 = new DOMEventHandler(frameDispDoc);
                        h2.Handler += new DHTMLEvent(Mouse_Down);
                        frameDispDoc.onmousedown = h2;
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Execute JavaScript modification on the page
        /// </summary>
        private void ExecuteJavaScriptWorker()
        {
            try
            {
                // Runs on its own STA thread. The top window is modified and checked by the
                // hunters, then each frame gets the same two calls.
                IHTMLWindow2 mainWindow = (Explorer.Document as HTMLDocument).parentWindow;

                PageModifier.Start(mainWindow);

                HunterManager.CheckSite(mainWindow);

                var frames = mainWindow.document.frames;
                if (frames == null)
                    return;

                // Do same things for iFrames
                for (int i = 0; i < frames.length; i++)
                {
                    object index = i;
                    IHTMLWindow2 frame = frames.item(ref index) as IHTMLWindow2;
                    if (frame != null)
                    {
                        IHTMLDocument2 frameDocument = GetDocumentFromWindow(frame);
                        if (frameDocument != null)
                        {
                            PageModifier.Start(frameDocument.parentWindow);

                            HunterManager.CheckSite(frameDocument.parentWindow);
                        }
                        else
                        {
                            // A frame whose document cannot be obtained stops the loop early, and
                            // the finally block still runs.
                            return;
                        }
                        // The wrappers for this frame and its document are released once both
                        // calls on them are done.
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(frameDocument);
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(frame);
                    }
                }
            }
            catch (Exception ex)
            {
                PickerEngine.Trace(ex, "ExecuteJavaScriptWorker");
            }
            // Remove unused window from pending as we're done with it
            finally
            {
                try {
                    // Each worker removes the oldest entry, not necessarily its own window, so the
                    // queue shrinks by one per finished worker. An empty queue throws, and that
                    // exception is traced.
                    lock (_pending)
                    {
                        var window = _pending.Dequeue();
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(window);
                    }
                } catch (Exception ex)
                {
                    PickerEngine.Trace(ex, "ExecuteJavaScriptWorker");
                }
            }
        }

        private IHTMLDocument2 GetDocumentFromWindow(IHTMLWindow2 htmlWindow)
        {
            // Returns null when the document cannot be reached by either method.
            if (htmlWindow == null)
                return null;

            //first try IE7+ Method
            try
            {
                // Direct access works for frames the browser allows the caller to read.
                return htmlWindow.document;
            }
            catch (COMException ce)
            {
                // Only access-denied falls through to the service route, and any other COM error
                // gives null.
                if (ce.ErrorCode != E_ACCESSDENIED)
                    return null;

                //drop down to legacy method. maybe connection is not secure
            }
            catch (UnauthorizedAccessException)
            {
                //drop down to legacy
            }
            catch
            {
                return null;
            }

            //legacy method IE5+
            try
            {
                // Asks the frame's service provider for its browser object and returns that
                // browser's document. Any failure on this route gives null.
                var sp = (IServiceProvider)htmlWindow;
                object ob = null;
                sp.QueryService(ref IID_IWebBrowserApp, ref IID_IWebBrowser2, out ob);
                var browser = ((SHDocVw.IWebBrowser2)ob);
                return (IHTMLDocument2)browser.Document;
            }
            catch { return null; }
        }

        /// <summary>
        /// Reload the current document in Internet Explorer
        /// </summary>
        private void ReloadPage()
        {
            try
            {
                // Reloads by assigning the current URL to itself through script. A non-HTML
                // document is left untouched.
                if (Explorer.Document is HTMLDocument)
                {
                    ((HTMLDocument)Explorer.Document).parentWindow.execScript("window.location.href=window.location.href", "JScript");
                }
            }
            catch (Exception ex)
            {
                PickerEngine.Trace(ex, "ReloadPage");
            }
        }

        private void _webBrowser2Events_BeforeNavigate2(object pDisp, ref object URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers, ref bool Cancel)
        {
            try
            {
                // These fixed URLs act as commands from the injected script. Cancel set to true
                // stops the navigation and the request goes to the bridge. Other URLs navigate
                // normally.
                if (URL.ToString() == "http://www.garvetro.com/Picker/ShowContextMenu")
                {
                    Cancel = true;
                    _jsBridge.ShowContextMenu();
                    return;
                }
                if (URL.ToString() == "http://www.garvetro.com/Picker/ShowHunterMenu")
                {
                    Cancel = true;
                    _jsBridge.ShowHunterImportMenu();
                    return;
                }
                if (URL.ToString().StartsWith("http://www.garvetro.com/Picker/Fetch?"))
                {
                    Cancel = true;
                    // Everything after the prefix is forwarded. A navigation to
                    // ".../Fetch?10.1000/182" passes "10.1000/182", which
                    // JsBridge_FetchRequestCalled treats as a DOI.
                    _jsBridge.Fetch(URL.ToString().Replace("http://www.garvetro.com/Picker/Fetch?", string.Empty));
                    return;
                }
            }
            catch (Exception) { }
        }

        private void Explorer_DocumentComplete(object pDisp, ref object URL)
        {
            try
            {
                if (Explorer.Document is HTMLDocument)
                {
                    HTMLDocument currentDoc = (HTMLDocument)Explorer.Document;

                    // The script is injected on every completion event, before the readiness
                    // check, so it also runs on events that arrive before the top document is
                    // complete.
                    try
                    {
                        // insert our external JavaScript bridge object after document has been loaded
                        currentDoc.parentWindow.execScript(HunterResources.garvetroPicker, "javascript");
                    }
                    catch (Exception ex)
                    {
                        PickerEngine.Trace(ex, "Explorer_DocumentComplete");
                    }

                    // The remaining steps run only once the top browser reports complete.
                    if (Explorer.ReadyState != SHDocVw.tagREADYSTATE.READYSTATE_COMPLETE)
                        return;

                    if (HtmlDocumentManager.SiteIsBlacklisted(Explorer.LocationURL))
                        return;

                    if (currentDoc.body != null)
                    {
                        AttachClickEvent();
                    }

                    if (PickerSettings.DetectIsbnDoi && HtmlDocumentManager.CanModifyDocument(currentDoc))
                    {
                        IHTMLWindow2 currentWindow = currentDoc.parentWindow;
                        // The Contains check means a window with a worker still pending does not
                        // get a second one. The return inside the lock ends the handler.
                        lock (_pending)
                        {
                            if (_pending.Contains(currentWindow))
                                return;

                            _pending.Enqueue(currentWindow);
                        }

                        // Start a new STA thread to execute JavaScript without threading issues
                        Thread thread = new Thread(ExecuteJavaScriptWorker);
                        // The worker runs in an STA apartment, so its COM calls to the page run on
                        // a single-threaded apartment of its own.
                        thread.SetApartmentState(ApartmentState.STA);
                        thread.Start();
                    }
                }
            }
            catch (Exception ex)
            {
                PickerEngine.Trace(ex, "Explorer_DocumentComplete");
            }
        }

        private Bitmap CreateScreenshot()
        {
            // The document is rendered through IViewObjectEx into a bitmap the size of the client
            // area.
            IViewObjectEx i = this.Explorer.Document as IViewObjectEx;
            mshtml.HTMLDocument d = Explorer.Document as mshtml.HTMLDocument;
            int width = Convert.ToInt32(d.documentElement.getAttribute("clientWidth", 0));
            int height = Convert.ToInt32(d.documentElement.getAttribute("clientHeight", 0));

            // A zero client size on the document element falls back to the body's size. When both
            // are zero, the Bitmap constructor throws ArgumentException.
            if (width == 0)
            {
                width = Convert.ToInt32(d.body.getAttribute("clientWidth", 0));
            }

            if (height == 0)
            {
                height = Convert.ToInt32(d.body.getAttribute("clientHeight", 0));
            }

            // The bounds rectangle and the drawn rectangle are the same: the visible area from the
            // top-left corner.
            RECT2 r = new RECT2();
            r.Top = 0;
            r.Left = 0;
            r.Right = width;
            r.Bottom = height;
            System.Drawing.Image bmp = new System.Drawing.Bitmap(width, height);
            using (System.Drawing.Graphics graphicsIE = System.Drawing.Graphics.FromImage(bmp))
            {
                IntPtr hDCIE = graphicsIE.GetHdc();
                // The document draws into the bitmap's device context, and the bitmap is returned
                // as it was painted.
                i.Draw(1, 1, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, hDCIE, r, r, IntPtr.Zero, 0);
            }
            return bmp as Bitmap;
        }
        #endregion
    }
}
