/*
 * Lists a schema's functions either as one FunctionFamilyNode per family or as flat FunctionNode
 * children, depending on whether the provider supports function overloads. The folder can be
 * dragged as the labels of those children, one per line, and its Script menu opens new-function
 * templates.
 */
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using DbStudio.Data;
using DbStudio.Data.Common;
using DbStudio.Data.Common.Script;
using DbStudio.Properties;

namespace DbStudio.ServerExplorer {
	class FunctionFolderNode : FolderNode {
		Schema _schema;

		public FunctionFolderNode(Schema schema) {
			_schema = schema;
			Text = "Functions";
			CanDragDrop = true;
		}

        protected override IEnumerable<BaseNode> GetChildNodes(bool refresh) {
            // The method is an iterator, so the reload happens only once enumeration begins. Both
            // branches then read the freshly loaded schema.
            if (refresh) {
                _schema.InitializeFunctions();
            }
            // With overloads supported, children are FunctionFamilyNode rather than FunctionNode;
            // DragDropData takes the text of either.
            if (Server.DbProvider.DbFeatureProvider.IsFeatureSupported(DbFeature.FunctionOverload)) {
                foreach (string functionFamily in _schema.GetFunctionFamilies()) {
                    yield return new FunctionFamilyNode(functionFamily, _schema);
                }
            } else {
                foreach (Function function in _schema.Functions) {
                    yield return new FunctionNode(function);
                }
            }
		}

		protected internal override object DragDropData {
			get {
				StringBuilder buffer = new StringBuilder();
				if (!Loaded) {
					ExpandSync();
				}
				foreach (TreeNode node in Nodes) {
					// The cast to BaseNode gives both operands of ?? a common type. A node of any
					// other type yields null and is skipped.
					BaseNode functionNode = node as FunctionNode ?? (BaseNode)(node as FunctionFamilyNode);
					if (functionNode != null) {
						buffer.AppendLine(functionNode.Text);
					}
				}
				return buffer.ToString();
			}
		}

		protected override void InitializeContextMenu() {
			var menuScript = (ToolStripMenuItem)contextMenu.Items.Add("Script", Resources.Refresh);
			menuScript.DropDownItems.Add("New Function (returns Integer)", null, (a, b) => {
				// The integer chooses the template: 1 for the Integer-returning entry and 2 for
				// the Table-returning one, matching the labels.
				CreateQueryWindow(ScriptType.NewFunction, new ScriptContext(_schema, 1));
			});
			menuScript.DropDownItems.Add("New Function (returns Table)", null, (a, b) => {
				CreateQueryWindow(ScriptType.NewFunction, new ScriptContext(_schema, 2));
			});
			base.InitializeContextMenu();
		}
	}
}
