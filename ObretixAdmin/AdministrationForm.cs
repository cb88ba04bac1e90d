/*
 * Shows a tree of IAdministrationNode objects as a TreeView, beside a list of the selected node's
 * details and menus of its tasks. CreateNode wraps each node recursively and keeps the node in the
 * TreeNode's Tag. It also points the node's Change and Refresh delegates at that TreeNode, so the
 * node can later ask the window to rebuild its children or redraw its label and icon. Every change
 * of selection goes through ShowDetails. The Action menu and the context menu are both rebuilt
 * from the selected node's tasks each time they open.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Alvono.Obretix.AdministrationApplication
{
	/// <summary>
	/// The main window: the tree of administration nodes, the selected node's details and its tasks.
	/// </summary>
	public class AdministrationForm : Form
	{
		private TreeView tree = new TreeView();
		private ListView details = new ListView();
		private ToolStripMenuItem actionMenu = new ToolStripMenuItem("&Action");
		private ContextMenuStrip taskMenu = new ContextMenuStrip();

		public AdministrationForm()
		{
			IAdministrationNode root = new AdministrationRootNode();
			this.tree.ImageList = new ImageList();
			// Blank 16x16 bitmaps fill the image list so that every IconIndex from 0 through
			// DisabledMailbox (8), nine entries in all, has an image to point at.
			for (int index = 0; index <= (int)ImageListIndex.DisabledMailbox; index++)
				this.tree.ImageList.Images.Add(new Bitmap(16, 16));
			this.tree.Dock = DockStyle.Left;
			this.tree.Width = 240;
			// Keeps the selected node highlighted while focus is in the details list or a menu,
			// which still act on that node.
			this.tree.HideSelection = false;
			this.tree.LabelEdit = true;
			// The context menu is filled in taskMenu_Opening, from whatever node is selected at
			// that moment.
			this.tree.ContextMenuStrip = this.taskMenu;
			this.tree.AfterSelect += new TreeViewEventHandler(this.tree_AfterSelect);
			this.tree.MouseDown += new MouseEventHandler(this.tree_MouseDown);
			this.tree.BeforeLabelEdit += new NodeLabelEditEventHandler(this.tree_BeforeLabelEdit);
			this.tree.AfterLabelEdit += new NodeLabelEditEventHandler(this.tree_AfterLabelEdit);
			this.taskMenu.Opening += new System.ComponentModel.CancelEventHandler(this.taskMenu_Opening);
			this.actionMenu.DropDownOpening += new EventHandler(this.actionMenu_DropDownOpening);
			this.details.Dock = DockStyle.Fill;
			this.details.View = View.Details;
			this.details.Columns.Add("Name", 160);
			this.details.Columns.Add("Value", 320);
			MenuStrip menu = new MenuStrip();
			ToolStripMenuItem helpMenu = new ToolStripMenuItem("&Help");
			helpMenu.DropDownItems.Add("&Contents", null, new EventHandler(this.contents_Click));
			helpMenu.DropDownItems.Add("&Index", null, new EventHandler(this.index_Click));
			menu.Items.AddRange(new ToolStripItem[] { this.actionMenu, helpMenu });
			// Docking is laid out from the last control in the collection to the first. The menu
			// therefore takes the top, the tree the left edge, the splitter (docked left by
			// default) sits beside it and details fills the rest, so reordering this array changes
			// the layout.
			this.Controls.AddRange(new Control[] { this.details, new Splitter(), this.tree, menu });
			this.MainMenuStrip = menu;
			this.ClientSize = new Size(720, 420);
			this.Text = root.Name;
			// Adding the root builds the whole tree through CreateNode, and selecting it raises
			// AfterSelect, which fills the details list and the Action menu.
			this.tree.Nodes.Add(this.CreateNode(root));
			this.tree.ExpandAll();
			this.tree.SelectedNode = this.tree.Nodes[0];
		}

		/// <summary>
		/// Recurses into ChildNodes before assigning the delegates, so every descendant is wired to
		/// its own TreeNode.
		/// </summary>
		private TreeNode CreateNode(IAdministrationNode node)
		{
			TreeNode treeNode = new TreeNode(node.Name);
			treeNode.Tag = node;
			treeNode.ImageIndex = treeNode.SelectedImageIndex = node.IconIndex;
			foreach (IAdministrationNode child in node.ChildNodes)
				treeNode.Nodes.Add(this.CreateNode(child));
			// The delegates are assigned, not added. If RebuildNode wraps the same model node
			// again, its callbacks move to the new TreeNode and the discarded one is no longer
			// used.
			node.Change = delegate { this.RebuildNode(treeNode); };
			node.Refresh = delegate { this.UpdateNode(treeNode); };
			return treeNode;
		}

		private void RebuildNode(TreeNode treeNode)
		{
			// Child TreeNodes are dropped and recreated from the model's current ChildNodes, which
			// also re-points each child's Change and Refresh.
			treeNode.Nodes.Clear();
			foreach (IAdministrationNode child in ((IAdministrationNode)treeNode.Tag).ChildNodes)
				treeNode.Nodes.Add(this.CreateNode(child));
			treeNode.ExpandAll();
			this.ShowDetails();
		}

		private void UpdateNode(TreeNode treeNode)
		{
			IAdministrationNode node = (IAdministrationNode)treeNode.Tag;
			treeNode.Text = node.Name;
			treeNode.ImageIndex = treeNode.SelectedImageIndex = node.IconIndex;
			// The details list shows only the selected node, so other nodes need just their label
			// and icon updated.
			if (treeNode == this.tree.SelectedNode)
				this.ShowDetails();
		}

		private IAdministrationNode SelectedNode
		{
			get { return this.tree.SelectedNode != null ? (IAdministrationNode)this.tree.SelectedNode.Tag : null; }
		}

		private void ShowDetails()
		{
			this.details.Items.Clear();
			if (this.SelectedNode != null)
				foreach (IAdministrativeDetail detail in this.SelectedNode.Details)
					this.details.Items.Add(new ListViewItem(new string[] { detail.Name, detail.Value }));
			this.FillTasks(this.actionMenu.DropDownItems);
		}

		/// <summary>
		/// Clears the collection even when nothing is selected, so stale tasks never stay in the
		/// menu.
		/// </summary>
		private void FillTasks(ToolStripItemCollection items)
		{
			items.Clear();
			if (this.SelectedNode == null)
				return;
			foreach (IAdministrativeTask task in this.SelectedNode.Tasks)
			{
				// A task named "-" is drawn as a menu separator rather than a command.
				if (task.Name == "-")
				{
					items.Add(new ToolStripSeparator());
					continue;
				}
				// A per-iteration copy, so each item's handler calls its own task whatever the
				// loop variable's scoping rules.
				IAdministrativeTask selected = task;
				ToolStripItem item = items.Add(task.Name, null, delegate(object sender, EventArgs e) { selected.Select(sender, e); });
				// Enabled is read once, when the menu is filled, so it reflects the task's state
				// at the moment the menu opens.
				item.Enabled = task.Enabled;
			}
		}

		private void tree_AfterSelect(object sender, TreeViewEventArgs e)
		{
			this.ShowDetails();
		}

		private void tree_MouseDown(object sender, MouseEventArgs e)
		{
			// A right-click selects the node under the pointer before the context menu's Opening
			// runs, so the menu lists that node's tasks. A right-click on empty space keeps the
			// old selection.
			TreeNode node = this.tree.GetNodeAt(e.Location);
			if (e.Button == MouseButtons.Right && node != null)
				this.tree.SelectedNode = node;
		}

		private void tree_BeforeLabelEdit(object sender, NodeLabelEditEventArgs e)
		{
			e.CancelEdit = !(e.Node.Tag is INameEditableNode);
		}

		private void tree_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
		{
			// Label is null when the edit is abandoned. Null or empty text cancels the edit, and
			// the old label comes back.
			if (e.Label != null && e.Label.Length > 0)
				((INameEditableNode)e.Node.Tag).SetName(e.Label);
			else
				e.CancelEdit = true;
		}

		private void taskMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			this.FillTasks(this.taskMenu.Items);
			// Cancelling when no task was added keeps an empty context menu from appearing, for
			// example when nothing is selected.
			e.Cancel = this.taskMenu.Items.Count == 0;
		}

		private void actionMenu_DropDownOpening(object sender, EventArgs e)
		{
			this.FillTasks(this.actionMenu.DropDownItems);
		}

		private void contents_Click(object sender, EventArgs e)
		{
			Help.ShowContents(this);
		}

		private void index_Click(object sender, EventArgs e)
		{
			Help.ShowIndex(this);
		}

		[STAThread]
		private static void Main()
		{
			// Must run before the first control is created for the visual styles to apply.
			Application.EnableVisualStyles();
			Application.Run(new AdministrationForm());
		}
	}
}
