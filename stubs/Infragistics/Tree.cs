// Stand-in for Infragistics.Win.UltraWinTree (the commercial tree control), written from the calls that
// part 001 makes. The tree is a Windows Forms TreeView; each UltraTreeNode carries one TreeNode. Several
// left images of a node (images, or indexes or keys into UltraTree.ImageList) are joined into one image of the
// TreeView's image list; Ctrl-click selects more nodes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinTree
{
    public enum ScrollBounds { ScrollToLastItem, ScrollToFill }
    public enum SelectType { Default, None, Single, Extended }
    public enum SortType { Default, None, Ascending, Descending }
    public enum ShowExpansionIndicator { Default, Always, Never, CheckOnExpand, CheckOnDisplay }

    public delegate void AfterNodeSelectEventHandler(object sender, SelectEventArgs e);
    public delegate void BeforeNodeChangedEventHandler(object sender, CancelableNodeEventArgs e);

    public class SelectEventArgs : EventArgs
    {
        public SelectEventArgs(SelectedNodesCollection newSelections) { NewSelections = newSelections; }
        public SelectedNodesCollection NewSelections { get; }
    }

    public class CancelableNodeEventArgs : CancelEventArgs
    {
        public CancelableNodeEventArgs(UltraTreeNode node) { TreeNode = node; }
        public UltraTreeNode TreeNode { get; }
    }

    /// <summary>Settings for the nodes of a tree, of one level or of one node.</summary>
    public class Override
    {
        /// <summary>
        /// NodeSpacingBefore and ShowExpansionIndicator are kept but change nothing in this stub,
        /// while the Infragistics tree spaces nodes and shows expansion indicators by them.
        /// </summary>
        public int NodeSpacingBefore { get; set; }
        public SelectType SelectionType { get; set; }
        private SortType _sort;
        internal Action Changed;
        public SortType Sort { get { return _sort; } set { _sort = value; Changed?.Invoke(); } }
        public ShowExpansionIndicator ShowExpansionIndicator { get; set; }
        public Appearance NodeAppearance { get; set; } = new Appearance();
    }

    public class NodeLevelOverridesCollection : List<Override> { }

    /// <summary>The images shown to the left of a node's text.</summary>
    public class LeftImagesCollection
    {
        internal LeftImagesCollection(UltraTreeNode node) { _node = node; }
        private readonly UltraTreeNode _node;
        private readonly List<object> _images = new List<object>();
        public int Count { get { return _images.Count; } }
        public object this[int index]
        {
            get { return _images[index]; }
            set { while (_images.Count <= index) _images.Add(null); _images[index] = value; _node.RefreshImage(); }
        }
        public int Add(object image) { _images.Add(image); _node.RefreshImage(); return _images.Count - 1; }
        public void Clear() { _images.Clear(); _node.RefreshImage(); }
        internal IList<object> Items { get { return _images; } }
    }

    public class UltraTreeNode : ICloneable, IComparable
    {
        public UltraTreeNode() : this(null, null) { }
        public UltraTreeNode(string key, string text)
        {
            Key = key;
            Native = new TreeNode(text ?? string.Empty) { Tag = this, Name = key ?? string.Empty };
            Nodes = new TreeNodesCollection(null, this);
            LeftImages = new LeftImagesCollection(this);
            Override = new Override();
        }
        internal readonly TreeNode Native;
        private bool _enabled = true;
        public string Key { get; }
        public string Text { get { return Native.Text; } set { Native.Text = value ?? string.Empty; } }
        public object Tag { get; set; }
        public TreeNodesCollection Nodes { get; }
        public LeftImagesCollection LeftImages { get; }
        public Override Override { get; }
        public UltraTreeNode Parent { get { return Native.Parent?.Tag as UltraTreeNode; } }
        public int Index { get { return Native.Index; } }
        public bool HasNodes { get { return Native.Nodes.Count > 0; } }
        public bool Expanded { get { return Native.IsExpanded; } set { if (value) Native.Expand(); else Native.Collapse(); } }
        internal UltraTree Control { get { return Native.TreeView as UltraTree; } }
        public bool Enabled
        {
            get { return _enabled; }
            set { _enabled = value; Native.ForeColor = value ? Color.Empty : SystemColors.GrayText; }
        }
        public bool Selected
        {
            get { return Control != null && Control.SelectedNodes.Contains(this); }
            set { Control?.SetSelected(this, value); }
        }
        public void ExpandAll() { Native.ExpandAll(); }
        public void BringIntoView() { Native.EnsureVisible(); }

        /// <summary>Moves the node into the collection at the index.</summary>
        public void Reposition(TreeNodesCollection nodes, int index)
        {
            var tree = Control;
            var selection = tree?.SelectedNodes.ToList();
            var expanded = Native.IsExpanded;
            Native.Remove();
            nodes.Insert(Math.Max(0, Math.Min(index, nodes.Count)), this);
            if (expanded) Native.Expand(); // the TreeView collapses a removed node
            // Removing the selected node makes the TreeView select a neighbour: the selection before the move comes back.
            if (selection?.Contains(this) == true) { tree.SelectedNodes.Clear(); foreach (var n in selection) tree.SetSelected(n, true); }
        }

        /// <summary>A copy of the node with its text, tag, images and child nodes.</summary>
        public object Clone()
        {
            var copy = new UltraTreeNode(Key, Text) { Tag = Tag, _enabled = _enabled };
            foreach (var image in LeftImages.Items) copy.LeftImages.Add(image);
            foreach (var child in Nodes) copy.Nodes.Add((UltraTreeNode)child.Clone());
            return copy;
        }

        /// <summary>Orders nodes by their text (a list of nodes is sorted before it is added to a tree).</summary>
        public int CompareTo(object obj) { return string.Compare(Text, (obj as UltraTreeNode)?.Text, StringComparison.CurrentCulture); }

        internal void RefreshImage()
        {
            (Native.TreeView as UltraTree)?.ShowImages(this);
        }
    }

    public class TreeNodesCollection : IEnumerable<UltraTreeNode>
    {
        internal TreeNodesCollection(UltraTree tree, UltraTreeNode parent) { _tree = tree; _parent = parent; }
        /// <summary>Settings for the nodes of this collection.</summary>
        public Override Override { get; } = new Override();
        private readonly UltraTree _tree;
        private readonly UltraTreeNode _parent;
        private TreeNodeCollection Native { get { return _parent != null ? _parent.Native.Nodes : _tree.NativeNodes; } }
        public int Count { get { return Native.Count; } }
        public UltraTreeNode this[int index] { get { return (UltraTreeNode)Native[index].Tag; } }
        public UltraTreeNode this[string key] { get { return this.FirstOrDefault(n => n.Key == key) ?? throw new KeyNotFoundException(key); } }
        public bool Exists(string key) { return this.Any(n => n.Key == key); }
        /// <summary>The nodes of this collection and all their descendants.</summary>
        public IEnumerable All { get { return this.SelectMany(n => new[] { n }.Concat(n.Nodes.All.Cast<UltraTreeNode>())).ToList(); } }
        /// <summary>Adds a node whose text is its key.</summary>
        public UltraTreeNode Add(string key) { return Add(key, key); }
        public UltraTreeNode Add(string key, string text) { var node = new UltraTreeNode(key, text); Add(node); return node; }
        public void Add(UltraTreeNode node) { Insert(Count, node); }
        public void AddRange(UltraTreeNode[] nodes) { foreach (var n in nodes) Add(n); }
        public void Insert(int index, UltraTreeNode node)
        {
            var tree = _tree ?? (_parent?.Native.TreeView as UltraTree);
            // A node not yet in a tree keeps its children in its own sort order.
            var sorted = tree != null ? tree.IsSorted(_parent) : _parent != null && (_parent.Nodes.Override.Sort == SortType.Ascending || _parent.Override.Sort == SortType.Ascending);
            if (sorted) index = this.TakeWhile(n => string.Compare(n.Text, node.Text, StringComparison.CurrentCulture) <= 0).Count();
            Native.Insert(index, node.Native);
            tree?.OnNodeAdded(node);
        }
        public void Remove(UltraTreeNode node)
        {
            var tree = node.Control;
            tree?.SetSelected(node, false);
            var selection = tree?.SelectedNodes.ToList();
            node.Native.Remove();
            // Removing the TreeView's selected node makes it select a neighbour, which the real tree does not: the other selected nodes stay, or none.
            if (tree != null && !selection.SequenceEqual(tree.SelectedNodes)) { tree.SelectedNodes.Clear(); tree.SelectedNode = selection.FirstOrDefault()?.Native; foreach (var n in selection) tree.SetSelected(n, true); }
        }
        public void Clear()
        {
            var tree = _tree ?? (_parent?.Native.TreeView as UltraTree);
            foreach (var n in this.ToList()) tree?.SetSelected(n, false);
            Native.Clear();
        }
        public IEnumerator<UltraTreeNode> GetEnumerator() { return Native.Cast<TreeNode>().Select(n => (UltraTreeNode)n.Tag).ToList().GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>The selected nodes, in the order they were selected (SortByPosition orders them as shown).</summary>
    public class SelectedNodesCollection : IEnumerable<UltraTreeNode>
    {
        internal SelectedNodesCollection(UltraTree tree) { _tree = tree; }
        private readonly UltraTree _tree;
        internal readonly List<UltraTreeNode> List = new List<UltraTreeNode>();
        public int Count { get { return List.Count; } }
        public UltraTreeNode this[int index] { get { return List[index]; } }
        public bool Contains(UltraTreeNode node) { return List.Contains(node); }
        public void Clear() { foreach (var n in List.ToList()) _tree.SetSelected(n, false); }
        public void SortByPosition() { List.Sort((a, b) => Position(a).CompareTo(Position(b))); }
        public void CopyTo(Array array, int index) { ((ICollection)List).CopyTo(array, index); }
        public IEnumerator<UltraTreeNode> GetEnumerator() { return List.ToList().GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        private static string Position(UltraTreeNode node)
        {
            string path = string.Empty;
            for (var n = node; n != null; n = n.Parent) path = n.Index.ToString("D6") + "/" + path;
            return path;
        }
    }

    public class NodeTextUIElement : UIElement
    {
        internal NodeTextUIElement(UltraTreeNode node, Rectangle rect) : base(node, rect) { }
    }

    /// <summary>The tree's root element; it finds the node text under a point.</summary>
    public class UltraTreeUIElement : UIElement
    {
        internal UltraTreeUIElement(UltraTree tree) : base(tree, tree.ClientRectangle) { _tree = tree; }
        private readonly UltraTree _tree;
        public override UIElement ElementFromPoint(Point point)
        {
            var info = _tree.HitTest(point);
            if (info.Node != null && (info.Location == TreeViewHitTestLocations.Label)) return new NodeTextUIElement((UltraTreeNode)info.Node.Tag, info.Node.Bounds);
            return _tree.ClientRectangle.Contains(point) ? this : null;
        }
    }

    public class TreeEventManager
    {
        /// <summary>
        /// Only AfterSelect and BeforeCollapse are silenced by this flag here, as they are the only
        /// events this stub raises.
        /// </summary>
        public bool AllEventsEnabled { get; set; } = true;
    }

    public class UltraTree : TreeView, ISupportInitialize
    {
        public UltraTree()
        {
            Nodes = new TreeNodesCollection(this, null);
            SelectedNodes = new SelectedNodesCollection(this);
            Override = new Override();
            HideSelection = false;
        }
        private Override _override;
        public new TreeNodesCollection Nodes { get; }
        internal TreeNodeCollection NativeNodes { get { return base.Nodes; } }
        public SelectedNodesCollection SelectedNodes { get; }
        public NodeLevelOverridesCollection NodeLevelOverrides { get; } = new NodeLevelOverridesCollection();
        public Override Override
        {
            get { return _override; }
            set { _override = value ?? new Override(); _override.Changed = Resort; Resort(); }
        }
        /// <summary>
        /// ScrollBounds is stored but never read in this stub, so scrolling is the TreeView's own,
        /// whatever the value.
        /// </summary>
        public ScrollBounds ScrollBounds { get; set; }
        public TreeEventManager EventManager { get; } = new TreeEventManager();
        public UIElement UIElement { get { return new UltraTreeUIElement(this); } }
        public new event AfterNodeSelectEventHandler AfterSelect;
        public new event BeforeNodeChangedEventHandler BeforeCollapse;

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }

        /// <summary>The active node (the one with the focus), which is also selected.</summary>
        public UltraTreeNode ActiveNode
        {
            get { return SelectedNode?.Tag as UltraTreeNode; }
            set
            {
                if (value == null) { SelectedNode = null; return; }
                SelectedNode = value.Native;
            }
        }

        /// <summary>The first node shown at the top of the tree.</summary>
        public new UltraTreeNode TopNode { get { return base.TopNode?.Tag as UltraTreeNode; } set { base.TopNode = value?.Native; } }

        public UltraTreeNode GetNodeFromPoint(int x, int y) { return GetNodeAt(x, y)?.Tag as UltraTreeNode; }

        internal bool IsSorted(UltraTreeNode parent)
        {
            var sort = parent == null ? (Nodes.Override.Sort != SortType.Default ? Nodes.Override.Sort : Override.Sort)
                : parent.Nodes.Override.Sort != SortType.Default ? parent.Nodes.Override.Sort : parent.Override.Sort != SortType.Default ? parent.Override.Sort : Override.Sort;
            // Only Ascending sorts in this stub; Descending leaves nodes in the order they were
            // added, unlike the Infragistics tree, which sorts them in reverse.
            return sort == SortType.Ascending;
        }

        private void Resort()
        {
            // A change of the sort setting re-sorts only the root nodes here; child nodes keep
            // their order, while the Infragistics tree applies the tree's sort to every level.
            if (!IsSorted(null)) return;
            var nodes = Nodes.OrderBy(n => n.Text, StringComparer.CurrentCulture).ToList();
            BeginUpdate();
            foreach (var n in nodes) { n.Native.Remove(); base.Nodes.Add(n.Native); }
            EndUpdate();
        }

        internal void OnNodeAdded(UltraTreeNode node)
        {
            ShowImages(node);
            foreach (var child in node.Nodes) OnNodeAdded(child);
            int level = node.Native.Level;
            var o = level < NodeLevelOverrides.Count ? NodeLevelOverrides[level] : null;
            if (o?.NodeAppearance?.ForeColor.IsEmpty == false && node.Enabled) node.Native.ForeColor = o.NodeAppearance.ForeColor;
            if (node.Override.NodeAppearance.ForeColor != Color.Empty && node.Enabled) node.Native.ForeColor = node.Override.NodeAppearance.ForeColor;
        }

        #region Left images

        private readonly Dictionary<string, int> _imageIndexes = new Dictionary<string, int>();
        private ImageList _images;

        /// <summary>The list whose image an index or key among a node's left images stands for.</summary>
        public new ImageList ImageList { get; set; }

        /// <summary>Joins the node's left images (images, or indexes or keys into ImageList) side by side into one image of the TreeView's image list.</summary>
        internal void ShowImages(UltraTreeNode node)
        {
            var images = node.LeftImages.Items.Select(i => i is int n && ImageList != null && n >= 0 && n < ImageList.Images.Count ? ImageList.Images[n]
                : i is string k && ImageList != null && ImageList.Images.ContainsKey(k) ? ImageList.Images[k] : i as Image).ToList();
            if (images.Count == 0 || images.All(i => i == null))
            {
                if (_images != null) node.Native.ImageIndex = node.Native.SelectedImageIndex = _imageIndexes.TryGetValue(string.Empty, out var none) ? none : AddBlank();
                return;
            }
            const int size = 16;
            int slots = Math.Max(2, images.Count);
            if (_images == null || _images.ImageSize.Width < slots * size)
            {
                _images = new ImageList { ImageSize = new Size(slots * size, size), ColorDepth = ColorDepth.Depth32Bit };
                _imageIndexes.Clear();
                base.ImageList = _images;
                foreach (var n in Nodes.All.Cast<UltraTreeNode>()) if (n != node) ShowImages(n);
            }
            string key = string.Join("|", node.LeftImages.Items.Select((item, i) => images[i] == null ? "-" : item is Image ? RuntimeHelpers.GetHashCode(item).ToString() : "#" + item));
            int index;
            if (!_imageIndexes.TryGetValue(key, out index))
            {
                var bitmap = new Bitmap(_images.ImageSize.Width, size);
                using (var g = Graphics.FromImage(bitmap))
                    for (int i = 0; i < images.Count; i++)
                        if (images[i] != null) g.DrawImage(images[i], new Rectangle(i * size, 0, size, size));
                _images.Images.Add(bitmap);
                _imageIndexes[key] = index = _images.Images.Count - 1;
            }
            node.Native.ImageIndex = node.Native.SelectedImageIndex = index;
        }

        private int AddBlank()
        {
            _images.Images.Add(new Bitmap(_images.ImageSize.Width, _images.ImageSize.Height));
            return _imageIndexes[string.Empty] = _images.Images.Count - 1;
        }

        #endregion

        #region Selection

        private bool _selecting;

        internal void SetSelected(UltraTreeNode node, bool selected)
        {
            if (selected == SelectedNodes.List.Contains(node)) return;
            if (selected) SelectedNodes.List.Add(node); else SelectedNodes.List.Remove(node);
            node.Native.BackColor = selected && node.Native.TreeView?.SelectedNode != node.Native ? SystemColors.Highlight : Color.Empty;
            node.Native.ForeColor = selected && node.Native.TreeView?.SelectedNode != node.Native ? SystemColors.HighlightText : node.Enabled ? Color.Empty : SystemColors.GrayText;
            if (selected && !_selecting && SelectedNode != node.Native && SelectedNodes.Count == 1) { _selecting = true; SelectedNode = node.Native; _selecting = false; }
        }

        private bool MultiSelect { get { return Override.SelectionType == SelectType.Extended; } }

        protected override void OnBeforeSelect(TreeViewCancelEventArgs e)
        {
            base.OnBeforeSelect(e);
            var node = e.Node?.Tag as UltraTreeNode;
            if (node != null && !node.Enabled && !_selecting) e.Cancel = true;
        }

        protected override void OnAfterSelect(TreeViewEventArgs e)
        {
            base.OnAfterSelect(e);
            var node = e.Node?.Tag as UltraTreeNode;
            bool add = MultiSelect && (ModifierKeys & Keys.Control) != 0 && !_selecting;
            if (!add) foreach (var n in SelectedNodes.List.ToList()) if (n != node) SetSelected(n, false);
            if (node != null)
            {
                if (add && SelectedNodes.Contains(node) && SelectedNodes.Count > 1 && e.Action == TreeViewAction.ByMouse) SetSelected(node, false);
                else { _selecting = true; SetSelected(node, true); _selecting = false; }
                node.Native.BackColor = Color.Empty;
                node.Native.ForeColor = node.Enabled ? Color.Empty : SystemColors.GrayText;
            }
            if (EventManager.AllEventsEnabled) AfterSelect?.Invoke(this, new SelectEventArgs(SelectedNodes));
        }

        protected override void OnBeforeCollapse(TreeViewCancelEventArgs e)
        {
            base.OnBeforeCollapse(e);
            if (!EventManager.AllEventsEnabled || BeforeCollapse == null) return;
            var args = new CancelableNodeEventArgs(e.Node?.Tag as UltraTreeNode);
            BeforeCollapse(this, args);
            e.Cancel = args.Cancel;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Pressing the left or right button on a node's text makes it the active node, as the Infragistics tree does: the
            // context menus and the click handlers (MouseClick comes before the TreeView's own selection on releasing) find it active.
            if (e.Button == MouseButtons.Right || e.Button == MouseButtons.Left)
            {
                var node = GetNodeAt(e.X, e.Y);
                if (node != null && !SelectedNodes.Contains((UltraTreeNode)node.Tag)) SelectedNode = node;
            }
            base.OnMouseDown(e);
        }

        #endregion
    }
}
