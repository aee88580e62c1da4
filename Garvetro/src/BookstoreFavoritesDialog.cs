/*
 * Lets the user choose favorite bookstores for a dialog with two trees. RefreshInternal groups
 * every bookstore from the bookstore manager under one top-level node per culture in the available
 * tree, and copies the saved favorites into the selected tree. Adding clones a bookstore node
 * across and disables the original. Removing re-enables the original by matching its key. The
 * bookstore Id string serves as the node key in both trees, and the OK handler parses it back into
 * the Guid keys of the favorites dictionary. _cultureNodes holds the group nodes so that the
 * handlers can skip them.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Infragistics.Win.UltraWinTree;

using ZenlaNia.Garvetro.Controls;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.DataExchange;
using ZenlaNia.Garvetro.Shell.Comparers;
using ZenlaNia.Garvetro.Shell.Providers;
using ZenlaNia.Garvetro.Shell.ValueInputControls;
using ZenlaNia.Controls;

namespace ZenlaNia.Garvetro.Shell
{
	public partial class BookstoreFavoritesDialog : ProjectShellForm
	{
		/// <summary>
		/// Culture string to group node, filled once by RefreshInternal; its values are how the add
		/// logic tells a culture node from a bookstore node.
		/// </summary>
		private Dictionary<string, UltraTreeNode> _cultureNodes = new Dictionary<string, UltraTreeNode>();
        public BookstoreFavoritesDialog(ProjectShellForm dialogOwner) : base(dialogOwner)
		{
			InitializeComponent();
		}


		#region Overrides / Events

        public override void Localize()
        {
			LocalizationSupport.LocalizeControls(this, addButton, removeButton, moveUpButton, moveDownButton, okButton, cancelledButton,
				                                       availableLabel, selectedLabel);
            base.Localize();
        }
        protected override void OnLoad(EventArgs e)
        {
			sortAlphabeticallyButton.Image = Properties.Resources.SortAscending;
			RefreshInternal();
			base.OnLoad(e);
			// Without the back office there are no bookstores to offer: the list's caption says so.
			if (availableTree.Nodes.Count == 0) { availableLabel.AutoSize = true; availableLabel.Text = ZenlaNia.Resources.Strings.BackOfficeNotReachable; }
        }
        #endregion

        #region Methods

		private void RefreshInternal()
		{
			availableTree.SuspendLayout();

			foreach (Bookstore bookstore in Program.Engine.BookstoreManager.BookstoreList)
			{
				// Get culture node
				if (!availableTree.Nodes.Exists(bookstore.Culture.ToString()))
				{
					// Key and text are both the culture string, and the same node is stored here.
					// A second bookstore of that culture then finds the node instead of creating
					// another.
					_cultureNodes.Add(bookstore.Culture.ToString(), availableTree.Nodes.Add(bookstore.Culture.ToString()));
				}
				// Add item
				UltraTreeNode nodeItem = _cultureNodes[bookstore.Culture.ToString()].Nodes.Add(bookstore.Id.ToString(), bookstore.DisplayName);
				// Disable node, if a node is contained in the selected tree view
				if (Program.Engine.Settings.DataExchange.BookstoreFavorites.Keys.Exists(id => id == bookstore.Id))
				{
					// A disabled node stays visible but is ignored by the add logic until
					// removeButton_Click re-enables it.
					nodeItem.Enabled = false;
				}
			}

			// Select bookstores, which are on the user's Bookstore Favorites list
			foreach (KeyValuePair<Guid, string> favorite in Program.Engine.Settings.DataExchange.BookstoreFavorites)
			{
				// Selected nodes are top-level, in the favorites' order, keyed by the Guid string
				// that okButton_Click turns back into a Guid.
				selectedTree.Nodes.Add(favorite.Key.ToString(), favorite.Value);
			}

			availableTree.ResumeLayout();
		}

		protected override void UpdateGui()
		{
			removeButton.Enabled = selectedTree.SelectedNodes.Count != 0 &&
				                   selectedTree.SelectedNodes.Count != selectedTree.Nodes.Count; // don't let the user remove every node from the toolbar

			// If the first node is selected, moving up is off for the whole selection; moving down
			// is handled the same way for the last node.
			moveUpButton.Enabled = selectedTree.SelectedNodes.Count != 0 && !selectedTree.Nodes[0].Selected;
			moveDownButton.Enabled = selectedTree.SelectedNodes.Count != 0 && !selectedTree.Nodes[selectedTree.Nodes.Count - 1].Selected;
			sortAlphabeticallyButton.Enabled = selectedTree.Nodes.Count > 1;
			base.UpdateGui();
		}

		#endregion

		#region Control Events
		
		private void addButton_Click(object sender, EventArgs e)
		{
			SelectedNodesCollection nodes = availableTree.SelectedNodes;
			foreach (UltraTreeNode node in nodes)
			{
				// Culture nodes are skipped, and so are disabled nodes, which are already in the
				// selected tree. The clone keeps the key that removal later matches on.
				if (!_cultureNodes.ContainsValue(node) && node.Enabled)
				{
					UltraTreeNode newNode = node.Clone() as UltraTreeNode;
					selectedTree.Nodes.Add(newNode);

					node.Enabled = false;
				}
			}

			// Disable button
			addButton.Enabled = false;
			// Nothing stays selected after the add, which is why the add button was just turned
			// off.
			availableTree.SelectedNodes.Clear();
		}

		private void availableTree_AfterSelect(object sender, SelectEventArgs e)
		{
			SelectedNodesCollection nodes = availableTree.SelectedNodes;

			bool enableAddButton = false;
			// One enabled bookstore node in the selection is enough; a selection of only culture
			// nodes leaves adding off.
			foreach (UltraTreeNode node in nodes)
			{
				if (node.Enabled && !_cultureNodes.ContainsValue(node))
				{
					enableAddButton = true;
					break;
				}
			}
			addButton.Enabled = enableAddButton;
		}

		private void availableTree_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			// This event handler fixes CIT-3488, however it isn't very clear in the GUI that this action is legal.
			if (addButton.Enabled && availableTree.GetNodeFromPoint(e.X, e.Y) != null)
			{
				// Acts only when the click landed on a node, and adds the whole current selection.
				addButton_Click(this, EventArgs.Empty);
			}
		}

		private void moveDownButton_Click(object sender, EventArgs e)
		{
			selectedTree.SelectedNodes.SortByPosition();
			UltraTreeNode[] nodes = new UltraTreeNode[selectedTree.SelectedNodes.Count];
			selectedTree.SelectedNodes.CopyTo(nodes, 0);

			if (nodes.Length == 0)
			{
				return;
			}

			// Walking from the last node keeps the block in order. For nodes at indexes 1 and 2,
			// node 2 goes to 3 first, then node 1 to 2, so they never swap with each other.
			for (int i = nodes.Length - 1; i >= 0; i--)
			{
				nodes[i].Reposition(selectedTree.Nodes, nodes[i].Index + 1);
				nodes[i].Selected = true;
			}

			nodes[0].BringIntoView();
		}

		private void moveUpButton_Click(object sender, EventArgs e)
		{
			selectedTree.SelectedNodes.SortByPosition();
			UltraTreeNode[] nodes = new UltraTreeNode[selectedTree.SelectedNodes.Count];
			selectedTree.SelectedNodes.CopyTo(nodes, 0);

			if (nodes.Length == 0)
			{
				return;
			}

			// Walks forward for the same reason as moving down. Nodes at 1 and 2 become 0 and 1,
			// and a node already at index 0 stays put.
			foreach (UltraTreeNode node in nodes)
			{
				if (node.Index == 0)
				{
					continue;
				}
					node.Reposition(selectedTree.Nodes, node.Index - 1);
				node.Selected = true;
			}

			nodes[0].BringIntoView();
		}

		private void okButton_Click(object sender, EventArgs e)
		{
			// Favorites are rebuilt from scratch in the selected tree's order. Cancel never
			// reaches this, so the settings stay untouched.
			Program.Engine.Settings.DataExchange._bookstoreFavorites.Clear();

			foreach (UltraTreeNode node in selectedTree.Nodes)
			{
				Program.Engine.Settings.DataExchange._bookstoreFavorites.Add(new Guid(node.Key), node.Text);
			}
		}

		private void removeButton_Click(object sender, EventArgs e)
		{
			SelectedNodesCollection selectedNodes = selectedTree.SelectedNodes;
			// Removals change the tree, so they work on a snapshot of the selection.
			foreach (UltraTreeNode selectedNode in selectedNodes.Cast<UltraTreeNode>().ToArray())
			{
				selectedTree.Nodes.Remove(selectedNode);

				// Every culture group's children are searched for the same key, so the bookstore
				// can be added again.
				foreach (UltraTreeNode cultureNode in availableTree.Nodes.All)
				{
					foreach (UltraTreeNode node in cultureNode.Nodes)
					{
						if (node.Key.Equals(selectedNode.Key))
						{
							node.Enabled = true;
						}
					}
				}
			}
		}

		private void selectedTree_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			// This event handler fixes CIT-3488, however it isn't very clear in the GUI that this action is legal.
			if (removeButton.Enabled && selectedTree.GetNodeFromPoint(e.X, e.Y) != null)
			{
				removeButton_Click(this, EventArgs.Empty);
			}
		}

		private void sortAlphabeticallyButton_Click(object sender, EventArgs e)
		{
			// Ascending
			selectedTree.Override.Sort = SortType.Ascending;

			// Ascending sorts the nodes once by text. Setting None right after keeps that order
			// while letting the move buttons reposition nodes again.
			selectedTree.Override.Sort = SortType.None;
		}

		#endregion
	}
}
