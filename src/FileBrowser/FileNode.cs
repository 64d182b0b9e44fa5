/*
 * A leaf node for one file. It picks its icon from the file's extension, offers itself for
 * drag-and-drop as a file list, and asks the view to open the file from its menu.
 */
using System;
using System.Windows.Forms;
using System.IO;

namespace DbStudio.FileBrowser
{
	internal class FileNode : BaseFileNode
	{	
		private string		_fileName;

		public FileNode(string name, string fileName) : base()
		{
			this.Text = name;
			this._fileName = fileName;

			// The same key is used selected and unselected, so the icon does not change on
			// selection.
			string imageName = FileProvider.GetImageKeyFromFileExtension(Path.GetExtension(_fileName));

			this.ImageKey = imageName;
			this.SelectedImageKey = imageName;

			this.CanDragDrop = true;
			// No children means the node never expands or loads anything.
			this.CanHaveChildren = false;
		}

		#region Properties

		protected internal override object DragDropData
		{
			// Each drag builds a new FileDropClass holding a one-element array with the full path.
			get { return new FileDropClass(new string[]{_fileName}); }
		}

		public string FileName
		{
			get {return _fileName;}
		}

		#endregion

		#region Overridden Methods

		protected override void InitializeContextMenu()
		{
			contextMenu.Items.Add("&Open", null, new EventHandler(Open_Click));
			// Both items open the same path; only the connection flag passed to OpenFile differs.
			contextMenu.Items.Add("Open with &Current connection", null, new EventHandler(OpenwithCurrentConnection_Click));
		}

		/// <summary>
		/// The copy keeps the file name, which TreeNode's own Clone can't create.
		/// </summary>
		public override object Clone()
		{
			FileNode node = new FileNode(Text, _fileName);
			// The constructor sets the icon again from the file name, so only the tooltip needs
			// copying.
			node.ToolTipText = ToolTipText;
			return node;
		}

		public override void PopulateChildren()
		{
			this.Nodes.Clear();
		}

		#endregion

		#region Event Handlers

		protected void Open_Click(object sender, EventArgs e)
		{
			FileBrowserView fileBrowserView = FileBrowserView;
			
			// A node that is not in a FileBrowserView does nothing when opened.
			if (fileBrowserView != null)
				fileBrowserView.OnOpenFile(new OpenFileEventArgs(_fileName, false));
		}

		protected void OpenwithCurrentConnection_Click(object sender, EventArgs e)
		{
			FileBrowserView fileBrowserView = FileBrowserView;
			
			if (fileBrowserView != null)
				fileBrowserView.OnOpenFile(new OpenFileEventArgs(_fileName, true));
		}

		#endregion
	}
}
