/*
 * Pastes citation text into a running external LaTeX editor or Word, or hands it to LyX through a
 * pipe client when LyX is chosen and a connection succeeds. Each supported editor has one shared
 * instance, and equality, hashing and ToString all go by EditorType. Insertion either formats
 * knowledge items or BibTeX keys into a string and then calls InsertText. InsertText finds the
 * editor's process through GetRunningLaTeXEditor, puts the text on the clipboard, brings the
 * editor's window to the front and sends Ctrl+V. The process lookup reads the static
 * _preferredLaTeXEditor, so callers set it just before each lookup.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using ZenlaNia.Garvetro.Composition;
using ZenlaNia.Garvetro.Metadata;
using ZenlaNia.Collections;
using ZenlaNia.WordProcessing;

namespace ZenlaNia.Garvetro.Citations
{
    /// <summary>
    /// Instances come only from the private constructor through the static fields below, so each
    /// editor type has one shared object, and GetLaTeXEditor maps any other type value to None.
    /// </summary>
    public class AddressableTextEditor : IEquatable<AddressableTextEditor>
    {
        #region Static fields

        /// <summary>
        /// Set by FindTeXnicCenter when a matching window is seen, and reset before each window
        /// enumeration in GetRunningLaTeXEditor.
        /// </summary>
        private static bool _foundTeXnicCenter = false;
        /// <summary>
        /// Works as a hidden argument to GetRunningLaTeXEditor, which takes no parameters;
        /// InsertText and IsRunning write it before each lookup, and the value is shared by every
        /// caller. The starting value Word hits the default branch of that lookup, which searches
        /// for WinEdt processes.
        /// </summary>
        private static AddressableTextEditorType _preferredLaTeXEditor = AddressableTextEditorType.Word;
        /// <summary>
        /// One instance per editor type; these back the public static properties and the return
        /// values of GetLaTeXEditor.
        /// </summary>
        private static AddressableTextEditor _led = new AddressableTextEditor(AddressableTextEditorType.LEd);
        private static AddressableTextEditor _lyx = new AddressableTextEditor(AddressableTextEditorType.LyX);
        private static AddressableTextEditor _none = new AddressableTextEditor(AddressableTextEditorType.None);

        private static AddressableTextEditor _texMaker = new AddressableTextEditor(AddressableTextEditorType.TeXmaker);

        private static AddressableTextEditor _texnicCenter = new AddressableTextEditor(AddressableTextEditorType.TeXnicCenter);

        private static AddressableTextEditor _teXworks = new AddressableTextEditor(AddressableTextEditorType.TeXworks);
        private static AddressableTextEditor _teXstudio = new AddressableTextEditor(AddressableTextEditorType.TeXstudio);
        private static AddressableTextEditor _winEdt = new AddressableTextEditor(AddressableTextEditorType.WinEdt);

        private static AddressableTextEditor _winShell = new AddressableTextEditor(AddressableTextEditorType.WinShell);
        private static AddressableTextEditor _word = new AddressableTextEditor(AddressableTextEditorType.Word);

        #endregion Static fields

        #region Private fields

        /// <summary>
        /// Written only by FindTeXnicCenter and kept between calls, so GetRunningLaTeXEditor
        /// returns whatever value it holds when no window matches.
        /// </summary>
        private static Process _teXnicCenterProcess;
        /// <summary>
        /// Per-instance caches for the lazily chosen icons; once set, they are never recomputed.
        /// </summary>
        private Bitmap _footnoteIcon;
        private Bitmap _inTextIcon;

        #endregion Private fields

        #region Private constructors

        private AddressableTextEditor(AddressableTextEditorType textEditorType) => EditorType = textEditorType;

        #endregion Private constructors

        #region Public properties

        /// <summary>
        /// On first read, Word gets its own footnote image; every other type reuses its in-text
        /// icon, so both properties give the same bitmap.
        /// </summary>
        public Bitmap FootnoteIcon
        {
            get
            {
                if (_footnoteIcon == null)
                    switch (EditorType)
                    {
                        case AddressableTextEditorType.Word:
                            _footnoteIcon = Garvetro.Properties.Resources.InsertFootnote;
                            break;

                        default:
                            _footnoteIcon = InTextIcon;
                            break;
                    }
                return _footnoteIcon;
            }
        }

        /// <summary>
        /// Lazily picks an image by editor type; None and any value not listed fall to the default
        /// placeholder image, and TeXmaker and TeXstudio share one image.
        /// </summary>
        public Bitmap InTextIcon
        {
            get
            {
                if (_inTextIcon == null)
                    switch (EditorType)
                    {
                        default:
                            _inTextIcon = Garvetro.Properties.Resources.InsertPlaceholder;
                            break;

                        case AddressableTextEditorType.LEd:
                            _inTextIcon = Garvetro.Properties.Resources.LEd;
                            break;

                        case AddressableTextEditorType.LyX:
                            _inTextIcon = Garvetro.Properties.Resources.LyX;
                            break;

                        case AddressableTextEditorType.TeXnicCenter:
                            _inTextIcon = Garvetro.Properties.Resources.TeXCntr;
                            break;

                        case AddressableTextEditorType.TeXmaker:
                        case AddressableTextEditorType.TeXstudio:
                            _inTextIcon = Garvetro.Properties.Resources.TeXMaker;
                            break;

                        case AddressableTextEditorType.TeXworks:
                            _inTextIcon = Garvetro.Properties.Resources.TeXworks;
                            break;

                        case AddressableTextEditorType.WinEdt:
                            _inTextIcon = Garvetro.Properties.Resources.WinEdt;
                            break;

                        case AddressableTextEditorType.WinShell:
                            _inTextIcon = Garvetro.Properties.Resources.WinShell;
                            break;

                        case AddressableTextEditorType.Word:
                            _inTextIcon = Garvetro.Properties.Resources.Word;
                            break;
                    }
                return _inTextIcon;
            }
        }

        public AddressableTextEditorType EditorType { get; private set; }

        #endregion Public properties

        #region Public static properties

        public static AddressableTextEditor LEd => _led;
        public static AddressableTextEditor LyX => _lyx;
        public static AddressableTextEditor None => _none;
        public static AddressableTextEditor TeXMaker => _texMaker;
        public static AddressableTextEditor TeXnicCenter => _texnicCenter;
        public static AddressableTextEditor TeXworks => _teXworks;
        public static AddressableTextEditor TeXstudio => _teXstudio;
        public static AddressableTextEditor WinEdt => _winEdt;
        public static AddressableTextEditor WinShell => _winShell;
        public static AddressableTextEditor Word => _word;
        #endregion Public static properties

        #region Public methods

        /// <summary>
        /// A non-editor or null object becomes null through the as cast, so the typed Equals
        /// returns false.
        /// </summary>
        public override bool Equals(object obj) => Equals(obj as AddressableTextEditor);

        public bool Equals(AddressableTextEditor other)
        {
            if (other == null)
                return false;

            return EditorType == other.EditorType;
        }

        /// <summary>
        /// EnumWindows callback. It only considers visible top-level windows, and it keeps the
        /// first TEXCNTR or TeXnicCenter process whose main window is that window. It returns true so enumeration
        /// continues over all windows.
        /// </summary>
        private static bool FindTeXnicCenter(int hwnd, int lParam)
        {
            // EnumWindows passes each top-level window handle as an int, which is wrapped here so
            // it can be compared with Process.MainWindowHandle.
            IntPtr wnd = new IntPtr(hwnd);

            // Only visible windows with no parent qualify, which keeps hidden and child windows
            // from matching a process's main window.
            if (NativeMethods.IsWindowVisible(wnd) == 1 && NativeMethods.GetParent(wnd) == IntPtr.Zero)
            {
                // After the first match, later windows skip the process scan, so the earliest
                // matching window in enumeration order wins.
                if (_foundTeXnicCenter == false)
                    foreach (var proc in Process.GetProcessesByName("TEXCNTR").Concat(Process.GetProcessesByName("TeXnicCenter")))
                        if (proc.MainWindowHandle == wnd)
                        {
                            _foundTeXnicCenter = true;
                            _teXnicCenterProcess = proc;
                        }
            }
            // Returning true tells EnumWindows to keep going until every top-level window has been
            // visited.
            return true;
        }

        /// <summary>
        /// Maps a type value to its shared instance; a value with no case returns None, not a new
        /// object.
        /// </summary>
        public static AddressableTextEditor GetLaTeXEditor(AddressableTextEditorType textEditorType)
        {
            switch (textEditorType)
            {
                default:
                    return None;

                case AddressableTextEditorType.LEd:
                    return LEd;

                case AddressableTextEditorType.LyX:
                    return LyX;

                case AddressableTextEditorType.TeXmaker:
                    return TeXMaker;

                case AddressableTextEditorType.TeXnicCenter:
                    return TeXnicCenter;

                case AddressableTextEditorType.TeXworks:
                    return TeXworks;

                case AddressableTextEditorType.TeXstudio:
                    return TeXstudio;

                case AddressableTextEditorType.WinEdt:
                    return WinEdt;

                case AddressableTextEditorType.WinShell:
                    return WinShell;

                case AddressableTextEditorType.Word:
                    return Word;
            }
        }

        /// <summary>
        /// Looks up processes by executable name for the editor in _preferredLaTeXEditor, trying
        /// fallback names in order, and returns the first process of the first non-empty list or
        /// null. Any exception is logged as a warning and gives null.
        /// </summary>
        private static Process GetRunningLaTeXEditor()
        {
            try
            {
                Process[] procs;

                switch (_preferredLaTeXEditor)
                {
                    default:
                        procs = Process.GetProcessesByName("WinEdt");
                        break;

                    case AddressableTextEditorType.LEd:
                        procs = Process.GetProcessesByName("LEd");
                        break;

                    case AddressableTextEditorType.TeXmaker:
                    case AddressableTextEditorType.TeXstudio:
                        // Tries texmaker, then texmakerx, then texstudio, stopping at the first
                        // name with a running process; TeXstudio uses the same order.
                        procs = Process.GetProcessesByName("texmaker");
                        if (procs.Length == 0) procs = Process.GetProcessesByName("texmakerx");
                        if (procs.Length == 0) procs = Process.GetProcessesByName("texstudio");
                        break;

                    case AddressableTextEditorType.TeXnicCenter:
                        procs = Process.GetProcessesByName("TEXCNTR");

                        if (procs.Length == 0)
                        {
                            procs = Process.GetProcessesByName("TeXnicCenter");
                        }

                        // With a single TeXnicCenter process, the break below returns procs[0];
                        // with two or more, the process is chosen by matching a visible top-level
                        // window instead.
                        if (procs.Length > 1)
                        {
                            _foundTeXnicCenter = false;

                            CallBack complete = new CallBack(FindTeXnicCenter);
                            // EnumWindows runs the callback for every top-level window before it
                            // returns, so the flag is already final when the loop below starts.
                            NativeMethods.EnumWindows(complete, IntPtr.Zero);

                            // If no window matched, the loop sleeps up to 10 times 100 ms, about
                            // one second, then sets the flag to end the loop; a match found during
                            // enumeration skips it entirely.
                            var retries = 10;
                            while (_foundTeXnicCenter == false)
                            {
                                Thread.Sleep(100);
                                retries--;
                                if (retries == 0)
                                {
                                    _foundTeXnicCenter = true;
                                }
                            }
                            return _teXnicCenterProcess;
                        }

                        break;

                    case AddressableTextEditorType.TeXworks:
                        procs = Process.GetProcessesByName("TeXworks");
                        if (procs.Length == 0)
                        {
                            procs = Process.GetProcessesByName("miktex-texworks");
                        }
                        break;

                    case AddressableTextEditorType.WinShell:
                        procs = Process.GetProcessesByName("WinShell");
                        break;

                    case AddressableTextEditorType.LyX:
                        // Tried in order lyxc, then lyx, then LyX2.3, the first non-empty result
                        // winning.
                        procs = Process.GetProcessesByName("lyxc"); // lyx.exe is a console application that has another idea of the terminal...
                        if (procs.Length == 0)
                        {
                            procs = Process.GetProcessesByName("lyx");
                        }
                        if (procs.Length == 0)
                        {
                            procs = Process.GetProcessesByName("LyX2.3");
                        }
                        break;
                }
                // When several processes share a name, the first one in the array
                // Process.GetProcessesByName returned is used.
                return (procs.Length > 0) ? procs[0] : null;
            }
            catch (Exception ex)
            {
                ApplicationInsights.Telemetry.Warning(ex);
            }

            return null;
        }

        /// <summary>
        /// Hashes the same value Equals compares, so equal editors give equal hash codes.
        /// </summary>
        public override int GetHashCode() => EditorType.GetHashCode();

        /// <summary>
        /// Does nothing for a null or empty list. Otherwise it composes the items into
        /// LaTeX-formatted plain text and inserts it into this instance's editor type through
        /// InsertText.
        /// </summary>
        public void InsertKnowledgeItems(object textEditorInstance, IEnumerable<KnowledgeItem> knowledgeItems, KnowledgeItemComposition knowledgeItemComposition = null)
        {
            if (knowledgeItems == null || knowledgeItems.Any() == false)
                return;

            // With no composition given, a default one uses full format with in-text citations and
            // hides the core statement row.
            if (knowledgeItemComposition == null)
            {
                knowledgeItemComposition = new KnowledgeItemComposition();
                knowledgeItemComposition.ReferenceHandling = KnowledgeItemCompositionReferenceHandling.FullFormatWithInTextCitations;
                knowledgeItemComposition.Rows[KnowledgeItemPropertyDescriptor.CoreStatement].Visible = false;
            }

            var composer = new KnowledgeItemCollectionComposer(knowledgeItems);
            composer.KnowledgeItemComposition = knowledgeItemComposition;
            composer.FormatTextAsLaTeX = true;

            string quotation = composer.Compose(TextFormat.Text);

            InsertText(quotation, EditorType);
        }

        public static void InsertPlaceholder(string bibTeXKey, bool asFootnote, AddressableTextEditorType preferredLaTeXEditor)
        {
            // The LyX pipe is used only when LyX is preferred and TryConnect succeeds; otherwise
            // the text path below is used, even for LyX.
            if (preferredLaTeXEditor == AddressableTextEditorType.LyX && LyXPipeClient.TryConnect())
            {
                // Pulls the key out of a one-character prefix plus cite form: "\cite{smith2020}"
                // yields "smith2020". "\parencite{smith2020}" has more than one character before
                // "cite", so it does not match, gives an empty key, and falls through to plain
                // text insertion.
                string key = Regex.Match(bibTeXKey, @"^.cite\{(?<BIBKEY>.+?)\}$", RegexOptions.IgnoreCase | RegexOptions.Multiline).Groups["BIBKEY"].Value;

                if (!string.IsNullOrEmpty(key))
                {
                    LyXPipeClient.InsertPlaceholder(key, asFootnote);
                    return;
                }
            }

            // Wraps the whole command, so "\cite{a}" becomes "\footnote{\cite{a}}" before it is
            // pasted.
            if (asFootnote) bibTeXKey = @"\footnote{" + bibTeXKey + "}";

            InsertText(bibTeXKey, preferredLaTeXEditor);
        }

        /// <summary>
        /// Builds one comma-separated key list from the references, formats it with the active cite
        /// command, and inserts it through InsertPlaceholder using this instance's editor type.
        /// </summary>
        public void InsertPlaceholders(object textEditorInstance, IList<Reference> references, IList<string> overridingPlaceholders, bool asFootnote = false)
        {
            if (references == null || references.Any() == false)
                return;

            var command = new StringBuilder();

            // References with a null or empty BibTeXKey are skipped; keys "a", "" and "b" give
            // "a,b," here, and the trailing comma is removed below, leaving "a,b".
            foreach (var reference in references)
            {
                if (string.IsNullOrEmpty(reference.BibTeXKey))
                {
                    continue;
                }
                else
                    command.Append(reference.BibTeXKey + ",");
            }

            if (command.Length != 0)
                command.Remove(command.Length - 1, 1);

            var placeholder = command.ToString();

            // An override is used only when exactly one overriding placeholder is given; zero or
            // several give an empty string.
            var overridePlaceholder = (overridingPlaceholders != null && overridingPlaceholders.Count == 1) ? overridingPlaceholders[0] : String.Empty;
            // The cite command comes from the first reference's project settings, even when other
            // references belong elsewhere.
            var citeCommand = (CiteCommand)references[0].Project.Engine.Settings.BibTeXCitationKey.LaTeXCiteCommands.ActiveTeXCommand;

            placeholder = citeCommand.Format(placeholder, overridePlaceholder);

            InsertPlaceholder(placeholder, asFootnote, EditorType);
        }

        public static void InsertText(string text, AddressableTextEditorType preferredLaTeXEditor)
        {
            // A null or empty string returns before anything is touched, including the shared
            // _preferredLaTeXEditor.
            if (string.IsNullOrEmpty(text))
                return;

            try
            {
                if (preferredLaTeXEditor == AddressableTextEditorType.LyX && LyXPipeClient.TryConnect())
                {
                    LyXPipeClient.InsertText(text);
                }
                else
                {
                    // Must be set before GetRunningLaTeXEditor, which reads this field to decide
                    // which process names to search.
                    _preferredLaTeXEditor = preferredLaTeXEditor;
                    var process = GetRunningLaTeXEditor();

                    if (process != null)
                    {
                        // Text goes through the clipboard and a simulated paste; SetDataObject
                        // with copy false retries up to 10 times, 50 ms apart, if the clipboard is
                        // busy.
                        var data = new DataObject(DataFormats.Text, text);

                        // Win7 bug possible
                        Clipboard.SetDataObject(data, false, 10, 50);

                        IntPtr wnd = process.MainWindowHandle;

                        // A process with no main window returns here, and the text placed on the
                        // clipboard stays there without being pasted.
                        if (wnd == IntPtr.Zero)
                        {
                            return;
                        }

                        NativeMethods.ActivateProcessByHandle(wnd);
                        // The pause gives the window time to take the foreground before keys are
                        // sent.
                        Thread.Sleep(100);

                        // Activate twice for some apps, e.g. TeXworks, despite ModifierKeys
                        if (Control.ModifierKeys.HasFlag(Keys.Shift))
                        {
                            NativeMethods.ActivateProcessByHandle(wnd);
                            Thread.Sleep(300);
                        }

                        // LyX reached by keystrokes, not through the pipe, gets a longer sequence:
                        // activate, wait, Ctrl+L, wait, activate again, Ctrl+V, then Escape.
                        if (preferredLaTeXEditor == AddressableTextEditorType.LyX)
                        {
                            NativeMethods.ActivateProcessByHandle(wnd);
                            Thread.Sleep(400);
                            SendKeys.SendWait("^l"); // deselect clipboard mark for some versions of LyX
                            Thread.Sleep(400);
                            NativeMethods.ActivateProcessByHandle(wnd);
                            SendKeys.SendWait("^v");
                            SendKeys.SendWait("{ESCAPE}"); //LyX doesn't accept IntPtrs for window activation, so we get back the focus ourselves
                        }
                        else
                        {
                            SendKeys.SendWait("^v"); //Just simulate Ctrl+V
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures from clipboard, window activation or SendKeys are logged as warnings
                // and never passed to the caller.
                ApplicationInsights.Telemetry.Warning(ex);
            }
        }

        public static bool IsRunning(AddressableTextEditorType preferredLaTeXEditor)
        {
            // Sets the shared preferred editor as a side effect, so a later lookup without an
            // argument sees this value.
            _preferredLaTeXEditor = preferredLaTeXEditor;
            return GetRunningLaTeXEditor() != null;
        }
        public override string ToString() => EditorType.ToString();

        #endregion Public methods

        #region Operators

        /// <summary>
        /// Casting to object compares references to null without calling this operator again; two
        /// nulls are equal, and a single null is not.
        /// </summary>
        public static bool operator ==(AddressableTextEditor x, AddressableTextEditor y)
        {
            if ((object)x == null && (object)y == null)
                return true;
            else if ((object)x == null || (object)y == null)
                return false;

            return x.EditorType == y.EditorType;
        }

        /// <summary>
        /// Returns the opposite of the == operator in every case, including the null checks.
        /// </summary>
        public static bool operator !=(AddressableTextEditor x, AddressableTextEditor y)
        {
            if ((object)x == null && (object)y == null)
                return false;
            else if ((object)x == null || (object)y == null)
                return true;

            return !(x.EditorType == y.EditorType);
        }

        #endregion Operators
    }
}
