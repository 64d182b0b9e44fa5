/*
 * Groups the functions of one family under a single node. Expanding it lists the schema's
 * functions in that family as FunctionNode children, and its Script menu creates or drops the
 * family through a ScriptContext built from the schema and the family name.
 */
using System.Windows.Forms;
using DbStudio.Data;
using DbStudio.Data.Common.Script;
using DbStudio.Properties;
using System.Collections.Generic;

namespace DbStudio.ServerExplorer {
	class FunctionFamilyNode : BaseNode {
		string _functionFamily;
		Schema _schema;

		public FunctionFamilyNode(string functionFamily, Schema schema) {
			Text = functionFamily;
			_functionFamily = functionFamily;
			_schema = schema;
			ImageKey = ImageFunction;
			SelectedImageKey = ImageFunction;
			CanDragDrop = true;
			CanHaveChildren = true;
		}

		protected override IEnumerable<BaseNode> GetChildNodes(bool refresh) {
			// With refresh set, the whole schema's function list is reloaded, not only this
			// family's, before it is filtered by family name.
			if (refresh) {
				_schema.InitializeFunctions();
			}
			foreach (var function in _schema.GetFunctionsByFamily(_functionFamily)) {
				yield return new FunctionNode(function);
			}
		}

		protected override void InitializeContextMenu() {
			var menuScript = (ToolStripMenuItem)contextMenu.Items.Add("Script", Resources.Refresh);
			menuScript.DropDownItems.Add("Create", null, (a, b) => {
				CreateQueryWindow(ScriptType.FunctionFamilyCreate, new ScriptContext(_schema, _functionFamily));
			});

			menuScript.DropDownItems.Add("Drop", null, (a, b) => {
				CreateQueryWindow(ScriptType.FunctionFamilyDrop, new ScriptContext(_schema, _functionFamily));
			});
			base.InitializeContextMenu();
		}

		protected internal override bool IsDashboardNode {
			get {
				return true;
			}
		}

	}
}
