/*
 * Stands for a database's users. It produces no child nodes itself, and its drag text is the
 * labels of any UserNode children, one per line.
 */
using DbStudio.Data;
using DbStudio.Data.Common.Script;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

namespace DbStudio.ServerExplorer {
    class UserFolderNode : FolderNode {
        IDatabase _database;
        
        public UserFolderNode(IDatabase database) {
            _database = database;
            Text = "Users";
			CanDragDrop = true;
		}

		protected override IEnumerable<BaseNode> GetChildNodes(bool refresh) {
			return null;
		}

		protected internal override object DragDropData {
			get {
				StringBuilder buffer = new StringBuilder();
				if (!Loaded) {
					Expand();
				}
				// Only UserNode children contribute a line; any other node is skipped.
				foreach (TreeNode node in Nodes) {
					UserNode userNode = node as UserNode;
					if (userNode != null) {
						buffer.AppendLine(userNode.Text);
					}
				}
				return buffer.ToString();
			}
		}
	}
}
