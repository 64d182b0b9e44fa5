/*
 * Folder node that lists a schema's tables as TableNodes, reloading the schema's table list first
 * when refreshed. Dragging it expands it synchronously if needed and drops the table names one per
 * line, and its menu adds a New Table script for the schema before FolderNode's Refresh item.
 */
using DbStudio.Data;
using DbStudio.Data.Common.Script;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

namespace DbStudio.ServerExplorer
{
    class TableFolderNode : FolderNode
    {
        Schema _schema;

        public TableFolderNode(Schema schema)
        {
            _schema = schema;

            this.Text = "Tables";
            this.CanDragDrop = true;
        }

        protected override IEnumerable<BaseNode> GetChildNodes(bool refresh)
        {
            if (refresh)
                _schema.InitializeTables();

            foreach (Table t in _schema.Tables)
                yield return new TableNode(t);
        }

        protected internal override object DragDropData
        {
            get
            {
                StringBuilder sb = new StringBuilder();

                // ExpandSync populates before returning, so Nodes holds the TableNodes when read
                // below; an unexpanded folder would hold only its placeholder and give an empty
                // string.
                if (!Loaded) ExpandSync();

                foreach (TreeNode node in Nodes)
                {
                    TableNode table = node as TableNode;

                    if (table != null)
                        sb.AppendLine(table.Text);
                }

                return sb.ToString();
            }
        }

        protected override void InitializeContextMenu()
        {
            ToolStripMenuItem menuItem;

            menuItem = (ToolStripMenuItem)contextMenu.Items.Add("Script", DbStudio.Properties.Resources.Refresh);

            menuItem.DropDownItems.Add("New Table", null, (a, b) => CreateQueryWindow(ScriptType.NewTable, new ScriptContext(_schema)));

            base.InitializeContextMenu();
        }
    }
}
