/*
 * Explorer tree node for one stored procedure: it shows the procedure's display name, always has a
 * single parameter folder child, and its context menu offers Create and Drop scripts that open a
 * query window for the procedure.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using DbStudio.Data;
using DbStudio.Data.Common.Script;
using DbStudio.Properties;

namespace DbStudio.ServerExplorer
{
    class ProcedureNode : BaseNode
    {
        Procedure _procedure;
        Schema _schema;

        public ProcedureNode(Procedure procedure, Schema schema)
        {
            this.Text = procedure.DisplayName;
            this.ImageKey = ImageProcedure;
            this.SelectedImageKey = ImageProcedure;

            this.CanDragDrop = true;
            // Set so the node can be expanded to its parameter folder, the only child
            // GetChildNodes yields.
            this.CanHaveChildren = true;

            _procedure = procedure;
            _schema = schema;
        }

        public Procedure Procedure
        {
            get { return _procedure; }
        }

        protected override IEnumerable<BaseNode> GetChildNodes(bool refresh)
        {
            List<BaseNode> childNodes = new List<BaseNode>();

            childNodes.Add(new ParameterFolderNode(_procedure));

            foreach (BaseNode childNode in childNodes)
            {
                yield return childNode;
            }
        }

        protected override void InitializeContextMenu()
        {
            // Items.Add returns a ToolStripItem; the cast gives access to DropDownItems so Create
            // and Drop nest under Script.
            ToolStripMenuItem scriptMenu = (ToolStripMenuItem)
                contextMenu.Items.Add("Script", Resources.Refresh);

            // Each delegate builds its ScriptContext at click time from the Procedure property.
            scriptMenu.DropDownItems.Add("Create", null, delegate
            {
                CreateQueryWindow(ScriptType.ProcedureCreate,
                    new ScriptContext(this.Procedure));
            });

            scriptMenu.DropDownItems.Add("Drop", null, delegate
            {
                CreateQueryWindow(ScriptType.ProcedureDrop,
                    new ScriptContext(this.Procedure));
            });

            // Called last, so the base menu items follow the Script submenu.
            base.InitializeContextMenu();
        }

        internal protected override bool IsDashboardNode
        {
            get
            {
                return true;
            }
        }

        internal protected override IServerChild ServerChild
        {
            get { return _procedure; }
        }
    }
}
