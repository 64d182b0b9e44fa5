/*
 * Lists a schema's foreign tables as ForeignTableNode children. The folder can be dragged as their
 * labels, one per line.
 */
using DbStudio.Data;
using DbStudio.Data.Common.Script;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

namespace DbStudio.ServerExplorer {
	class ForeignTableFolderNode : FolderNode {
		Schema _schema;

		public ForeignTableFolderNode(Schema schema) {
			_schema = schema;
			Text = "Foreign Tables";
			CanDragDrop = true;
		}

		protected override IEnumerable<BaseNode> GetChildNodes(bool refresh) {
			// Because this is an iterator, InitializeForeignTables runs only once enumeration
			// starts and only when refresh is true. Otherwise the cached ForeignTables list is
			// read.
			if (refresh) {
				_schema.InitializeForeignTables();
			}
			foreach (ForeignTable table in _schema.ForeignTables) {
				yield return new ForeignTableNode(table);
			}
		}

		protected internal override object DragDropData {
			get {
				StringBuilder buffer = new StringBuilder();
				if (!Loaded) {
					ExpandSync();
				}
				foreach (TreeNode node in Nodes) {
					ForeignTableNode tableNode = node as ForeignTableNode;
					if (tableNode != null) {
						// Each label ends with a line break, so two tables give two lines followed
						// by a trailing newline.
						buffer.AppendLine(tableNode.Text);
					}
				}
				return buffer.ToString();
			}
		}

		protected override void InitializeContextMenu() {
			base.InitializeContextMenu();
		}
	}
}
