/*
 * Base tree node for the server explorer that loads its children lazily. A node that can have
 * children first gets one placeholder child so it shows an expand button. When it is expanded,
 * PopulateChildren clears that child, asks the GetChildNodes override for the real children, adds
 * them and gives each one its own placeholder. Every step that touches the tree checks
 * InvokeRequired and re-invokes itself on the tree's thread through the private delegates, so
 * population can start from a worker thread. Loaded records that a node has been filled, and only
 * a refresh fills it again; the context menu is built on first opening, and the server is found by
 * walking up to the enclosing ServerNode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DbStudio.Data;
using DbStudio.Data.Common.Script;

namespace DbStudio.ServerExplorer
{
    internal abstract class BaseNode : TreeNode
    {
        #region Constants

        /// <summary>
        /// Keys into the ImageList that ServerExplorerView builds; each of these constants is
        /// registered there under the same key with its own resource image.
        /// </summary>
        protected internal const string ImageFolder = "Folder";
        protected internal const string ImageFolderOpen = "FolderOpen";
        protected internal const string ImageServerConnected = "ServerConnected";
        protected internal const string ImageServerDisconnected = "ServerDisconnected";
        protected internal const string ImageUser = "User";
        protected internal const string ImageDatabase = "Database";
        protected internal const string ImageSchema = "Schema";
        protected internal const string ImageExtension = "Extension";
        protected internal const string ImageLanguage = "Language";
        protected internal const string ImageTable = "Table";
        protected internal const string ImageView = "View";
        protected internal const string ImageProcedure = "Procedure";
        protected internal const string ImageFunction = "Function";
        protected internal const string ImageColumn = "Column";
        protected internal const string ImagePrimaryKey = "PrimaryKey";
        protected internal const string ImageTrigger = "Trigger";
        protected internal const string ImageTableIndex = "TableIndex";
        protected internal const string ImageForeignDataWrapper = "ForeignDataWrapper";
        protected internal const string ImageForeignTable = "ForeignTable";

        #endregion

        /// <summary>
        /// Each node owns its own menu, attached as its ContextMenuStrip in the constructor; items
        /// are added to it only once, on first opening.
        /// </summary>
        protected ContextMenuStrip contextMenu = new ContextMenuStrip();
        /// <summary>
        /// Set after InitializeContextMenu has run, so later openings do not add the items a second
        /// time.
        /// </summary>
        bool _menuInitialized;
        /// <summary>
        /// Cache filled by InitializeServer; it stays null, and is looked up again on the next
        /// access, while no ServerNode is found above this node.
        /// </summary>
        IServer _server;

        /// <summary>
        /// Signatures used to call PopulateChildren, Prepare, ClearChildNodes, AddChildNode and
        /// RemoveNode again on the tree's thread through TreeView.Invoke.
        /// </summary>
        private delegate void BoolCallback(bool refresh);
        private delegate void EmptyCallback();
        private delegate void NodeCallback(BaseNode node);

        #region Constructors

        /// <summary>
        /// New nodes default to being expandable and draggable; subclasses may set these flags
        /// again in their own constructors.
        /// </summary>
        public BaseNode()
        {
            this.CanHaveChildren = true;
            this.CanDragDrop = true;
            this.ContextMenuStrip = contextMenu;

            contextMenu.Opening += new CancelEventHandler(ContextMenu_Opening);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Set once children have been populated; PopulateChildren without refresh returns early
        /// while it is true.
        /// </summary>
        internal bool Loaded { get; set; }
        internal bool IsFolderNode { get; set; }
        internal bool CanDragDrop { get; set; }
        internal bool CanHaveChildren { get; set; }

        protected internal virtual object DragDropData
        {
            get { return Text; }
        }

        /// <summary>
        /// Data object behind the node; null here and in FolderNode, so FullName is null for
        /// folders.
        /// </summary>
        protected internal virtual IServerChild ServerChild { get { return null; } }

        /// <summary>
        /// Null while the node is not in a tree, or when its tree is not a ServerExplorerView.
        /// </summary>
        protected internal ServerExplorerView ServerExplorerView
        {
            get { return TreeView as ServerExplorerView; }
        }

        /// <summary>
        /// Looks the server up on first use by walking up to the nearest ServerNode, then returns
        /// the cached value.
        /// </summary>
        protected IServer Server
        {
            get
            {
                if (_server == null)
                    InitializeServer();

                return _server;
            }
        }

        /// <summary>
        /// Goes through GetServer(this), so a node under a database opens its query against that
        /// database when it differs from the connection's own.
        /// </summary>
        protected void CreateQueryWindow(ScriptType scriptType, ScriptContext scriptContext)
        {
            ServerExplorerView.CreateQueryWindow(ServerExplorerView.GetServer(this), scriptType, scriptContext);
        }
        #endregion

        public string FullName
        {
            get { return ServerChild?.FullName; }
        }

        /// <summary>
        /// Marks the nodes FindImmediateDashboardNode stops at; TableNode and FunctionNode override
        /// it to true.
        /// </summary>
        protected internal virtual bool IsDashboardNode
        {
            get { return false; }
        }

        #region Protected Virtual Methods
        /// <summary>
        /// Hook run once, the first time the menu opens; overrides add their items to contextMenu.
        /// </summary>
        protected virtual void InitializeContextMenu()
        {
        }

        #endregion

        #region Protected Internal Methods
        /// <summary>
        /// Gives an expandable node one EmptyNode child so the tree draws an expand button before
        /// the real children exist, then collapses it. It does nothing until the node is in a tree,
        /// so callers add the node first and prepare it after. Exceptions from the cross-thread
        /// call or from adding the child are discarded.
        /// </summary>
        protected internal void Prepare()
        {
            if (TreeView == null)
                return;

            if (CanHaveChildren)
            {
                if (TreeView.InvokeRequired)
                {
                    EmptyCallback d = new EmptyCallback(Prepare);

                    try
                    {
                        TreeView.Invoke(d);
                    }
                    catch
                    {
                    }
                }
                else
                {
                    try
                    {
                        // PopulateChildren clears this child before adding the real ones.
                        Nodes.Add(new EmptyNode());
                        Collapse();
                    }
                    catch
                    {
                    }
                }
            }
        }

        private void PrepareChildren()
        {
            if (TreeView == null)
                return;

            if (TreeView.InvokeRequired)
            {
                EmptyCallback d = new EmptyCallback(PrepareChildren);
                TreeView.Invoke(d);
            }
            else
            {
                if (CanHaveChildren && Nodes.Count > 0)
                {
                    foreach (BaseNode node in Nodes)
                    {
                        if (node.CanHaveChildren)
                            node.Prepare();
                    }
                }
            }
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Expanding raises BeforeExpand, where ServerExplorerView populates the children; Loaded
        /// is then set here as well.
        /// </summary>
        internal void Expand()
        {
            base.Expand();
            Loaded = true;
        }

        /// <summary>
        /// Expands with AsyncExpand turned off, so OnBeforeExpand populates the children before
        /// Expand returns and Nodes can be read straight after. The previous setting is restored
        /// even when expanding throws; TableFolderNode.DragDropData depends on this.
        /// </summary>
        internal void ExpandSync()
        {
            if (ServerExplorerView == null) return;

            bool async = ServerExplorerView.AsyncExpand;

            try
            {
                ServerExplorerView.AsyncExpand = false;
                Expand();
            }
            catch { }

            ServerExplorerView.AsyncExpand = async;
        }

        /// <summary>
        /// Same as ExpandSync but forces the worker-thread path, so population may still be pending
        /// when this returns.
        /// </summary>
        internal void ExpandAsync()
        {
            if (ServerExplorerView == null) return;

            bool async = ServerExplorerView.AsyncExpand;

            try
            {
                ServerExplorerView.AsyncExpand = true;
                this.Expand();
            }
            catch { }

            ServerExplorerView.AsyncExpand = async;
        }

        #region Public Virtual Methods
        /// <summary>
        /// Non-refreshing load used by OnBeforeExpand; a node that is already Loaded is left as it
        /// is.
        /// </summary>
        internal virtual void PopulateChildren()
        {
            PopulateChildren(false);
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Rebuilds the children by clearing them, taking the list from GetChildNodes and adding
        /// each node, which also prepares it. Called from another thread, it re-invokes itself on
        /// the tree's thread and waits, so GetChildNodes runs on that thread.
        /// </summary>
        internal void PopulateChildren(bool refresh)
        {
            try
            {
                // refresh true bypasses Loaded, which is how RefreshNode reloads a filled node.
                if (!refresh)
                    if (Loaded) return;

                if (this.TreeView == null) return;

                if (TreeView.InvokeRequired)
                {
                    BoolCallback b = new BoolCallback(PopulateChildren);
                    TreeView.Invoke(b, new object[] { refresh });
                }
                else
                {
                    // Removes the placeholder and any earlier children before the new ones go in.
                    ClearChildNodes();

                    // A null list, as the base GetChildNodes returns, leaves the node with no
                    // children but still marks it Loaded.
                    IEnumerable<BaseNode> nodes = GetChildNodes(refresh)?.ToList();

                    if (nodes != null)
                    {
                        // The children are listed once, so iterator overrides run a single time.
                        if (nodes.Count() > 0)
                        {
                            try
                            {
                                // Batches the adds into one repaint; EndUpdate in finally keeps
                                // the tree from staying frozen if adding a child throws.
                                TreeView.BeginUpdate();

                                foreach (BaseNode node in nodes)
                                    AddChildNode(node);
                            }
                            finally
                            {
                                TreeView.EndUpdate();
                            }
                        }
                    }
                }

                // Also reached after the cross-thread call returns, once the work has finished on
                // the tree's thread.
                Loaded = true;
            }
            catch
            {
                throw;
            }
        }
        #endregion

        #region Protected Virtual Methods

        /// <summary>
        /// Override point for the child list; refresh tells the override to reload its data rather
        /// than reuse what it already holds.
        /// </summary>
        protected virtual IEnumerable<BaseNode> GetChildNodes(bool refresh)
        {
            return null;
        }

        /// <summary>
        /// Handler for a Refresh menu item; it reloads even a node that is already Loaded.
        /// </summary>
        protected virtual void RefreshNode(object sender, EventArgs e)
        {
            PopulateChildren(true);
        }

        /// <summary>
        /// Returns this node or its nearest BaseNode ancestor with IsDashboardNode set, else null;
        /// the walk also ends at the first parent that is not a BaseNode.
        /// </summary>
        internal BaseNode FindImmediateDashboardNode()
        {
            if (IsDashboardNode)
                return this;

            BaseNode parent = Parent as BaseNode;

            while(parent != null)
            {
                if (parent.IsDashboardNode)
                    return parent;

                parent = parent.Parent as BaseNode;
            }

            return null;
        }

        #endregion

        #endregion

        /// <summary>
        /// Clears all children on the tree's thread inside BeginUpdate and EndUpdate.
        /// </summary>
        private void ClearChildNodes()
        {
            if (TreeView == null) return;

            if (TreeView.InvokeRequired)
            {
                EmptyCallback d = new EmptyCallback(ClearChildNodes);
                TreeView.Invoke(d);
            }
            else
            {
                try
                {
                    TreeView.BeginUpdate();
                    Nodes.Clear();
                }
                finally
                {
                    TreeView.EndUpdate();
                }
            }
        }

        /// <summary>
        /// Adds one child on the tree's thread and then prepares it; Prepare needs the node to be
        /// in the tree already, so the order matters.
        /// </summary>
        private void AddChildNode(BaseNode node)
        {
            if (TreeView == null) return;

            if (TreeView.InvokeRequired)
            {
                NodeCallback d = new NodeCallback(AddChildNode);
                TreeView.Invoke(d, new object[] { node });
            }
            else
            {
                Nodes.Add(node);

                if (node.CanHaveChildren)
                    node.Prepare();
            }
        }

        /// <summary>
        /// Removes the given node from its parent on the tree's thread.
        /// </summary>
        protected void RemoveNode(TreeNode node)
        {
            if (TreeView == null) return;

            if (TreeView.InvokeRequired)
            {
                NodeCallback d = new NodeCallback(RemoveNode);
                TreeView.Invoke(d, new object[] { node });
            }
            else
            {
                node.Remove();
            }
        }

        #region Private Methods

        private void InitializeServer()
        {
            ServerNode serverNode = FindServerNode();

            if (serverNode != null)
                _server = serverNode.Server;
        }

        /// <summary>
        /// Returns this node or its nearest ServerNode ancestor, or null when the top of the tree
        /// is reached without finding one.
        /// </summary>
        private ServerNode FindServerNode()
        {
            if (this is ServerNode)
                return (ServerNode)this;

            TreeNode node = this;

            while (!(node is ServerNode) && node.Parent != null)
                node = node.Parent;

            if (node is ServerNode)
                return (ServerNode)node;

            return null;
        }

        #endregion

        #region Protected Internal Methods
        /// <summary>
        /// Builds the menu items on first opening only, so InitializeContextMenu overrides run once
        /// per node.
        /// </summary>
        protected internal virtual void ContextMenu_Opening(object sender, CancelEventArgs e)
        {
            if (!_menuInitialized)
            {
                this.InitializeContextMenu();
                _menuInitialized = true;
            }
        }
        #endregion
    }
}
