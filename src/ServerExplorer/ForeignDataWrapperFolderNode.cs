/*
 * Lists a database's foreign data wrappers as ForeignDataWrapperNode children by casting each item
 * that GetForeignDataWrappers returns. The base context menu is kept unchanged.
 */
using System.Windows.Forms;
using DbStudio.Data;
using DbStudio.Data.Common.Script;
using System.Collections.Generic;

namespace DbStudio.ServerExplorer {
	class ForeignDataWrapperFolderNode : FolderNode {
		IDatabase _database;
		
		public ForeignDataWrapperFolderNode(IDatabase database) {
			_database = database;
			Text = "ForeignDataWrappers";
		}
		protected override IEnumerable<BaseNode> GetChildNodes(bool refresh) {
			foreach (var foreignDataWrapper in _database.GetForeignDataWrappers(refresh)) {
				// A failed cast throws InvalidCastException while the children are being
				// enumerated.
				yield return new ForeignDataWrapperNode((ForeignDataWrapper)foreignDataWrapper);
			}
		}

		protected override void InitializeContextMenu() {
			base.InitializeContextMenu();
		}
	}
}
