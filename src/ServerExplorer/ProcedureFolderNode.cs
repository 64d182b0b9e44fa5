/*
 * Lists a schema's stored procedures as ProcedureNode children, each of which is also given the
 * schema. The folder can be dragged as their labels, one per line, and its Script entries open
 * new-procedure templates.
 */
using DbStudio.Data;
using DbStudio.Data.Common.Script;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

namespace DbStudio.ServerExplorer {
	class ProcedureFolderNode : FolderNode {
		Schema _schema;

		public ProcedureFolderNode(Schema schema) {
			_schema = schema;
			Text = "Procedures";
			CanDragDrop = true;
		}

		protected override IEnumerable<BaseNode> GetChildNodes(bool refresh) {
			// Because this is an iterator, the reload runs only once enumeration begins. Without
			// refresh, the cached Procedures list is read.
			if (refresh) {
				_schema.InitializeProcedures();
			}
			foreach (Procedure procedure in _schema.Procedures) {
				yield return new ProcedureNode(procedure, _schema);
			}
		}

		protected internal override object DragDropData {
			get {
				StringBuilder buffer = new StringBuilder();
				if (!Loaded) {
					ExpandSync();
				}
				foreach (TreeNode node in Nodes) {
					ProcedureNode procedureNode = node as ProcedureNode;
					if (procedureNode != null) {
						buffer.AppendLine(procedureNode.Text);
					}
				}
				return buffer.ToString();
			}
		}

		protected override void InitializeContextMenu() {
			var menuScript = (ToolStripMenuItem)contextMenu.Items.Add("Script", Properties.Resources.Refresh);
			menuScript.DropDownItems.Add("New Procedure (returns Integer)", null, (a, b) => {
				// The integer picks the template: 1 for the Integer-returning entry and 2 for the
				// Table-returning one, following the same scheme as the function folder.
				CreateQueryWindow(ScriptType.NewProcedure, new ScriptContext(_schema, 1));
			});
			menuScript.DropDownItems.Add("New Procedure (returns Table)", null, (a, b) => {
				CreateQueryWindow(ScriptType.NewProcedure, new ScriptContext(_schema, 2));
			});
			base.InitializeContextMenu();
		}
	}
}
