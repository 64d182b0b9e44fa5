/*
 * Shows the local file system as a tree for finding and opening query files. It builds the root
 * node on start, and again whenever the "ShowFixedDrivesOnly" option changes. Folder nodes fill
 * their children only when first expanded. OpenFile is raised when a file node is double-clicked
 * or opened from its menu. Hovering over a file node reads the file on a worker thread and shows
 * its text as the node's tooltip.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using System.IO;
using System.Collections.Generic;

using DbStudio.Core;
using DbStudio.FileBrowser;

using WeifenLuo.WinFormsUI.Docking;

namespace DbStudio.FileBrowser
{
	internal class FileBrowserView : TreeView
	{
		/// <summary>
		/// Options read from PropertyService under "FileBrowserOptions", kept so the view hears
		/// later changes.
		/// </summary>
		private Core.Properties properties;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ImageList imageList1;

		/// <summary>
		/// Raised through OnOpenFile, both by this view and by the menu items of FileNode.
		/// </summary>
		internal event OpenFileEventHandler OpenFile;

		public FileBrowserView()
		{
			InitializeComponent();
			InitializeControl();
		}

		#region Constructors

		public FileBrowserView(System.ComponentModel.IContainer container)
		{
			// Registering with the container lets the container dispose this control along with
			// its other components.
			container.Add(this);
			InitializeComponent();
			InitializeControl();
		}

		#endregion

		#region Delegates

		internal delegate void OpenFileEventHandler(object sender, OpenFileEventArgs e);

		#endregion

		#region Event Handlers & Raisers

		internal void OnOpenFile(OpenFileEventArgs e)
		{
			OpenFile?.Invoke(this, e);
		}

		#endregion

		#region Overridden Methods

		protected override void OnBeforeExpand(TreeViewCancelEventArgs e)
		{
			base.OnBeforeExpand(e);

			// Loaded is set before PopulateChildren, so each node fills its children once, and
			// collapsing then expanding keeps them.
			if (e.Node is BaseFileNode && !(e.Node as BaseFileNode).Loaded)
			{
				(e.Node as BaseFileNode).Loaded = true;
				(e.Node as BaseFileNode).PopulateChildren();
			}
		}

		protected override void OnItemDrag(ItemDragEventArgs e)
		{
			base.OnItemDrag(e);

			if (e.Item is BaseFileNode && (e.Item as BaseFileNode).CanDragDrop)
			{
				// The node supplies its own payload, and the drop can only be a copy.
				DoDragDrop((e.Item as BaseFileNode).DragDropData, DragDropEffects.Copy);
			}
		}

		protected override void OnNodeMouseClick(TreeNodeMouseClickEventArgs e)
		{
			base.OnNodeMouseClick(e);

			// Only right clicks show the node's menu, at the click point inside this view.
			if (e.Button != MouseButtons.Right)
				return;

			if (e.Node is BaseFileNode && (e.Node as BaseFileNode).ContextMenuStrip != null)
			{
				(e.Node as BaseFileNode).ContextMenuStrip.Show(this, e.Location);
			}
		}

		protected override void OnNodeMouseDoubleClick(TreeNodeMouseClickEventArgs e)
		{
			base.OnNodeMouseDoubleClick(e);

			// A left double-click opens the file without the current connection.
			if (e.Button != MouseButtons.Left)
				return;

			if (e.Node is FileNode)
			{
				FileNode node = e.Node as FileNode;

				OnOpenFile(new OpenFileEventArgs(node.FileName, false));
			}
		}

		protected override void OnNodeMouseHover(TreeNodeMouseHoverEventArgs e)
		{
			Thread	thread;

			// Each hover starts a new thread. Nodes that already have a tooltip, and files that no
			// longer exist, are skipped, and any error leaves the tooltip unset.
			thread = new Thread(new ThreadStart(delegate {
				try
				{
					if (!(e.Node is FileNode))
						return;

					FileNode node = e.Node as FileNode;

					if (node.ToolTipText != null && node.ToolTipText.Length > 0)
						return;

					if (!File.Exists(node.FileName))
						return;

					// The whole file is read into memory to become the tooltip text.
					string text = File.ReadAllText(node.FileName);

					// The node is cloned and swapped in at the same index so the new tooltip
					// shows; the tree is changed on its own thread.
					this.Invoke(new Action(() =>
					{
						node.ToolTipText = text;
						node.Parent.Nodes.Insert(node.Index, (FileNode)node.Clone());
						node.Remove();
					}));
				}
				catch
				{
				}
			}));

			thread.Start();
		}

		#endregion

		#region Private Methods

		private void InitializeControl()
		{
			// In the designer, no options are read and no nodes are built.
			if (DesignMode)
				return;

			// A new empty Properties is used when nothing is stored under that key.
			properties = PropertyService.Get<Core.Properties>("FileBrowserOptions", new Core.Properties());
			properties.PropertyChanged += PropertyChangedHandler;
			this.ImageList = imageList1;
			// Without ShowNodeToolTips, the tooltips set on hover would not appear.
			this.ShowNodeToolTips = true;

			LoadRootNodes();
		}

		private void PropertyChangedHandler(object sender, Core.PropertyChangedEventArgs e)
		{
			// Only this key rebuilds the tree; changes to other options are ignored here.
			if (e.Key == "ShowFixedDrivesOnly")
			{
				LoadRootNodes();
			}
		}

		private void LoadRootNodes()
		{
			MyComputerNode node = new MyComputerNode();

			// Clearing drops the whole old tree, so any expanded folders close again.
			Nodes.Clear();
			Nodes.Add(node);

			// The root is filled at once rather than on expand, so drives show at start.
			node.PopulateChildren();
			node.Expand();
		}

		#endregion

		#region Default Code

		protected override void Dispose(bool disposing)
		{
			// Only a managed dispose frees the designer components, such as the image list.
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FileBrowserView));
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.SuspendLayout();
			// 
			// imageList1
			// 
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList1.Images.SetKeyName(0, "MyComputer");
			this.imageList1.Images.SetKeyName(1, "MyDocuments");
			this.imageList1.Images.SetKeyName(2, "Desktop");
			this.imageList1.Images.SetKeyName(3, "Drive");
			this.imageList1.Images.SetKeyName(4, "Folder");
			this.imageList1.Images.SetKeyName(5, "FolderOpen");
			this.imageList1.Images.SetKeyName(6, "QueryFile");
			this.imageList1.Images.SetKeyName(7, "TextFile");
			this.ResumeLayout(false);

		}
		#endregion
		#endregion
	}
}
