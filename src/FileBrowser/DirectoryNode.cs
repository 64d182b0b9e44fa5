/*
 * Shows a folder as a tree node that lists its subfolders first and then the files FileProvider
 * returns. After filling, a background thread gives every non-empty subfolder a placeholder child
 * so it can be expanded. Dragging the node offers the full paths of the folder's files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace DbStudio.FileBrowser
{
	class DirectoryNode : BaseFileNode {
		protected string _fullName;

		public DirectoryNode(string name, string fullName) {
			this.Text = name;
			_fullName = fullName;
			ImageKey = ImageFolder;
			SelectedImageKey = ImageFolderOpen;
			this.CanDragDrop = true;
		}

		protected string FullName	{
			get { return _fullName; }
      set { _fullName = value; }
		}
		protected internal override object DragDropData {
			get {
				// Only this folder's own files are included, not files in its subfolders.
				FileInfo[] files = FileProvider.GetFiles(new DirectoryInfo(_fullName));
				List<string> fileNames = new List<string>(files.Length);
				foreach(FileInfo f in files) {
					fileNames.Add(f.FullName);
				}
				return new FileDropClass(fileNames.ToArray());
			}
		}
		
		public override void PopulateChildren() {
			try {
				this.Nodes.Clear();
				DirectoryInfo dirInfo = new DirectoryInfo(_fullName);
 				DirectoryNode dirNode;
				FileNode fileNode;
				
				foreach(DirectoryInfo dir in dirInfo.GetDirectories()) {
					dirNode = new DirectoryNode(dir.Name, dir.FullName);
					this.Nodes.Add(dirNode);
				}
				foreach(FileInfo file in FileProvider.GetFiles(dirInfo)) {
					fileNode = new FileNode(file.Name, file.FullName);
					this.Nodes.Add(fileNode);
				}
				// The subfolder scan runs on another thread so the disk reads do not block the UI;
				// Prepare marshals each placeholder back to the UI thread.
				Thread thread = new Thread(new ThreadStart(() => { PrepareChildren();}));
				thread.Start();
			}
			catch(Exception ex) {
				MessageBox.Show(ex.Message, ApplicationEx.ProductTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
		}
    public override void PrepareChildren() {
			if(!CanHaveChildren || this.Nodes.Count == 0) {
				return;
			}
      foreach(BaseFileNode node in this.Nodes) {
        if(node is DirectoryNode) {
          DirectoryNode dirNode = node as DirectoryNode;
          // An unreadable subfolder, for example one that denies access, is skipped and gets no
          // placeholder, so it shows no expand marker.
          try {
            DirectoryInfo dir = new DirectoryInfo(dirNode.FullName);
            if((dir.GetDirectories().Length + FileProvider.GetFiles(dir).Length) > 0) {
              dirNode.Prepare();
            }
          }
          catch { }
        }
      }
		}
  }
}
