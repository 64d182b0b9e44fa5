using System.Windows.Forms;
using DbStudio.Data;
using DbStudio.Data.Common;
using DbStudio.Data.Common.Script;
using System.Text;
using System.Collections.Generic;

namespace DbStudio.ServerExplorer {
    /// <summary>
    /// Folder listing the indexes of a table-like object.
    /// </summary>
    class IndexFolderNode : FolderNode {
        ISelectable _selectable;

        public IndexFolderNode(ISelectable selectable) {
            Text = "Indexes";
            _selectable = selectable;
            CanDragDrop = true;
            CanHaveChildren = true;
		}

        protected override IEnumerable<BaseNode> GetChildNodes(bool refresh) {
            var items = _selectable.GetIndexes(refresh);
            foreach (var item in items) {
                yield return new IndexNode(item);
            }
        }

		/// <summary>
		/// Drags the index names one per line. Like its sibling folders, it loads children with
		/// ExpandSync, so the names are present before the text is built.
		/// </summary>
		protected internal override object DragDropData {
			get {
				var buffer = new StringBuilder();
				if (!Loaded) {
					ExpandSync();
				}
				foreach (TreeNode node in Nodes) {
					var indexNode = node as IndexNode;
					if (indexNode != null) {
						buffer.AppendLine(indexNode.Name);
					}
				}
				return buffer.ToString();
			}
		}
	}
}
