/*
 * Shows the columns of a selectable object as ColumnNode children, fetched through GetColumns with
 * the refresh flag passed on. The folder can be dragged as a single comma-separated list of the
 * column names.
 */
using DbStudio.Data;
using DbStudio.Data.Common.Script;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

namespace DbStudio.ServerExplorer {
    class ColumnFolderNode : FolderNode {
        ISelectable _selectable;
        
        public ColumnFolderNode(ISelectable selectable) {
            Text = "Columns";
            _selectable = selectable;
            CanDragDrop = true;
        }

		protected override IEnumerable<BaseNode> GetChildNodes(bool refresh) {
			var items = _selectable.GetColumns(refresh);
			foreach (var item in items) {
				yield return new ColumnNode(item);
			}
		}

		protected internal override object DragDropData {
			get {
				var sb = new StringBuilder();
				if (!Loaded) {
					ExpandSync();
				}
				foreach (TreeNode node in Nodes) {
					var child = node as ColumnNode;
					if (child != null) {
						// The separator goes only before the second and later names, so columns id
						// and name give "id, name". An empty folder gives an empty string.
						if (sb.Length > 0) {
							sb.Append(", ");
						}
						sb.Append(child.Column.Name);
					}
				}
				return sb.ToString();
			}
		}
  }
}
