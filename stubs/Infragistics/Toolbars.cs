// Stand-in for Infragistics.Win.UltraWinToolbars (the commercial toolbars manager), written from the
// calls that part 001 makes. Tools are kept by key in the manager; toolbars become ToolStrips (the main
// menu bar a MenuStrip) inside the dock areas, popup menus become drop-downs and context menus.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinToolbars
{
    public enum ToolDisplayStyle { Default, ImageAndText, ImageOnlyOnToolbars, TextOnlyAlways }
    public enum StateButtonMenuDisplayStyle { Default, DisplayCheckmark, DisplayToolImage }
    public enum DockedPosition { Top, Bottom, Left, Right, Floating }
    public enum DropDownArrowStyle { Default, None, Standard, Segmented }

    public delegate void ToolClickEventHandler(object sender, ToolClickEventArgs e);
    public delegate void BeforeToolDropdownEventHandler(object sender, BeforeToolDropdownEventArgs e);

    public class ToolClickEventArgs : EventArgs
    {
        public ToolClickEventArgs(ToolBase tool, ListToolItem listToolItem) { Tool = tool; ListToolItem = listToolItem; }
        public ToolBase Tool { get; }
        /// <summary>The clicked item when the tool is a list tool, else null.</summary>
        public ListToolItem ListToolItem { get; }
    }

    public class BeforeToolDropdownEventArgs : CancelEventArgs
    {
        public BeforeToolDropdownEventArgs(ToolBase tool) { Tool = tool; }
        public ToolBase Tool { get; }
    }

    /// <summary>Holder of a tool's small-image appearance.</summary>
    public class AppearancesSmall
    {
        private Appearance _appearance;
        internal Action Changed;
        public Appearance Appearance { get { return _appearance; } set { _appearance = value; Changed?.Invoke(); } }
    }

    /// <summary>Properties that all instances of one tool key share. Values set on an instance before it is
    /// joined to the manager's tool of the same key are carried over when they are joined.</summary>
    public class SharedProps
    {
        internal SharedProps() { AppearancesSmall = new AppearancesSmall { Changed = () => { _imageSet = true; Notify(); } }; }
        private bool? _visible, _enabled, _checked;
        private string _caption;
        private Shortcut? _shortcut;
        private ToolDisplayStyle? _displayStyle;
        private bool _imageSet;
        internal event Action Changed;

        public bool Visible { get { return _visible ?? true; } set { _visible = value; Notify(); } }
        public bool Enabled { get { return _enabled ?? true; } set { _enabled = value; Notify(); } }
        public string Caption { get { return _caption ?? string.Empty; } set { _caption = value; Notify(); } }
        public Shortcut Shortcut { get { return _shortcut ?? Shortcut.None; } set { _shortcut = value; Notify(); } }
        public ToolDisplayStyle DisplayStyle { get { return _displayStyle ?? ToolDisplayStyle.Default; } set { _displayStyle = value; Notify(); } }
        public AppearancesSmall AppearancesSmall { get; }
        internal bool Checked { get { return _checked ?? false; } set { _checked = value; } }

        internal void Notify() { Changed?.Invoke(); }

        /// <summary>Takes over what was set on the other object.</summary>
        internal void MergeFrom(SharedProps other)
        {
            if (other == this) return;
            if (other._visible.HasValue) _visible = other._visible;
            if (other._enabled.HasValue) _enabled = other._enabled;
            if (other._checked.HasValue) _checked = other._checked;
            if (other._caption != null) _caption = other._caption;
            if (other._shortcut.HasValue) _shortcut = other._shortcut;
            if (other._displayStyle.HasValue) _displayStyle = other._displayStyle;
            if (other._imageSet) { _imageSet = true; AppearancesSmall.Appearance = other.AppearancesSmall.Appearance; }
        }
    }

    /// <summary>Properties of one placement of a tool on a toolbar or in a menu.</summary>
    public class InstanceProps
    {
        public bool IsFirstInGroup { get; set; }
        /// <summary>A caption for this placement only; null uses the shared caption.</summary>
        public string Caption { get; set; }
    }

    /// <summary>A tool, keyed by name. The one in the manager's Tools is the root; tools placed on toolbars
    /// and in menus are instances that share the root's properties.</summary>
    public abstract class ToolBase
    {
        protected ToolBase(string key)
        {
            Key = key;
            _shared = new SharedProps();
            InstanceProps = new InstanceProps();
        }
        private SharedProps _shared;
        public string Key { get; }
        public SharedProps SharedProps { get { return _shared; } }
        public SharedProps SharedPropsInternal { get { return _shared; } }
        public InstanceProps InstanceProps { get; }
        internal UltraToolbarsManager ToolbarsManager { get; set; }

        /// <summary>The manager's root tool of this key, or this tool when it has none.</summary>
        internal ToolBase Root
        {
            get
            {
                var m = ToolbarsManager;
                ToolBase root;
                return m != null && m.Tools.TryGet(Key, out root) ? root : this;
            }
        }

        /// <summary>Joins this tool to the manager; an instance then shares the root tool's properties.</summary>
        internal virtual void Attach(UltraToolbarsManager manager)
        {
            ToolbarsManager = manager;
            manager.Known(this);
            var root = Root;
            if (root != this)
            {
                root._shared.MergeFrom(_shared);
                _shared = root._shared;
            }
            else if (!_hooked)
            {
                _hooked = true;
                _shared.Changed += () => manager.OnToolChanged(this);
            }
        }
        private bool _hooked;

        internal string DisplayCaption { get { return InstanceProps.Caption ?? Root.SharedProps.Caption; } }
    }

    public class ButtonTool : ToolBase
    {
        public ButtonTool(string key) : base(key) { }
    }

    public class LabelTool : ToolBase
    {
        public LabelTool(string key) : base(key) { }
    }

    public class StateButtonTool : ToolBase
    {
        public StateButtonTool(string key) : base(key) { }
        public StateButtonTool(string key, string optionSetKey) : base(key) { OptionSetKey = optionSetKey; }
        public string OptionSetKey { get; set; }
        public StateButtonMenuDisplayStyle MenuDisplayStyle { get; set; }

        /// <summary>Setting a new value raises the manager's ToolClick (when its events are on) and
        /// unchecks the other tools of the same option set.</summary>
        public bool Checked
        {
            get { return SharedProps.Checked; }
            set
            {
                if (SharedProps.Checked == value) return;
                var m = ToolbarsManager;
                OptionSet set = null;
                if (m != null && !string.IsNullOrEmpty(OptionSetKey)) m.OptionSets.TryGet(OptionSetKey, out set);
                if (!value && set != null && !set.AllowAllUp) return;
                SharedProps.Checked = value;
                if (value && m != null && !string.IsNullOrEmpty(OptionSetKey))
                {
                    foreach (var other in m.Tools.OfType<StateButtonTool>())
                        if (other != Root && other.OptionSetKey == OptionSetKey && other.Checked) { other.SharedProps.Checked = false; other.SharedProps.Notify(); }
                }
                SharedProps.Notify();
                m?.RaiseToolClick(Root, null);
            }
        }
    }

    public class PopupMenuTool : ToolBase
    {
        public PopupMenuTool(string key) : base(key) { Tools = new ToolsCollection(null, this); }
        /// <summary>The tools of the menu (those of the root popup are shown).</summary>
        public ToolsCollection Tools { get; }
        public DropDownArrowStyle DropDownArrowStyle { get; set; }

        internal override void Attach(UltraToolbarsManager manager)
        {
            base.Attach(manager);
            foreach (ToolBase t in Tools) t.Attach(manager);
        }
    }

    public class ListToolItem
    {
        public ListToolItem(string key, string text) { Key = key; Text = text; }
        public string Key { get; }
        public string Text { get; set; }
        public object Tag { get; set; }
        public bool IsFirstInGroup { get; set; }
        public bool Checked { get; set; }
    }

    public class ListToolItemsCollection : KeyedList<ListToolItem>
    {
        internal ListToolItemsCollection(ListTool owner) : base(i => i.Key) { _owner = owner; }
        private readonly ListTool _owner;
        public ListToolItem Add(string key, string text) { return Add(key, text, false); }
        public ListToolItem Add(string key, string text, bool isChecked)
        {
            var item = new ListToolItem(key, text) { Checked = isChecked };
            List.Add(item);
            _owner.SharedProps.Notify();
            return item;
        }
        public void Clear() { List.Clear(); _owner.SelectedItemIndex = -1; _owner.SharedProps.Notify(); }
    }

    /// <summary>A list of items shown in place in a menu; clicking one raises ToolClick with that item.</summary>
    public class ListTool : ToolBase
    {
        public ListTool(string key) : base(key) { ListToolItems = new ListToolItemsCollection(this); }
        public ListToolItemsCollection ListToolItems { get; }
        /// <summary>
        /// Stored only, so every item of the list is always shown here; in Infragistics this is the
        /// caption of the item that gives access to items beyond the displayed maximum.
        /// </summary>
        public string MoreItemsText { get; set; }
        private int _selectedItemIndex = -1;
        public int SelectedItemIndex
        {
            get { return ((ListTool)Root)._selectedItemIndex; }
            set { ((ListTool)Root)._selectedItemIndex = value; }
        }
    }

    public class OptionSet
    {
        public OptionSet(string key) { Key = key; AllowAllUp = true; }
        public string Key { get; }
        public bool AllowAllUp { get; set; }
    }

    /// <summary>A keyed collection (tools, toolbars, option sets).</summary>
    public class KeyedItemsCollection<T> : KeyedList<T> where T : class
    {
        internal KeyedItemsCollection(Func<T, string> key) : base(key) { _key = key; }
        private readonly Func<T, string> _key;
        private readonly Dictionary<string, T> _index = new Dictionary<string, T>(StringComparer.Ordinal);
        internal Action<T> Added;
        public new T this[string key]
        {
            get
            {
                T item;
                if (!TryGet(key, out item)) throw new KeyNotFoundException("Key not found: " + key);
                return item;
            }
        }
        internal bool TryGet(string key, out T item)
        {
            if (key != null && _index.TryGetValue(key, out item)) return true;
            item = default(T);
            return false;
        }
        public int Add(T item)
        {
            List.Add(item);
            var key = _key(item);
            if (key != null && !_index.ContainsKey(key)) _index[key] = item;
            Added?.Invoke(item);
            return List.Count - 1;
        }
        public void AddRange(IEnumerable items) { foreach (T item in items) Add(item); }
    }

    public class ToolsCollection : KeyedItemsCollection<ToolBase>
    {
        internal ToolsCollection(UltraToolbarsManager manager, ToolBase owner) : base(t => t.Key)
        {
            Added = t =>
            {
                var m = manager ?? owner?.ToolbarsManager;
                if (m != null) t.Attach(m);
                m?.Invalidate();
            };
        }
    }

    public class OptionSetsCollection : KeyedItemsCollection<OptionSet>
    {
        internal OptionSetsCollection() : base(o => o.Key) { }
    }

    public class ToolbarsCollection : KeyedItemsCollection<UltraToolbar>
    {
        internal ToolbarsCollection(UltraToolbarsManager manager) : base(t => t.Key) { Added = t => t.Attach(manager); }
    }

    public class ToolbarSettings
    {
        /// <summary>
        /// Stored only, since nothing here reads it; in Infragistics it stretches the toolbar
        /// across its whole row.
        /// </summary>
        public DefaultableBoolean FillEntireRow { get; set; }
    }

    public class UltraToolbar
    {
        public UltraToolbar(string key)
        {
            Key = key;
            Text = key;
            NonInheritedTools = new ToolsCollection(null, null);
            Settings = new ToolbarSettings();
            ShowInToolbarList = true;
            _visible = true;
        }
        public string Key { get; }
        public string Text { get; set; }
        public bool IsMainMenuBar { get; set; }
        public bool ShowInToolbarList { get; set; }
        public ToolbarSettings Settings { get; }
        public ToolsCollection NonInheritedTools { get; }
        private int _row, _column;
        private bool _visible;
        private DockedPosition _position;
        public int DockedRow { get { return _row; } set { _row = value; Manager?.Invalidate(); } }
        public int DockedColumn { get { return _column; } set { _column = value; Manager?.Invalidate(); } }
        public DockedPosition DockedPosition { get { return _position; } set { _position = value; Manager?.Invalidate(); } }
        public bool Visible { get { return _visible; } set { _visible = value; Manager?.Invalidate(); } }
        internal UltraToolbarsManager Manager { get; private set; }

        internal void Attach(UltraToolbarsManager manager)
        {
            Manager = manager;
            NonInheritedTools.Added = t => { t.Attach(manager); manager.Invalidate(); };
            foreach (var t in NonInheritedTools) t.Attach(manager);
            manager.Invalidate();
        }
    }

    public class MenuSettings
    {
        public Appearance IconAreaAppearance { get; set; }
    }

    public class ToolbarsEventManager
    {
        public bool AllEventsEnabled { get; set; } = true;
    }

    /// <summary>A docking area (a strip along one side of the container) that holds the toolbars docked there.</summary>
    public class UltraToolbarsDockArea : Panel
    {
        public UltraToolbarsDockArea()
        {
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Dock = DockStyle.Top;
        }
        private DockedPosition _position;
        private UltraToolbarsManager _manager;
        public DockedPosition DockedPosition
        {
            get { return _position; }
            set
            {
                _position = value;
                // Floating docks at the top here, the same as Top, while Infragistics shows a
                // floating toolbar in a window of its own.
                Dock = value == DockedPosition.Bottom ? DockStyle.Bottom : value == DockedPosition.Left ? DockStyle.Left : value == DockedPosition.Right ? DockStyle.Right : DockStyle.Top;
                _manager?.Invalidate();
            }
        }
        public UltraToolbarsManager ToolbarsManager
        {
            get { return _manager; }
            set { _manager = value; value?.Register(this); }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            _manager?.HookForm(FindForm());
            _manager?.Build();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (!(_manager?.Filter(new UltraToolbarsDockAreaUIElement(this, ClientRectangle), e.Graphics, DrawPhase.BeforeDrawBorders) ?? false))
                base.OnPaint(e);
        }
    }

    public class UltraToolbarsDockAreaUIElement : UIElement
    {
        internal UltraToolbarsDockAreaUIElement(UltraToolbarsDockArea area, Rectangle rect) : base(area, rect) { }
    }
    public class ToolbarUIElement : UIElement
    {
        internal ToolbarUIElement(UltraToolbar toolbar, Rectangle rect) : base(toolbar, rect) { }
    }
    public class ButtonToolUIElement : UIElement
    {
        internal ButtonToolUIElement(ToolBase tool, Rectangle rect) : base(tool, rect) { }
    }
    public class PopupToolUIElement : UIElement
    {
        internal PopupToolUIElement(ToolBase tool, Rectangle rect) : base(tool, rect) { }
    }

    /// <summary>The toolbars manager: owns the tools, toolbars and option sets, shows them through its dock
    /// areas and raises ToolClick when a tool is clicked or its shortcut pressed.</summary>
    public class UltraToolbarsManager : Component, ISupportInitialize
    {
        public UltraToolbarsManager()
        {
            Tools = new ToolsCollection(this, null);
            Tools.Added = root =>
            {
                root.Attach(this);
                // Instances placed before their root tool existed now share its properties.
                foreach (var t in _known.Where(k => k != root && k.Key == root.Key).ToList()) t.Attach(this);
                Invalidate();
            };
            Toolbars = new ToolbarsCollection(this);
        }
        private readonly List<ToolBase> _known = new List<ToolBase>();
        internal void Known(ToolBase tool) { if (!_known.Contains(tool)) _known.Add(tool); }
        public UltraToolbarsManager(IContainer container) : this() { container?.Add(this); }

        public ToolsCollection Tools { get; }
        public ToolbarsCollection Toolbars { get; }
        public OptionSetsCollection OptionSets { get; } = new OptionSetsCollection();
        public ToolbarsEventManager EventManager { get; } = new ToolbarsEventManager();
        public MenuSettings MenuSettings { get; } = new MenuSettings();
        public int DesignerFlags { get; set; }
        /// <summary>
        /// Stored only, and menus here always show all their tools; in Infragistics it is the delay
        /// before a personalized menu expands to its full set of tools.
        /// </summary>
        public int ShowFullMenusDelay { get; set; }
        public Type DockWithinContainerBaseType { get; set; }
        /// <summary>Lets a caller paint over buttons, popup tools, toolbars and dock areas.</summary>
        public IUIElementDrawFilter DrawFilter { get; set; }

        public event ToolClickEventHandler ToolClick;
        public event BeforeToolDropdownEventHandler BeforeToolDropdown;

        private readonly List<UltraToolbarsDockArea> _areas = new List<UltraToolbarsDockArea>();
        private readonly HashSet<Control> _hooked = new HashSet<Control>();
        private Control _container;
        private bool _visible = true, _enabled = true, _initializing, _dirty = true;
        private int _updating;

        /// <summary>The control whose dock areas show the toolbars; missing dock areas are created in it.</summary>
        public Control DockWithinContainer
        {
            get { return _container; }
            set
            {
                _container = value;
                if (value != null && _hooked.Add(value)) value.HandleCreated += (s, e) => { HookForm(value.FindForm()); Build(); };
                Invalidate();
            }
        }
        public bool Visible { get { return _visible; } set { _visible = value; Invalidate(); } }
        public bool Enabled { get { return _enabled; } set { _enabled = value; Invalidate(); } }
        public bool IsUpdating { get { return _updating > 0; } }
        public void BeginUpdate() { _updating++; }
        public void EndUpdate() { if (_updating > 0 && --_updating == 0 && _dirty) Build(); }

        void ISupportInitialize.BeginInit() { _initializing = true; }
        void ISupportInitialize.EndInit()
        {
            _initializing = false;
            foreach (var t in Tools.ToList()) t.Attach(this);
            foreach (var tb in Toolbars) tb.Attach(this);
            Invalidate();
        }

        internal void Register(UltraToolbarsDockArea area) { if (!_areas.Contains(area)) _areas.Add(area); Invalidate(); }

        internal void Invalidate()
        {
            _dirty = true;
            if (!_initializing && _updating == 0) Build();
        }

        internal void OnToolChanged(ToolBase root)
        {
            if (_initializing || _updating > 0) { _dirty = true; return; }
            // A list tool's items are made each time its menu opens (often refilled in BeforeToolDropdown), so no bar is rebuilt for them.
            List<ToolStripItem> items;
            if (_byRoot.TryGetValue(root, out items))
                foreach (var item in items.ToList()) Update(item, _items[item]);
        }

        internal void RaiseToolClick(ToolBase tool, ListToolItem item)
        {
            if (_initializing || !EventManager.AllEventsEnabled) return;
            ToolClick?.Invoke(this, new ToolClickEventArgs(tool, item));
        }

        /// <summary>Shows the popup menu of the key at the mouse position.</summary>
        public void ShowPopup(string key)
        {
            var menu = CreateContextMenu(key);
            if (menu != null) menu.Show(Cursor.Position);
        }

        /// <summary>Gives the control the popup menu of the key as its context menu (null removes it).</summary>
        public void SetContextMenuUltra(Control control, string key)
        {
            control.ContextMenuStrip = string.IsNullOrEmpty(key) ? null : CreateContextMenu(key);
        }

        private readonly Dictionary<string, ContextMenuStrip> _menus = new Dictionary<string, ContextMenuStrip>();

        /// <summary>The context menu of a popup tool; its items are made afresh each time it opens.</summary>
        private ContextMenuStrip CreateContextMenu(string key)
        {
            ToolBase tool;
            if (!Tools.TryGet(key, out tool) || !(tool is PopupMenuTool)) return null;
            ContextMenuStrip menu;
            if (_menus.TryGetValue(key, out menu)) return menu;
            _menus[key] = menu = new ContextMenuStrip();
            menu.Opening += (s, e) =>
            {
                var args = new BeforeToolDropdownEventArgs(tool);
                if (EventManager.AllEventsEnabled) BeforeToolDropdown?.Invoke(this, args);
                if (args.Cancel) { e.Cancel = true; return; }
                ClearItems(menu.Items);
                AddItems(menu.Items, ((PopupMenuTool)tool).Tools, true, false);
                e.Cancel = menu.Items.Count == 0;
            };
            return menu;
        }

        #region Shortcuts

        private Form _form;
        internal void HookForm(Form form)
        {
            if (form == null || form == _form) return;
            _form = form;
            form.KeyPreview = true;
            form.KeyDown += (s, e) =>
            {
                // A manager on a user control (e.g. the preview pane's single-letter tools) takes the keys only while the focus is in it.
                if (!_enabled || e.KeyData == Keys.None || (_container != null && !(_container is Form) && !_container.ContainsFocus)) return;
                var tool = Tools.FirstOrDefault(t => t.SharedProps.Shortcut != Shortcut.None && (Keys)t.SharedProps.Shortcut == e.KeyData && t.SharedProps.Enabled && t.SharedProps.Visible);
                if (tool == null) return;
                e.Handled = e.SuppressKeyPress = true;
                Click(tool, null);
            };
        }

        #endregion

        #region Building the strips

        private readonly Dictionary<ToolStripItem, ToolBase> _items = new Dictionary<ToolStripItem, ToolBase>();
        private readonly Dictionary<ToolBase, List<ToolStripItem>> _byRoot = new Dictionary<ToolBase, List<ToolStripItem>>();
        private readonly Dictionary<UltraToolbar, ToolStrip> _strips = new Dictionary<UltraToolbar, ToolStrip>();

        /// <summary>(Re)builds the ToolStrips of all toolbars inside their dock areas.</summary>
        internal void Build()
        {
            if (_initializing || _updating > 0 || _building) { _dirty = true; return; }
            _building = true;
            try { BuildStrips(); }
            finally { _building = false; }
        }
        private bool _building;

        private void BuildStrips()
        {
            _dirty = false;
            foreach (var tb in Toolbars)
            {
                var area = AreaFor(tb.DockedPosition);
                ToolStrip strip;
                if (area == null)
                {
                    // Not docked anywhere (no container): the toolbar is not shown.
                    if (_strips.TryGetValue(tb, out strip)) strip.Parent?.Controls.Remove(strip);
                    continue;
                }
                if (!_strips.TryGetValue(tb, out strip))
                {
                    strip = tb.IsMainMenuBar ? new MenuStrip() : new ToolStrip();
                    strip.Renderer = new Renderer(this, tb);
                    strip.GripStyle = ToolStripGripStyle.Hidden;
                    strip.Tag = tb;
                    _strips[tb] = strip;
                }
                if (strip.Parent != area) area.Controls.Add(strip);
                bool vertical = tb.DockedPosition == DockedPosition.Left || tb.DockedPosition == DockedPosition.Right;
                strip.Dock = vertical ? (tb.DockedPosition == DockedPosition.Left ? DockStyle.Left : DockStyle.Right) : tb.DockedPosition == DockedPosition.Bottom ? DockStyle.Bottom : DockStyle.Top;
                strip.LayoutStyle = vertical ? ToolStripLayoutStyle.VerticalStackWithOverflow : ToolStripLayoutStyle.HorizontalStackWithOverflow;
                strip.Visible = _visible && tb.Visible;
                strip.Enabled = _enabled;
                strip.SuspendLayout();
                ClearItems(strip.Items);
                AddItems(strip.Items, tb.NonInheritedTools, false, tb.IsMainMenuBar);
                strip.ResumeLayout();
            }
            // Rows: docking takes the later controls first, so the lowest row goes last.
            foreach (var area in _areas)
            {
                var ordered = _strips.Where(p => p.Value.Parent == area).OrderByDescending(p => p.Key.DockedRow).ThenByDescending(p => p.Key.DockedColumn).ToList();
                for (int i = 0; i < ordered.Count; i++) area.Controls.SetChildIndex(ordered[i].Value, i);
            }
        }

        private UltraToolbarsDockArea AreaFor(DockedPosition position)
        {
            if (_container == null) return null;
            // The dock areas in the container (or not yet placed in one); a container without one gets it made.
            var area = _areas.FirstOrDefault(a => a.DockedPosition == position && (a.Parent == null || a.Parent == _container || _container.Contains(a)));
            if (area == null && _container.IsHandleCreated)
            {
                area = new UltraToolbarsDockArea { DockedPosition = position, Name = "_Toolbars_Dock_Area_" + position };
                _areas.Add(area);
                area.ToolbarsManager = this;
                _container.Controls.Add(area);
            }
            return area;
        }

        private void ClearItems(ToolStripItemCollection items)
        {
            foreach (ToolStripItem i in items.Cast<ToolStripItem>().ToList())
            {
                ToolBase t;
                if (_items.TryGetValue(i, out t)) { _items.Remove(i); List<ToolStripItem> l; if (_byRoot.TryGetValue(t.Root, out l)) l.Remove(i); }
                if (i is ToolStripDropDownItem d) ClearItems(d.DropDownItems);
                i.Dispose();
            }
            items.Clear();
        }

        private void AddItems(ToolStripItemCollection items, IEnumerable<ToolBase> tools, bool inMenu, bool menuBar)
        {
            foreach (var instance in tools)
            {
                var tool = instance.Root;
                if (instance.InstanceProps.IsFirstInGroup && items.Count > 0) items.Add(new ToolStripSeparator());
                if (tool is ListTool list && inMenu)
                {
                    for (int index = 0; index < list.ListToolItems.Count; index++)
                    {
                        var li = list.ListToolItems[index];
                        if (li.IsFirstInGroup && items.Count > 0) items.Add(new ToolStripSeparator());
                        int at = index;
                        var mi = new ToolStripMenuItem(li.Text) { Checked = li.Checked || at == list.SelectedItemIndex, Enabled = list.SharedProps.Enabled, Available = list.SharedProps.Visible };
                        mi.Click += (s, e) => { list.SelectedItemIndex = at; Click(list, li); };
                        items.Add(mi);
                    }
                    continue;
                }
                ToolStripItem item;
                if (tool is PopupMenuTool popup)
                {
                    bool segmented = instance is PopupMenuTool p && p.DropDownArrowStyle == DropDownArrowStyle.Segmented || popup.DropDownArrowStyle == DropDownArrowStyle.Segmented;
                    ToolStripDropDownItem dd = inMenu || menuBar ? new ToolStripMenuItem()
                        : segmented ? (ToolStripDropDownItem)new ToolStripSplitButton()
                        : new ToolStripDropDownButton();
                    dd.DropDownItems.Add(new ToolStripMenuItem()); // so the arrow shows before the first opening
                    dd.DropDownOpening += (s, e) =>
                    {
                        var args = new BeforeToolDropdownEventArgs(popup);
                        if (EventManager.AllEventsEnabled) BeforeToolDropdown?.Invoke(this, args);
                        ClearItems(dd.DropDownItems);
                        // The root popup holds the menu's tools; an instance that was given tools of its own shows those.
                        var children = popup.Tools.Count > 0 || !(instance is PopupMenuTool own) ? popup.Tools : own.Tools;
                        // A cancelled drop-down still opens here, just with no items, whereas in
                        // Infragistics cancelling keeps it closed.
                        if (!args.Cancel) AddItems(dd.DropDownItems, children, true, false);
                    };
                    // The button part of a segmented popup is a tool of its own; in a menu, a click on its item closes the menus and runs it.
                    if (dd is ToolStripSplitButton split) split.ButtonClick += (s, e) => Click(popup, null);
                    else if (segmented) dd.Click += (s, e) =>
                    {
                        var open = (ToolStripItem)dd;
                        for (; open.OwnerItem != null; open = open.OwnerItem) (open as ToolStripDropDownItem)?.HideDropDown();
                        (open as ToolStripDropDownItem)?.HideDropDown();
                        (open.Owner as ToolStripDropDown)?.Close(); // a context menu
                        Click(popup, null);
                    };
                    item = dd;
                }
                else if (tool is LabelTool) item = new ToolStripLabel();
                else if (inMenu || menuBar) item = new ToolStripMenuItem();
                else item = new ToolStripButton();
                if (!(tool is PopupMenuTool) && !(tool is LabelTool)) item.Click += (s, e) => Click(tool, null);
                _items[item] = instance;
                List<ToolStripItem> rootItems;
                if (!_byRoot.TryGetValue(tool, out rootItems)) _byRoot[tool] = rootItems = new List<ToolStripItem>();
                rootItems.Add(item);
                Update(item, instance);
                items.Add(item);
            }
        }

        /// <summary>Shows the tool's current caption, image, state, shortcut and visibility on its item.</summary>
        private void Update(ToolStripItem item, ToolBase instance)
        {
            var tool = instance.Root;
            var props = tool.SharedProps;
            bool inMenu = item.Owner is ToolStripDropDown || item is ToolStripMenuItem;
            item.Text = instance.DisplayCaption ?? string.Empty;
            item.Image = props.AppearancesSmall.Appearance?.GetImage();
            var style = props.DisplayStyle;
            item.DisplayStyle = !inMenu && item.Image != null && style == ToolDisplayStyle.ImageOnlyOnToolbars ? ToolStripItemDisplayStyle.Image
                : style == ToolDisplayStyle.TextOnlyAlways || item.Image == null ? ToolStripItemDisplayStyle.Text : ToolStripItemDisplayStyle.ImageAndText;
            if (item.DisplayStyle == ToolStripItemDisplayStyle.Image) item.ToolTipText = item.Text.Replace("&", "");
            item.Available = props.Visible;
            item.Enabled = props.Enabled;
            if (tool is StateButtonTool state)
            {
                if (item is ToolStripButton b) b.Checked = state.Checked;
                if (item is ToolStripMenuItem mi)
                {
                    mi.Checked = state.Checked;
                    if ((instance as StateButtonTool ?? state).MenuDisplayStyle == StateButtonMenuDisplayStyle.DisplayCheckmark) mi.Image = null;
                }
            }
            if (item is ToolStripMenuItem menuItem && props.Shortcut != Shortcut.None)
                menuItem.ShortcutKeyDisplayString = new KeysConverter().ConvertToString((Keys)props.Shortcut);
        }

        private void Click(ToolBase tool, ListToolItem listItem)
        {
            if (tool is StateButtonTool state)
            {
                bool before = state.Checked;
                state.Checked = !before;
                if (state.Checked == before) RaiseToolClick(tool, null); // an option set kept it down
                return;
            }
            RaiseToolClick(tool, listItem);
        }

        #endregion

        #region Draw filter

        /// <summary>
        /// Only dock areas, toolbar backgrounds and button and popup backgrounds reach the filter
        /// here, each in a single phase, and for buttons its result is ignored. In Infragistics
        /// every element drawn passes through it in each phase it asks for.
        /// </summary>
        internal bool Filter(UIElement element, Graphics g, DrawPhase phase)
        {
            var filter = DrawFilter;
            if (filter == null) return false;
            var p = new UIElementDrawParams(element, g);
            return (filter.GetPhasesToFilter(ref p) & phase) != 0 && filter.DrawElement(phase, ref p);
        }

        private sealed class Renderer : ToolStripProfessionalRenderer
        {
            public Renderer(UltraToolbarsManager manager, UltraToolbar toolbar) { _m = manager; _tb = toolbar; }
            private readonly UltraToolbarsManager _m;
            private readonly UltraToolbar _tb;

            protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
            {
                if (!_m.Filter(new ToolbarUIElement(_tb, new Rectangle(Point.Empty, e.ToolStrip.Size)), e.Graphics, DrawPhase.BeforeDrawBackground))
                    base.OnRenderToolStripBackground(e);
            }

            protected override void OnRenderButtonBackground(ToolStripItemRenderEventArgs e)
            {
                base.OnRenderButtonBackground(e);
                ToolBase tool;
                if (_m._items.TryGetValue(e.Item, out tool))
                    _m.Filter(new ButtonToolUIElement(tool.Root, new Rectangle(Point.Empty, e.Item.Size)), e.Graphics, DrawPhase.BeforeDrawBorders);
            }

            protected override void OnRenderDropDownButtonBackground(ToolStripItemRenderEventArgs e)
            {
                base.OnRenderDropDownButtonBackground(e);
                ToolBase tool;
                if (_m._items.TryGetValue(e.Item, out tool))
                    _m.Filter(new PopupToolUIElement(tool.Root, new Rectangle(Point.Empty, e.Item.Size)), e.Graphics, DrawPhase.BeforeDrawBorders);
            }
        }

        #endregion
    }
}
