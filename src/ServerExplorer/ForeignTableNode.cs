/*
 * Wraps one foreign table as an expandable dashboard node with a single Columns folder child and a
 * Script > Select menu. Every menu entry opens a TableSelect query window, and the entries differ
 * only in the ScriptContext they pass, which picks a count form or a row limit.
 */
using System.Windows.Forms;
using DbStudio.Data;
using DbStudio.Data.Common.Script;
using DbStudio.Properties;

namespace DbStudio.ServerExplorer {
	class ForeignTableNode : BaseNode {
		/// <summary>
		/// Typed as Table although the constructor takes a ForeignTable. It is handed to
		/// ColumnFolderNode as an ISelectable and to each ScriptContext as the table to select
		/// from.
		/// </summary>
		Table _table;

		public ForeignTableNode(ForeignTable table) {
			Text = table.DisplayName;
			ImageKey = ImageForeignTable;
			SelectedImageKey = ImageForeignTable;
			CanDragDrop = true;
			CanHaveChildren = true;
			_table = table;
		}

		public Table Table {
			get {
				return _table;
			}
		}

        protected override System.Collections.Generic.IEnumerable<BaseNode> GetChildNodes(bool refresh) {
            // The column folder is built anew on each expansion, and the refresh flag is not used
            // here. ColumnFolderNode passes its own refresh flag on to GetColumns.
            var nodes = new System.Collections.Generic.List<BaseNode>();
            nodes.Add(new ColumnFolderNode(_table));
            foreach (BaseNode node in nodes) {
                yield return node;
            }
        }

        protected override void InitializeContextMenu() {
			var menuScript = (ToolStripMenuItem)contextMenu.Items.Add("Script", Resources.Refresh);
			var menuSelect = (ToolStripMenuItem)menuScript.DropDownItems.Add("Select");
			// The integer assigned to ScriptType tells the two count forms apart: 1 for the
			// COUNT(1) entry and 2 for the COUNT(*) entry.
			menuSelect.DropDownItems.Add("COUNT(1)", null, (a, b) => {
				CreateQueryWindow(ScriptType.TableSelect, new ScriptContext(Table) {ScriptType = 1 });
			});

			menuSelect.DropDownItems.Add("COUNT(*)", null, (a, b) => {
				CreateQueryWindow(ScriptType.TableSelect, new ScriptContext(Table) { ScriptType = 2 });
			});

			menuSelect.DropDownItems.Add("-");
			menuSelect.DropDownItems.Add("10 Rows", null, (a, b) => {
				// The second constructor argument is the row count shown in the label. "All Rows"
				// below uses the one-argument constructor, with no count.
				CreateQueryWindow(ScriptType.TableSelect, new ScriptContext(Table, 10));
			});

			menuSelect.DropDownItems.Add("100 Rows", null, (a, b) => {
				CreateQueryWindow(ScriptType.TableSelect, new ScriptContext(Table, 100));
			});

			menuSelect.DropDownItems.Add("1000 Rows", null, (a, b) => {
				CreateQueryWindow(ScriptType.TableSelect, new ScriptContext(Table, 1000));
			});

			menuSelect.DropDownItems.Add("10000 Rows", null, (a, b) => {
				CreateQueryWindow(ScriptType.TableSelect, new ScriptContext(Table, 10000));
			});

			menuSelect.DropDownItems.Add("-");
			menuSelect.DropDownItems.Add("All Rows", null, (a, b) => {
				CreateQueryWindow(ScriptType.TableSelect, new ScriptContext(Table));
			});
		}

		protected internal override bool IsDashboardNode {
			get {
				return true;
			}
		}
		protected internal override IServerChild ServerChild {
			get {
				return _table;
			}
		}
	}
}
