// A small page model that does the browser's part for the picker: the browser object that sites it
// (events DocumentComplete and BeforeNavigate2), a document with head and body, its window, and a
// script engine (Jint) that runs the scripts the picker injects against the model's nodes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jint;
using Jint.Native;
using mshtml;
using SHDocVw;

namespace PickerHost
{
    /// <summary>The browser: loads one page and asks its listeners before each navigation.</summary>
    public class Browser : WebBrowserClass
    {
        /// <summary>
        /// LocationURL has no setter, so this address stays the browser's address for good.
        /// Navigate records addresses but never changes it or Page.
        /// </summary>
        public Browser(string url, string title, string head, string bodyText)
        {
            LocationURL = url;
            Page = new Document(this, url, title, head, bodyText);
        }

        public Document Page { get; }
        public override object Document => Page;
        public override string LocationURL { get; }
        /// <summary>
        /// The page counts as fully loaded from construction on; Load only raises DocumentComplete.
        /// </summary>
        public override tagREADYSTATE ReadyState => tagREADYSTATE.READYSTATE_COMPLETE;
        public override event DWebBrowserEvents2_BeforeNavigate2EventHandler BeforeNavigate2;
        public override event DWebBrowserEvents2_DocumentCompleteEventHandler DocumentComplete;

        /// <summary>Addresses the page navigated to (not cancelled) and the ones a listener cancelled.</summary>
        public List<string> Navigated { get; } = new List<string>();
        public List<string> Cancelled { get; } = new List<string>();

        public void Load()
        {
            object url = LocationURL;
            DocumentComplete?.Invoke(this, ref url);
        }

        public void Navigate(string address)
        {
            // Listeners get url by reference, but the list records the address passed in, so a
            // listener changing url leaves the record unchanged. Only cancel decides which list
            // the address joins.
            object url = address, flags = 0, target = null, postData = null, headers = null;
            bool cancel = false;
            BeforeNavigate2?.Invoke(this, ref url, ref flags, ref target, ref postData, ref headers, ref cancel);
            (cancel ? Cancelled : Navigated).Add(address);
        }
    }

    /// <summary>A text node or an element, with the node members the page scripts use.</summary>
    public class Node
    {
        public readonly List<Node> childNodes = new List<Node>();
        /// <summary>
        /// 3 is the DOM text-node type; Element sets 1.
        /// </summary>
        public int nodeType = 3;
        public string nodeValue;
        public Node parentNode;

        public Node firstChild => childNodes.FirstOrDefault();

        public Node nextSibling
        {
            get
            {
                if (parentNode == null) return null;
                // IndexOf compares by reference, since Node does not override Equals.
                int index = parentNode.childNodes.IndexOf(this);
                return index + 1 < parentNode.childNodes.Count ? parentNode.childNodes[index + 1] : null;
            }
        }

        public Node appendChild(Node node) => insertBefore(node, null);

        public Node insertBefore(Node node, Node reference)
        {
            node.parentNode = this;
            // A null reference appends at the end.
            int index = reference == null ? childNodes.Count : childNodes.IndexOf(reference);
            childNodes.Insert(index, node);
            return node;
        }

        /// <summary>Keeps the text before offset and returns a new node with the rest, placed after it.</summary>
        public Node splitText(int offset)
        {
            // The node must have a parent, and offset must lie in 0..length; outside that range
            // Substring throws before the node changes. Example: "978-3" split at 3 keeps "978"
            // and inserts "-3" right after it.
            var rest = new Node { nodeValue = nodeValue.Substring(offset) };
            nodeValue = nodeValue.Substring(0, offset);
            int index = parentNode.childNodes.IndexOf(this);
            rest.parentNode = parentNode;
            parentNode.childNodes.Insert(index + 1, rest);
            return rest;
        }

        /// <summary>
        /// Text goes out exactly as stored, so a text node holding "&lt;b&gt;" reads back in
        /// innerHTML as "&lt;b&gt;".
        /// </summary>
        public virtual string Markup() => nodeValue;
    }

    public class Style
    {
        public string cssText = "";
    }

    public class Element : Node, IHTMLElement
    {
        public readonly Dictionary<string, string> Attributes = new Dictionary<string, string>();

        public Element(string tag)
        {
            nodeType = 1;
            tagName = tag.ToUpperInvariant();
        }

        public string tagName { get; }
        public string className { get; set; } = "";
        public string id { get; set; } = "";
        public string title { get; set; } = "";
        public string href { get; set; } = "";
        public Style style { get; } = new Style();
        public object onclick { get; set; }
        public object onmouseup { get; set; }
        public object onselectstart { get; set; }
        public IHTMLElement parentElement => parentNode as IHTMLElement;

        public string innerText
        {
            get => string.Concat(childNodes.Select(node => node is Element element ? element.innerText : node.nodeValue));
            // Replaces all children with exactly one text node, even for an empty value.
            set { childNodes.Clear(); appendChild(new Node { nodeValue = value }); }
        }

        public string innerHTML
        {
            get => string.Concat(childNodes.Select(node => node.Markup()));
            // The value is not parsed. innerHTML = "<b>x</b>" leaves one text node, and both
            // innerHTML and innerText then read "<b>x</b>".
            set => innerText = value;
        }

        /// <summary>
        /// flags is ignored; a missing attribute gives null.
        /// </summary>
        public object getAttribute(string name, int flags) => Attributes.TryGetValue(name, out var value) ? value : null;

        public override string Markup()
        {
            var attributes = new StringBuilder();
            // Only className and Attributes reach the markup; id, title, href and style do not.
            if (className.Length > 0) attributes.Append(" class=\"" + className + "\"");
            foreach (var attribute in Attributes) attributes.Append(" " + attribute.Key + "=\"" + attribute.Value + "\"");
            return "<" + tagName.ToLowerInvariant() + attributes + ">" + innerHTML + "</" + tagName.ToLowerInvariant() + ">";
        }

        /// <summary>The user clicks the element: its script handler runs.</summary>
        public void click()
        {
            // Only a handler of this delegate type runs; any other value in onclick is ignored
            // without error.
            if (onclick is Func<JsValue, JsValue[], JsValue> handler)
                handler(JsValue.Undefined, new JsValue[0]);
        }
    }

    public class Head : HTMLHeadElementClass
    {
        public override string innerHTML { get; set; }
        public override object onclick { get; set; }
        public override object onmouseup { get; set; }
        public override object onselectstart { get; set; }
        public override IHTMLElement parentElement => null;
        public override string tagName => "HEAD";
        public override object getAttribute(string strAttributeName, int lFlags) => null;
    }

    public class Location : IHTMLLocation
    {
        readonly Browser _browser;
        public Location(Browser browser) { _browser = browser; }

        /// <summary>Setting the address navigates the browser.</summary>
        public string href
        {
            // Always the address the browser was built with, even after href has been set.
            get => _browser.LocationURL;
            set => _browser.Navigate(value);
        }
    }

    public class Document : HTMLDocument, IHTMLDocument2, mshtml.IHTMLSelectionObject, ZenlaNia.Garvetro.IEPicker.IOleWindow
    {
        readonly Head _head;
        readonly Element _html = new Element("html");

        public Document(Browser browser, string url, string title, string head, string bodyText)
        {
            this.url = url;
            this.title = title;
            // The head is not a child of the html element; it can only be reached through
            // getElementsByTagName("head").
            _head = new Head { innerHTML = head };
            body = new Element("body");
            _html.appendChild(body);
            body.appendChild(new Node { nodeValue = bodyText });
            location = new Location(browser);
            Window = new Window(this);
        }

        public Window Window { get; }
        public Element body { get; }
        IHTMLElement DispHTMLDocument.body => body;
        public IHTMLElement documentElement => _html;
        public FramesCollection frames { get; } = new NoFrames();
        /// <summary>
        /// Read afresh each time. In a custom format '/' stands for the culture's date separator,
        /// so some cultures print another character there.
        /// </summary>
        public string lastModified => DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
        public object location { get; }
        public object onmousedown { get; set; }
        public IHTMLWindow2 parentWindow => Window;
        public mshtml.IHTMLSelectionObject selection => this;
        public string title { get; }
        public string url { get; }
        public object Script => Window.Script;

        /// <summary>
        /// The name is compared case-sensitively: "HEAD" or any other tag gives an empty
        /// collection.
        /// </summary>
        public IHTMLElementCollection getElementsByTagName(string name) => new Elements(name == "head" ? new object[] { _head } : new object[0]);

        public Element createElement(string tag) => new Element(tag);

        /// <summary>
        /// Searches only under body, depth-first in document order, and returns the first match.
        /// </summary>
        public Element getElementById(string id) => All(body).FirstOrDefault(element => element.id == id);

        /// <summary>The elements under node as they are when enumerated, copied while no script runs (the picker runs its scripts on its own thread).</summary>
        public IEnumerable<Element> All(Node node)
        {
            // As an iterator, this copies on the first MoveNext, not at the call. Locking the
            // document, the same lock execScript and Call take, keeps the copy from interleaving
            // with a running script. The recursive calls take that lock again, which Monitor
            // allows on one thread, and the yields run outside it.
            List<Element> all;
            lock (this)
                all = node.childNodes.OfType<Element>().SelectMany(element => new[] { element }.Concat(All(element))).ToList();
            foreach (var element in all)
                yield return element;
        }

        // No text is selected in the model.
        string mshtml.IHTMLSelectionObject.type => "None";
        object mshtml.IHTMLSelectionObject.createRange() => null;

        public void GetWindow(out IntPtr phwnd) { phwnd = IntPtr.Zero; }
    }

    public class NoFrames : FramesCollection
    {
        public int length => 0;
        public object item(ref object index) => null;
    }

    public class Elements : IHTMLElementCollection
    {
        readonly object[] _items;
        public Elements(object[] items) { _items = items; }
        public int length => _items.Length;
        /// <summary>
        /// name is ignored. A null index converts to 0, and an index outside 0..length-1 throws.
        /// </summary>
        public object item(object name, object index) => _items[Convert.ToInt32(index)];
    }

    /// <summary>The page's window: runs scripts in its engine, whose globals are window and document.</summary>
    public class Window : IHTMLWindow2
    {
        readonly Document _document;
        /// <summary>
        /// Each window has its own engine, so globals defined by one page's scripts are not seen by
        /// another page.
        /// </summary>
        readonly Engine _engine = new Engine();

        public Window(Document document)
        {
            _document = document;
            _engine.SetValue("window", this).SetValue("document", document);
            Script = new ScriptObject(this);
        }

        public object location => _document.location;
        public IHTMLDocument2 document => _document;
        public IHTMLEventObj @event => null;
        public ScriptObject Script { get; }

        /// <summary>The scripts run on this page, in order.</summary>
        public List<string> Executed { get; } = new List<string>();

        /// <summary>
        /// language is ignored and null is always returned. The code is recorded before it runs, so
        /// a script that throws still shows in Executed.
        /// </summary>
        public object execScript(string code, string language)
        {
            lock (_document)
            {
                Executed.Add(code);
                _engine.Execute(code);
            }
            return null;
        }

        /// <summary>
        /// Holds the same document lock as execScript, so calls and scripts run one at a time.
        /// </summary>
        internal JsValue Call(string function, params object[] arguments)
        {
            lock (_document)
                return _engine.Invoke(function, arguments);
        }
    }

    /// <summary>The page's script namespace: the global functions the picker calls late-bound.</summary>
    public class ScriptObject
    {
        readonly Window _window;
        public ScriptObject(Window window) { _window = window; }

        /// <summary>
        /// The function's return value is dropped.
        /// </summary>
        public void detectISBNNodes() => _window.Call("detectISBNNodes");
    }
}
