/*
 * Lists a database's languages as LanguageNode children. Its Script > Create entry opens a
 * new-language query window with no script context, ahead of the base menu items.
 */
using System.Windows.Forms;
using DbStudio.Data;
using DbStudio.Data.Common.Script;
using System.Collections.Generic;

namespace DbStudio.ServerExplorer {
	class LanguageFolderNode : FolderNode {
		IDatabase _database;

		public LanguageFolderNode(IDatabase database) {
			_database = database;
			Text = "Languages";
		}
		protected override IEnumerable<BaseNode> GetChildNodes(bool refresh) {
			foreach (var language in _database.GetLanguages(refresh)) {
				// A returned item that is not a Language makes the cast throw
				// InvalidCastException.
				yield return new LanguageNode((Language)language);
			}
		}

		protected override void InitializeContextMenu() {
			var menuScript = (ToolStripMenuItem)contextMenu.Items.Add("Script");
			menuScript.DropDownItems.Add("Create", null, (a, b) => {
				CreateQueryWindow(ScriptType.NewLanguage, null);
			});
			base.InitializeContextMenu();
		}
	}
}
