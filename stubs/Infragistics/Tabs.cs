// Stand-in for Infragistics.Win.UltraWinTabControl (the commercial tab control), written from the calls
// that part 001 makes. The tab headers are a ToolStrip of buttons (hidden in the wizard style); the page
// of the selected tab fills the rest, and the controls of the shared page move onto the selected page.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTabs;

namespace Infragistics.Win.UltraWinTabControl
{
    public enum UltraTabControlStyle { Default, Wizard }

    public delegate void SelectedTabChangingEventHandler(object sender, SelectedTabChangingEventArgs e);
    public delegate void SelectedTabChangedEventHandler(object sender, SelectedTabChangedEventArgs e);

    public class SelectedTabChangingEventArgs : CancelEventArgs
    {
        public SelectedTabChangingEventArgs(UltraTab tab) { Tab = tab; }
        public UltraTab Tab { get; }
    }

    public class SelectedTabChangedEventArgs : EventArgs
    {
        public SelectedTabChangedEventArgs(UltraTab previousSelectedTab, UltraTab tab) { PreviousSelectedTab = previousSelectedTab; Tab = tab; }
        public UltraTab PreviousSelectedTab { get; }
        public UltraTab Tab { get; }
    }

    /// <summary>The page (a panel) that holds the controls of one tab.</summary>
    public class UltraTabPageControl : Panel
    {
        public UltraTab Tab { get; internal set; }
    }

    /// <summary>A page whose controls are shown on every tab.</summary>
    public class UltraTabSharedControlsPage : Panel { }

    public class UltraTab
    {
        public UltraTab() { }
        private string _text;
        private UltraTabPageControl _page;
        public string Key { get; set; }
        public string Text { get { return _text; } set { _text = value; if (Button != null) Button.Text = value; } }
        internal UltraTabControl TabControl { get; set; }
        public UltraTabPageControl TabPage { get { return _page; } set { _page = value; if (value != null) value.Tab = this; } }
        internal ToolStripButton Button;
    }

    public class UltraTabsCollection : KeyedList<UltraTab>
    {
        internal UltraTabsCollection(UltraTabControl owner) : base(t => t.Key) { _owner = owner; }
        private readonly UltraTabControl _owner;
        internal void Add(UltraTab tab) { List.Add(tab); tab.TabControl = _owner; _owner.OnTabAdded(tab); }
        public void AddRange(UltraTab[] tabs) { foreach (var t in tabs) Add(t); }
    }

    public class UltraTabControl : Control, ISupportInitialize
    {
        public UltraTabControl()
        {
            Tabs = new UltraTabsCollection(this);
            _header = new ToolStrip { GripStyle = ToolStripGripStyle.Hidden, Dock = DockStyle.Top, RenderMode = ToolStripRenderMode.System, CanOverflow = false };
            Controls.Add(_header);
        }
        private readonly ToolStrip _header;
        private UltraTab _selected;
        private UltraTabControlStyle _style;
        private TabOrientation _orientation;
        private bool _initializing;
        private bool _quiet; // the first tab was selected while initializing, without events

        public UltraTabsCollection Tabs { get; }
        public UltraTabSharedControlsPage SharedControlsPage { get; set; }
        public UltraTabControlStyle Style { get { return _style; } set { _style = value; Arrange(); } }
        public TabOrientation TabOrientation { get { return _orientation; } set { _orientation = value; Arrange(); } }
        public event SelectedTabChangingEventHandler SelectedTabChanging;
        public event SelectedTabChangedEventHandler SelectedTabChanged;

        void ISupportInitialize.BeginInit() { _initializing = true; }
        void ISupportInitialize.EndInit()
        {
            _initializing = false;
            if (_selected == null && Tabs.Count > 0) { _selected = Tabs[0]; _quiet = true; } // the first tab, without events while initializing
            Arrange();
        }

        /// <summary>The tab whose page is shown; changing it raises SelectedTabChanging (which may cancel) and SelectedTabChanged.</summary>
        public UltraTab SelectedTab
        {
            get { return _selected; }
            set
            {
                if (value == _selected) return;
                _quiet = false;
                if (!_initializing && value != null && SelectedTabChanging != null)
                {
                    var args = new SelectedTabChangingEventArgs(value);
                    SelectedTabChanging(this, args);
                    if (args.Cancel) { Arrange(); return; }
                }
                var previous = _selected;
                _selected = value;
                Arrange();
                if (!_initializing) SelectedTabChanged?.Invoke(this, new SelectedTabChangedEventArgs(previous, value));
            }
        }

        // The first tab's events come once the control is created, when the form's handlers (title, help) can act on them.
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            if (!_quiet) return;
            _quiet = false;
            SelectedTabChanging?.Invoke(this, new SelectedTabChangingEventArgs(_selected));
            SelectedTabChanged?.Invoke(this, new SelectedTabChangedEventArgs(null, _selected));
        }

        internal void OnTabAdded(UltraTab tab)
        {
            var button = new ToolStripButton(tab.Text ?? tab.Key) { Tag = tab };
            button.Click += (s, e) => SelectedTab = tab;
            tab.Button = button;
            _header.Items.Add(button);
            if (tab.TabPage != null && tab.TabPage.Parent != this) Controls.Add(tab.TabPage);
            if (_selected == null && !_initializing) SelectedTab = tab;
            else Arrange();
        }

        /// <summary>Shows the selected page, hides the others and moves the shared controls onto the shown page.</summary>
        internal void Arrange()
        {
            _header.Visible = _style != UltraTabControlStyle.Wizard;
            _header.Dock = _orientation == TabOrientation.BottomLeft ? DockStyle.Bottom : DockStyle.Top;
            foreach (var tab in Tabs)
            {
                tab.Button.Checked = tab == _selected;
                var page = tab.TabPage;
                if (page == null) continue;
                if (page.Parent != this) Controls.Add(page);
                page.Dock = DockStyle.Fill;
                page.Visible = tab == _selected;
            }
            if (SharedControlsPage != null)
            {
                SharedControlsPage.Visible = false;
                foreach (var c in SharedControlsPage.Controls.Cast<Control>().ToList()) if (!_shared.Contains(c)) _shared.Add(c);
                var target = _selected?.TabPage;
                if (target != null) foreach (var c in _shared) if (c.Parent != target) target.Controls.Add(c);
            }
            _header.SendToBack();
            foreach (var tab in Tabs) if (tab == _selected) tab.TabPage?.BringToFront();
        }

        private readonly List<Control> _shared = new List<Control>();
    }
}
