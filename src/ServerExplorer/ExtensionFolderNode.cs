/*
 * Lists a database's extensions as ExtensionNode children. Its Script > Create entry opens a
 * new-extension query window with no script context, and the base menu items follow it.
 */
using System.Windows.Forms;
using DbStudio.Data;
using DbStudio.Data.Common.Script;
using System.Collections.Generic;

namespace DbStudio.ServerExplorer {
	class ExtensionFolderNode : FolderNode {
		IDatabase _database;
		
		public ExtensionFolderNode(IDatabase database) {
			_database = database;
			Text = "Extensions";
		}
		protected override IEnumerable<BaseNode> GetChildNodes(bool refresh) {
			foreach (var extension in _database.GetExtensions(refresh)) {
				// The cast throws InvalidCastException if GetExtensions returns an item that is
				// not an Extension.
				yield return new ExtensionNode((Extension)extension);
			}
		}

		protected override void InitializeContextMenu() {
			var menuScript = (ToolStripMenuItem)contextMenu.Items.Add("Script");
			menuScript.DropDownItems.Add("Create", null, (a, b) => {
				CreateQueryWindow(ScriptType.NewExtension, null);
			});
			base.InitializeContextMenu();
		}
	}
}
