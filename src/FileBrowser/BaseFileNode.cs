/*
 * Provides the shared behaviour of file browser tree nodes. Each node has a context menu with a
 * Refresh item, flags for loaded state, drag-and-drop and children, and a drag payload that
 * defaults to its text. Expansion is lazy: Prepare gives a node one blank placeholder child, and
 * PopulateChildren replaces its children with real ones. The placeholder is added on the tree's UI
 * thread, so Prepare may run from a background thread.
 */
using System;
using System.Windows.Forms;

namespace DbStudio.FileBrowser
{
	internal abstract class BaseFileNode : TreeNode
	{
    bool _loaded;
		private bool _canDragDrop;
 		private bool _canHaveChildren = true;
		protected ContextMenuStrip contextMenu = new ContextMenuStrip();

		public BaseFileNode() {
			// The menu is built in the base constructor, so an override of InitializeContextMenu
			// runs before a derived constructor body and sees only field initializers.
			ContextMenuStrip = this.contextMenu;
			InitializeContextMenu();
		}

		protected const string ImageMyComputer = "MyComputer";
    protected const string ImageDrive = "Drive";
    protected const string ImageMyDocuments = "MyDocuments";
    protected const string ImageDesktop = "Desktop";
    protected const string ImageFolder = "Folder";
    protected const string ImageFolderOpen = "FolderOpen";
		protected internal const string ImageQueryFile = "QueryFile";
		protected internal const string ImageFile = "File";

		public bool Loaded {
			get { return _loaded; }
      set { _loaded = value; }
		}
		internal bool CanDragDrop	{
			get { return _canDragDrop; }
			set { _canDragDrop = value; }
		}
		public bool CanHaveChildren {
			get { return _canHaveChildren; }
			set { _canHaveChildren = value; }	
		}
		protected internal virtual object DragDropData {
			get {
				return this.Text;
			}
		}
		protected FileBrowserView FileBrowserView {
			get {
				return this.TreeView as FileBrowserView;
			}
		}

		protected virtual void InitializeContextMenu() {
			this.contextMenu.Items.Add("Refresh", DbStudio.Properties.Resources.Refresh, new EventHandler(Refresh_Click));
		}
		
		public virtual void Prepare() {
			AddChildNode(string.Empty);
		}

		public virtual void PrepareChildren() {
      if (CanHaveChildren && this.Nodes.Count > 0) {
        foreach (BaseFileNode node in this.Nodes) {
          if (node.CanHaveChildren) {
            node.Prepare();
          }
        }
      }
		}
		/// <summary>
		/// Loaded is false while the virtual parameterless overload rebuilds the children and true
		/// afterwards; Refresh_Click enters through here.
		/// </summary>
		public virtual void PopulateChildren(bool refresh) {
			_loaded = false;
      PopulateChildren();
      _loaded = true;
 		}
		public virtual void PopulateChildren() {
      try {
				this.Nodes.Clear();
      }
      catch (Exception ex) {
				MessageBox.Show(ex.Message, ApplicationEx.ProductTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
      }
		}

		protected void Refresh_Click(object sender, EventArgs e) {
			this.PopulateChildren(true);
		}

		delegate void AddChildNodeCallback(string text);
		private void AddChildNode(string text) {
			// When called off the UI thread, the call re-enters itself through Invoke, so Nodes is
			// only changed on the thread that owns the TreeView.
			if (this.TreeView.InvokeRequired) {
				AddChildNodeCallback c = new AddChildNodeCallback(AddChildNode);
				this.TreeView.Invoke(c, new object[] { text });
			}
			else {
				this.Nodes.Add(text);
			}    
		}
	}
}
