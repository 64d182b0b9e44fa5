/*
 * Tree node for a table. Expanding it shows three fixed folders for columns, indexes and triggers,
 * built anew on every population regardless of refresh. Its menu is built once and groups every
 * action under Script, each item opening a query window through CreateQueryWindow with a
 * ScriptType and a ScriptContext for the table. It is a dashboard node and exposes the table as
 * its ServerChild.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DbStudio.Data;
using DbStudio.Data.Common.Script;
using DbStudio.Properties;

namespace DbStudio.ServerExplorer
{
    class TableNode : BaseNode
    {
        Table _table;

        public TableNode(Table table)
        {
            Text = table.DisplayName;

            ImageKey = ImageTable;
            SelectedImageKey = ImageTable;
            CanDragDrop = true;
            CanHaveChildren = true;

            _table = table;
        }

        public Table Table
        {
            get { return _table; }
        }

        /// <summary>
        /// refresh is not used here; each call returns three new folder nodes for the table.
        /// </summary>
        protected override IEnumerable<BaseNode> GetChildNodes(bool refresh)
        {
            List<BaseNode> nodes = new List<BaseNode>();

            nodes.Add(new ColumnFolderNode(_table));
            nodes.Add(new IndexFolderNode(_table));
            nodes.Add(new TriggerFolderNode(_table));

            foreach (BaseNode node in nodes)
                yield return node;
        }

        /// <summary>
        /// TableNode derives straight from BaseNode, whose InitializeContextMenu adds nothing, so
        /// no Refresh item is added and this menu ends with Change Schema.
        /// </summary>
        protected override void InitializeContextMenu()
        {
            ToolStripMenuItem menuItem,submenuItem;

            menuItem = (ToolStripMenuItem)contextMenu.Items.Add("Script", Resources.Refresh);

            submenuItem = (ToolStripMenuItem)menuItem.DropDownItems.Add("Select");
            // The two count items differ only by the ScriptType value set on the context: 1 for
            // the COUNT(1) entry and 2 for COUNT(*).
            submenuItem.DropDownItems.Add("COUNT(1)", null, (a, b) => CreateQueryWindow(ScriptType.TableSelect, new ScriptContext(Table) { ScriptType = 1 }));
            submenuItem.DropDownItems.Add("COUNT(*)", null, (a, b) => CreateQueryWindow(ScriptType.TableSelect, new ScriptContext(Table) { ScriptType = 2 }));
            submenuItem.DropDownItems.Add("-");
            // The row-limited entries pass their number as the second ScriptContext argument,
            // matching the label, so 100 Rows passes 100; All Rows uses the one-argument
            // constructor with no number.
            submenuItem.DropDownItems.Add("10 Rows", null, (a, b) => CreateQueryWindow(ScriptType.TableSelect, new ScriptContext(Table, 10)));
            submenuItem.DropDownItems.Add("100 Rows", null, (a, b) => CreateQueryWindow(ScriptType.TableSelect, new ScriptContext(Table, 100)));
            submenuItem.DropDownItems.Add("1000 Rows", null, (a, b) => CreateQueryWindow(ScriptType.TableSelect, new ScriptContext(Table, 1000)));
            submenuItem.DropDownItems.Add("10000 Rows", null, (a, b) => CreateQueryWindow(ScriptType.TableSelect, new ScriptContext(Table, 10000)));
            submenuItem.DropDownItems.Add("-");
            submenuItem.DropDownItems.Add("All Rows", null, (a, b) => CreateQueryWindow(ScriptType.TableSelect, new ScriptContext(Table)));

            submenuItem = (ToolStripMenuItem)menuItem.DropDownItems.Add("Insert");
            submenuItem.DropDownItems.Add("Insert a row", null, (a, b) => CreateQueryWindow(ScriptType.TableInsert, new ScriptContext(Table)));
            submenuItem.DropDownItems.Add("-");
            // The same limits apply to generated insert data under ScriptType.TableInsertData,
            // while Insert a row uses TableInsert.
            submenuItem.DropDownItems.Add("10 Rows", null, (a, b) => CreateQueryWindow(ScriptType.TableInsertData, new ScriptContext(Table, 10)));
            submenuItem.DropDownItems.Add("100 Rows", null, (a, b) => CreateQueryWindow(ScriptType.TableInsertData, new ScriptContext(Table, 100)));
            submenuItem.DropDownItems.Add("1000 Rows", null, (a, b) => CreateQueryWindow(ScriptType.TableInsertData, new ScriptContext(Table, 1000)));
            submenuItem.DropDownItems.Add("10000 Rows", null, (a, b) => CreateQueryWindow(ScriptType.TableInsertData, new ScriptContext(Table, 10000)));
            submenuItem.DropDownItems.Add("-");
            submenuItem.DropDownItems.Add("All Rows", null, (a, b) => CreateQueryWindow(ScriptType.TableInsertData, new ScriptContext(Table)));


            // Update and Delete sit directly under Script beside the Select and Insert submenus;
            // separators split row actions, definition actions and naming actions.
            menuItem.DropDownItems.Add("Update", null, (a, b) => CreateQueryWindow(ScriptType.TableUpdate, new ScriptContext(Table)));
            menuItem.DropDownItems.Add("Delete", null, (a, b) => CreateQueryWindow(ScriptType.TableDelete, new ScriptContext(Table)));
            menuItem.DropDownItems.Add("-");
            menuItem.DropDownItems.Add("Create", null, (a, b) => CreateQueryWindow(ScriptType.TableCreate, new ScriptContext(Table)));
            menuItem.DropDownItems.Add("Alter", null, (a, b) => CreateQueryWindow(ScriptType.TableAlter, new ScriptContext(Table)));
            menuItem.DropDownItems.Add("Drop", null, (a, b) => CreateQueryWindow(ScriptType.TableDrop, new ScriptContext(Table)));
            menuItem.DropDownItems.Add("-");
            menuItem.DropDownItems.Add("Rename", null, (a, b) => CreateQueryWindow(ScriptType.TableRename, new ScriptContext(Table)));
            menuItem.DropDownItems.Add("Change Schema", null, (a, b) => CreateQueryWindow(ScriptType.TableChangeSchema, new ScriptContext(Table)));
        }

        /// <summary>
        /// FindImmediateDashboardNode returns this node for itself and for any descendant that has
        /// no nearer dashboard node.
        /// </summary>
        protected internal override bool IsDashboardNode { get => true; }

        protected internal override IServerChild ServerChild { get { return _table; } }
    }
}
