// Stand-in for Infragistics.Win.UltraWinExplorerBar (the commercial explorer bar), written from the calls
// that part 001 makes. Each group holds a container control; the bar shows the container of the selected
// group only (the navigation pane style: one group at a time).
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinExplorerBar
{
    /// <summary>The panel of a group: the controls that the group shows.</summary>
    public class UltraExplorerBarContainerControl : Panel { }

    public class UltraExplorerBarGroup
    {
        public UltraExplorerBarGroup(string key) { Key = key; Text = key; }
        public string Key { get; }
        public string Text { get; set; }
        public UltraExplorerBarContainerControl Container { get; set; }
    }

    public class UltraExplorerBarGroupsCollection : KeyedList<UltraExplorerBarGroup>
    {
        internal UltraExplorerBarGroupsCollection(UltraExplorerBar owner) : base(g => g.Key) { _owner = owner; }
        private readonly UltraExplorerBar _owner;
        public void AddRange(UltraExplorerBarGroup[] groups)
        {
            foreach (var g in groups)
            {
                List.Add(g);
                if (g.Container != null) { g.Container.Dock = DockStyle.Fill; _owner.Controls.Add(g.Container); }
            }
            _owner.SelectedGroup = _owner.SelectedGroup ?? List.FirstOrDefault();
        }
    }

    public class UltraExplorerBar : Control
    {
        public UltraExplorerBar() { Groups = new UltraExplorerBarGroupsCollection(this); }
        private UltraExplorerBarGroup _selected;
        public UltraExplorerBarGroupsCollection Groups { get; }

        /// <summary>The group whose container is shown; the containers of the other groups are hidden.</summary>
        public UltraExplorerBarGroup SelectedGroup
        {
            get { return _selected; }
            set
            {
                _selected = value;
                foreach (var g in Groups) if (g.Container != null) g.Container.Visible = g == value;
            }
        }
    }
}
