/*
 * Views folder under a schema: it yields one ViewNode per view in the schema, reloading the
 * schema's views first when a refresh is asked, offers a New View script, and gives the names of
 * its view children as drag data.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using DbStudio.Data;
using DbStudio.Data.Common.Script;
using DbStudio.Properties;

namespace DbStudio.ServerExplorer
{
    class ViewFolderNode : FolderNode
    {
        Schema Schema
        {
            get;
            set;
        }

        public ViewFolderNode(Schema schema)
        {
            this.Schema = schema;
            this.Text = "Views";

            this.CanDragDrop = true;
        }

        protected override IEnumerable<BaseNode> GetChildNodes(bool refresh)
        {
            // Without refresh, the views the schema already holds are reused.
            if (refresh)
            {
                Schema.InitializeViews();
            }
            foreach (Data.View item in Schema.Views)
            {
                yield return new ViewNode(item);
            }
        }

        internal protected override object DragDropData
        {
            get
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();

                // An unexpanded folder has no child nodes yet, so it is loaded synchronously
                // before its children are read.
                if (!this.Loaded)
                {
                    this.ExpandSync();
                }

                foreach (TreeNode node in this.Nodes)
                {
                    ViewNode viewNode = node as ViewNode;
                    if (viewNode != null)
                    {
                        // Each name ends with a newline, so views a and b give "a", newline, "b",
                        // newline; an empty folder gives an empty string.
                        sb.AppendLine(viewNode.Text);
                    }
                }

                return sb.ToString();
            }
        }

        protected override void InitializeContextMenu()
        {
            ToolStripMenuItem viewMenu = (ToolStripMenuItem)
                contextMenu.Items.Add("Script", Resources.Refresh);

            viewMenu.DropDownItems.Add("New View", null, delegate
            {
                CreateQueryWindow(ScriptType.NewView,
                    new ScriptContext(Schema));
            });

            base.InitializeContextMenu();
        }

    }
}
