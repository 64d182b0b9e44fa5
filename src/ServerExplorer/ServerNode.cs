/*
 * Top-level explorer node wrapping one server connection. It owns the Server built from the
 * connection info and reacts to its connection events: before a disconnect the tree state is
 * saved, after a connect a worker thread loads the children and the tree's thread expands the node
 * and restores that state, and after a disconnect the children are dropped. The IsConnected setter
 * keeps label, tooltip and icon in step, and the Connect, Disconnect and Remove menu items are
 * enabled by position against that flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using DbStudio.Core.Persistence;
using DbStudio.Data;
using DbStudio.Data.Common;
using DbStudio.Properties;

namespace DbStudio.ServerExplorer
{
    class ServerNode : BaseNode
    {
        IServer _server;
        bool _isConnected;

        public ServerNode(ConnectionInfo connection, bool connect)
        {
            // Handlers are attached before the optional Connect below, so status events it raises
            // are already handled.
            _server = new Server(connection);

            _server.ConnectionStatusChanging += Server_ConnectionStatusChanging;
            _server.ConnectionStatusChanged += Server_ConnectionStatusChanged;

            // Goes through the property, not the field, so the node starts with the disconnected
            // label, tooltip and icon.
            IsConnected = false;

            if (connect)
            {
                Connect();
            }
        }

        private void Server_ConnectionStatusChanging(object sender, ConnectionStatusChangedEventArgs e)
        {
            // Tree state is saved on Changing, and finished before the Changed handler clears the
            // child nodes.
            if (!e.IsConnected)
            {
                // Save the tree state when disconnecting
                ServerExplorerStatePersistor.SaveServerTreeState(this);
            }
        }

        private void Server_ConnectionStatusChanged(object sender, ConnectionStatusChangedEventArgs e)
        {
            IsConnected = e.IsConnected;

            if (IsConnected)
            {
                // Loading runs on a new thread so the handler returns without waiting for the
                // children to be fetched.
                Thread thread = new Thread(() =>
                {
                    PopulateChildren(true);

                    // Expanding and restoring change the tree, so like PopulateChildren they run
                    // on the tree's thread: X11 calls from this thread hang or crash the program.
                    Action restore = () =>
                    {
                        ExpandSync();

                        // Restore the tree state when connecting again
                        ServerExplorerStatePersistor.RestoreServerTreeState(this);
                    };

                    // When the node is not in a tree, or the caller is already on the tree's
                    // thread, restore runs directly.
                    if (TreeView != null && TreeView.InvokeRequired)
                        TreeView.Invoke(restore);
                    else
                        restore();
                });
                thread.Start();
            }
            else
            {
                try
                {
                    // Dropping the children on disconnect means they are loaded fresh on the next
                    // connect; any exception here is swallowed.
                    Nodes.Clear();
                    this.Prepare();
                }
                catch { }
            }
        }

        public IServer Server
        {
            get { return _server; }
        }

        public bool IsConnected
        {
            get
            {
                return _isConnected;
            }
            set
            {
                _isConnected = value;

                if (_isConnected)
                {
                    this.Text = _server.DisplayName;
                    // E.g. tooltip "DisplayName [Version]"; the disconnected form appends "
                    // (disconnected)" to both text and tooltip.
                    this.ToolTipText = string.Format("{0} [{1}]",
                        _server.DisplayName, _server.Version);
                    this.ImageKey = ImageServerConnected;
                }
                else
                {
                    this.Text = string.Format("{0} (disconnected)",
                        _server.DisplayName);
                    this.ToolTipText = string.Format("{0} [{1}] (disconnected)",
                        _server.DisplayName, _server.Version);
                    this.ImageKey = ImageServerDisconnected;
                }

                // The selected icon follows the status icon so a selected node still shows whether
                // it is connected.
                this.SelectedImageKey = this.ImageKey;
            }
        }

        internal void Connect()
        {
            _server.Connect();

            // The view is notified only when one is set.
            if (ServerExplorerView != null)
            {
                ServerExplorerView.TriggerNodeChange();
            }
        }

        internal void Disconnect()
        {
            _server.Disconnect();

            if (ServerExplorerView != null)
            {
                ServerExplorerView.TriggerNodeChange();
            }
        }

        internal void RemoveServer()
        {
            // Only a connected server is disconnected first; the server then leaves ServerManager
            // and the node leaves the tree.
            if (this.IsConnected)
            {
                _server.Disconnect();
            }
            ServerManager.RemoveServer(_server);
            this.RemoveNode(this);

            if (ServerExplorerView != null)
            {
                ServerExplorerView.TriggerNodeChange();
            }
        }

        protected override IEnumerable<BaseNode> GetChildNodes(bool refresh)
        {
            List<BaseNode> childNodes = new List<BaseNode>()
                {
                    new DatabaseFolderNode(_server)
                };

            foreach (BaseNode childNode in childNodes)
            {
                yield return childNode;
            }
        }

        protected override void InitializeContextMenu()
        {
            // ContextMenu_Opening relies on this order: index 0 Connect, 1 Disconnect, 2 Remove;
            // inserting items ahead of them shifts which ones get toggled.
            contextMenu.Items.Add("Connect", Resources.Connect, delegate
            {
                this.Connect();
            });
            contextMenu.Items.Add("Disconnect", Resources.ServerDisconnect, delegate
            {
                this.Disconnect();
            });
            contextMenu.Items.Add("Remove", Resources.Delete, delegate
            {
                this.RemoveServer();
            });
            contextMenu.Items.Add("-");
            contextMenu.Items.Add("Refresh", Resources.Refresh, RefreshNode);
        }

        internal protected override void ContextMenu_Opening(object sender,
            CancelEventArgs e)
        {
            try
            {
                contextMenu.Items[0].Enabled = !this.IsConnected;
                contextMenu.Items[1].Enabled = this.IsConnected;
                // Remove is offered only while disconnected; errors while toggling are swallowed
                // and the base handler still runs.
                contextMenu.Items[2].Enabled = !this.IsConnected;
            }
            catch { }

            base.ContextMenu_Opening(sender, e);
        }

        internal protected override bool IsDashboardNode
        {
            get
            {
                return true;
            }
        }

        internal protected override IServerChild ServerChild
        {
            get { return _server; }
        }

        internal override void PopulateChildren()
        {
            // Expanding a disconnected server connects it instead of loading children here; the
            // status-changed handler fills them through PopulateChildren(true). A connected node
            // does nothing.
            if (!IsConnected)
            {
                Connect();
            }
        }
    }
}
