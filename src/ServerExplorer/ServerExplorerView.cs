/*
 * Tree control that hosts server nodes and drives their lazy loading. Before a BaseNode expands,
 * the control populates its children, on a new thread when AsyncExpand is set, and it swaps folder
 * images on expand and collapse. It resolves which server a node belongs to, cloning the
 * connection when the node sits under a database other than the connection's own, and raises
 * NewQueryWindowRequest for nodes that ask for a query window. Commands such as Connect and
 * Disconnect act on the server node above the selection and then re-raise AfterSelect so listeners
 * can refresh.
 */
using DbStudio.Core;
using DbStudio.Data;
using DbStudio.Data.Common.Script;
using DbStudio.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace DbStudio.ServerExplorer
{
    class ServerExplorerView : TreeView
    {
        #region Public Events
        /// <summary>
        /// Raised by CreateQueryWindow; this control only passes the server, script type and
        /// context on to its listeners.
        /// </summary>
        internal event EventHandler<NewQueryEventArgs> NewQueryWindowRequest;
        #endregion

        #region Private Fields
        IContainer components;
        ImageList imageList1;
        #endregion

        #region Constructors
        /// <summary>
        /// Double buffering cuts flicker while nodes are added in bulk; expansion is asynchronous
        /// by default.
        /// </summary>
        public ServerExplorerView()
        {
            this.SetStyle(System.Windows.Forms.ControlStyles.OptimizedDoubleBuffer | System.Windows.Forms.ControlStyles.AllPaintingInWmPaint, true);

            InitializeComponent();
            InitializeControl();

            this.AsyncExpand = true;
        }

        /// <summary>
        /// Registers with the container so the control is disposed along with it.
        /// </summary>
        public ServerExplorerView(IContainer container)
            : this()
        {
            container.Add(this);
        }

        #endregion

        /// <summary>
        /// Read in OnBeforeExpand; ExpandSync and ExpandAsync switch it for a single expansion and
        /// then restore it.
        /// </summary>
        internal bool AsyncExpand { get; set; }

        #region Internal Properties

        /// <summary>
        /// ServerNode at or above the selection; null when nothing is selected or no server is
        /// above it.
        /// </summary>
        private ServerNode SelectedServerNode
        {
            get { return FindNode<ServerNode>(this.SelectedNode); }
        }

        /// <summary>
        /// The node itself or its nearest parent of type T; null when there is none.
        /// </summary>
        private static T FindNode<T>(TreeNode node) where T : TreeNode
        {
            while (node != null && !(node is T))
                node = node.Parent;

            return node as T;
        }

        internal IServer SelectedServer
        {
            get { return GetServer(this.SelectedNode); }
        }

        /// <summary>
        /// The server for a node, as SelectedServer gives it for the selected node.
        /// </summary>
        internal static IServer GetServer(TreeNode node)
        {
            ServerNode server = FindNode<ServerNode>(node);
            DatabaseNode database = FindNode<DatabaseNode>(node);

            // Nodes outside any server give null.
            if (server == null)
                return null;

            if (database == null)
                return server.Server;

            // Example: with a connection on database app and a node under database sales, the
            // names differ, so a clone with DatabaseName sales is returned; APP and app would
            // match and reuse the server.
            if (server.Server.Connection.DatabaseName.Equals(database.Database.Name, StringComparison.OrdinalIgnoreCase))
                return server.Server;

            var serverClone = server.Server.Clone();
            serverClone.Connection.DatabaseName = database.Database.Name;

            return serverClone;
        }

        internal void CreateQueryWindow(IServer server, ScriptType scriptType, ScriptContext scriptContext)
        {
            NewQueryWindowRequest?.Invoke(this, new NewQueryEventArgs()
            {
                Server = server,
                ScriptType = scriptType,
                ScriptContext = scriptContext,
            });
        }

        /// <summary>
        /// False when nothing under a server is selected.
        /// </summary>
        internal bool IsConnected { get { return this.SelectedServer != null ? this.SelectedServer.IsConnected : false; } }

        /// <summary>
        /// Only top-level nodes that are ServerNodes are returned; nested nodes are not searched.
        /// </summary>
        internal ServerNode[] ServerNodes
        {
            get
            {
                List<ServerNode> nodes = new List<ServerNode>();

                foreach (TreeNode node in Nodes)
                {
                    ServerNode server = node as ServerNode;

                    if (server != null)
                        nodes.Add(server);
                }

                return nodes.ToArray();
            }
        }
        #endregion

        #region Event Overrides

        /// <summary>
        /// Folder nodes show the open image while expanded and the closed one after collapse; other
        /// nodes keep their keys.
        /// </summary>
        protected override void OnAfterExpand(TreeViewEventArgs e)
        {
            BaseNode node = e.Node as BaseNode;

            if (node != null)
                if (node is FolderNode)
                    node.ImageKey = BaseNode.ImageFolderOpen;
        }

        protected override void OnAfterCollapse(TreeViewEventArgs e)
        {
            BaseNode node = e.Node as BaseNode;
            if (node != null)
                if (node is FolderNode)
                    node.ImageKey = BaseNode.ImageFolder;
        }

        /// <summary>
        /// Fills the children before the tree shows them.
        /// </summary>
        protected override void OnBeforeExpand(TreeViewCancelEventArgs e)
        {
            base.OnBeforeExpand(e);

            BaseNode node = e.Node as BaseNode;

            if (node != null)
            {
                // The handler returns at once. PopulateChildren then invokes back onto the tree's
                // thread and waits, so the child list is built there after this handler ends, and
                // the placeholder stays visible until then.
                if (AsyncExpand)
                {
                    Thread thread = new Thread(() =>
                    {
                        node.PopulateChildren();
                        node.Loaded = true;
                    });

                    thread.Start();
                }
                else
                {
                    node.PopulateChildren();
                    node.Loaded = true;
                }
            }
        }

        /// <summary>
        /// Drags the node's DragDropData as a copy; by default that is the node text, while
        /// TableFolderNode gives all of its table names.
        /// </summary>
        protected override void OnItemDrag(ItemDragEventArgs e)
        {
            base.OnItemDrag(e);

            BaseNode node = e.Item as BaseNode;

            if (node != null)
            {
                if (node.CanDragDrop)
                    DoDragDrop(node.DragDropData, DragDropEffects.Copy);
            }
        }

        /// <summary>
        /// A right-click shows the node's own menu at the pointer; its Opening event builds the
        /// items on first use.
        /// </summary>
        protected override void OnNodeMouseClick(TreeNodeMouseClickEventArgs e)
        {
            base.OnNodeMouseClick(e);

            if (e.Button != MouseButtons.Right)
                return;

            BaseNode node = e.Node as BaseNode;

            if (node != null)
                if(node.ContextMenuStrip != null)
                    node.ContextMenuStrip.Show(this, e.Location);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Skipped in the designer; otherwise registers every BaseNode image key with its resource
        /// and installs the list on the tree.
        /// </summary>
        private void InitializeControl()
        {
            // Initialize Images
            if (this.DesignMode) return;

            this.ShowNodeToolTips = true;

            imageList1 = new ImageList();
            imageList1.ColorDepth = ColorDepth.Depth32Bit;
            imageList1.TransparentColor = System.Drawing.Color.Teal;

            imageList1.Images.Add(BaseNode.ImageFolder, Resources.Folder);
            imageList1.Images.Add(BaseNode.ImageFolderOpen, Resources.FolderOpen);
            imageList1.Images.Add(BaseNode.ImageServerConnected, Resources.ServerConnected);
            imageList1.Images.Add(BaseNode.ImageServerDisconnected, Resources.ServerDisconnected);
            imageList1.Images.Add(BaseNode.ImageDatabase, Resources.Database);
            imageList1.Images.Add(BaseNode.ImageSchema, Resources.Schema);
            imageList1.Images.Add(BaseNode.ImageExtension, Resources.Extension);
            imageList1.Images.Add(BaseNode.ImageLanguage, Resources.Language);
            imageList1.Images.Add(BaseNode.ImageTable, Resources.Table);
            imageList1.Images.Add(BaseNode.ImageView, Resources.View);
            imageList1.Images.Add(BaseNode.ImageProcedure, Resources.Procedure);
            imageList1.Images.Add(BaseNode.ImageFunction, Resources.Function);
            imageList1.Images.Add(BaseNode.ImageColumn, Resources.Column);
            imageList1.Images.Add(BaseNode.ImagePrimaryKey, Resources.PrimaryKey);
            imageList1.Images.Add(BaseNode.ImageUser, Resources.User);
            imageList1.Images.Add(BaseNode.ImageTrigger, Resources.Trigger);
            imageList1.Images.Add(BaseNode.ImageTableIndex, Resources.Index);
            imageList1.Images.Add(BaseNode.ImageForeignDataWrapper, Resources.ForeignDataWrapper);
            imageList1.Images.Add(BaseNode.ImageForeignTable, Resources.ForeignTable);

            this.ImageList = imageList1;
        }

        #endregion

        #region Public Methods

        internal void AddServer(ConnectionInfo connection, bool connect)
        {
            bool exists = false;

            // A server counts as present when an existing node's connection equals the given one.
            foreach (TreeNode node in Nodes)
            {
                if((node as ServerNode).Server.Connection.Equals(connection))
                {
                    exists = true;
                    // A server already in the tree is not added again, but connected when asked.
                    if (connect)
                        (node as ServerNode).Connect();
                    break;
                }
            }

            if (!exists)
            {
                ServerNode serverNode = new ServerNode(connection, false);
                this.Nodes.Add(serverNode);

                // A new server is connected straight away once it is in the tree, or else only
                // given a placeholder so it can be expanded later.
                if (connect)
                {
                    serverNode.Connect();
                }
                else
                {
                    serverNode.Prepare();
                }
            }
        }

        /// <summary>
        /// Finds the node by display name, ignoring case, and connects it; a server with no
        /// matching node is ignored.
        /// </summary>
        internal void ConnectServer(IServer server)
        {
            ServerNode serverNode = GetServerNodeByServer(server);

            if (serverNode != null)
                serverNode.Connect();
        }

        private ServerNode GetServerNodeByServer(IServer server)
        {
            foreach (TreeNode node in Nodes)
            {
                ServerNode serverNode = node as ServerNode;

                if (serverNode.Server.DisplayName.Equals(server.DisplayName, StringComparison.OrdinalIgnoreCase))
                    return serverNode;
            }

            return null;
        }

        /// <summary>
        /// Acts on the server above the selection, then re-raises AfterSelect so listeners see the
        /// new connection state.
        /// </summary>
        internal void Connect()
        {
            if (SelectedServerNode == null)
                return;

            SelectedServerNode.Connect();
            TriggerNodeChange();
        }

        internal void Disconnect()
        {
            if (SelectedServerNode == null)
                return;

            SelectedServerNode.Disconnect();
            TriggerNodeChange();
        }

        /// <summary>
        /// Leaves the removal to the selected server's node.
        /// </summary>
        internal void RemoveConnection()
        {
            if (SelectedServerNode == null)
                return;

            SelectedServerNode.RemoveServer();
        }

        /// <summary>
        /// Disconnects each top-level server node, whether selected or not.
        /// </summary>
        internal void DisconnectAll()
        {
            foreach (ServerNode server in ServerNodes)
                server.Disconnect();
        }

        /// <summary>
        /// Calls OnAfterSelect with the current selection and an Unknown action, so AfterSelect
        /// handlers run again without the selection changing.
        /// </summary>
        internal void TriggerNodeChange()
        {
            OnAfterSelect(new TreeViewEventArgs(SelectedNode, TreeViewAction.Unknown));
        }

        #endregion

        #region Control Events

        /// <summary>
        /// components owns the ImageList created in InitializeComponent.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Designer setup; HideSelection false keeps the selected node highlighted when the tree
        /// loses focus.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
            //
            // imageList1
            //
            this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth16Bit;
            this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
            this.imageList1.TransparentColor = System.Drawing.Color.Teal;
            this.HideSelection = false;
            this.ResumeLayout(false);
        }
        #endregion
    }
}
