/*
 * Lists a database's schemas as SchemaNode children. Its Script > Create entry opens a new-schema
 * query window without a context, ahead of the base menu items.
 */
using System.Windows.Forms;
using DbStudio.Data;
using DbStudio.Data.Common.Script;
using System.Collections.Generic;

namespace DbStudio.ServerExplorer {
	class SchemaFolderNode : FolderNode {
		IDatabase _database;
		
		public SchemaFolderNode(IDatabase database) {
			_database = database;
			Text = "Schemas";
		}
		protected override IEnumerable<BaseNode> GetChildNodes(bool refresh) {
			foreach (var schema in _database.GetSchemas(refresh)) {
				// The cast throws InvalidCastException for any item from GetSchemas that is not a
				// Schema.
				yield return new SchemaNode((Schema)schema);
			}
		}

		protected override void InitializeContextMenu() {
			var menuScript = (ToolStripMenuItem)contextMenu.Items.Add("Script");
			menuScript.DropDownItems.Add("Create", null, (a, b) => {
				CreateQueryWindow(ScriptType.NewSchema, null);
			});
			base.InitializeContextMenu();
		}
	}
}
