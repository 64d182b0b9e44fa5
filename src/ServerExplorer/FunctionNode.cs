/*
 * Tree node for a database function. Its only child is a ParameterFolderNode for the function,
 * made anew on each population whatever refresh says. Its menu offers Create and Drop scripts that
 * open a query window through CreateQueryWindow with the function as context, and it counts as a
 * dashboard node that exposes the function as its ServerChild.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DbStudio.Properties;
using DbStudio.Data;
using DbStudio.Data.Common.Script;

namespace DbStudio.ServerExplorer
{
    class FunctionNode : BaseNode
    {
        Function _function;

        public FunctionNode(Function function)
        {
            this.Text = function.DisplayName;

            this.ImageKey = ImageFunction;
            this.SelectedImageKey = ImageFunction;
            this.CanDragDrop = true;
            this.CanHaveChildren = true;

            _function = function;
        }

        public Function Function { get { return _function; } }

        protected override IEnumerable<BaseNode> GetChildNodes(bool refresh)
        {
            List<BaseNode> nodes = new List<BaseNode>();

            nodes.Add(new ParameterFolderNode(_function));

            foreach (BaseNode node in nodes)
                yield return node;
        }

        protected override void InitializeContextMenu()
        {
            ToolStripMenuItem menuItem;

            menuItem = (ToolStripMenuItem)contextMenu.Items.Add("Script", Resources.Refresh);

            menuItem.DropDownItems.Add("Create", null, (a, b) => CreateQueryWindow(ScriptType.FunctionCreate, new ScriptContext(Function)));
            menuItem.DropDownItems.Add("Drop", null, (a, b) => CreateQueryWindow(ScriptType.FunctionDrop, new ScriptContext(Function)));

            // BaseNode's InitializeContextMenu adds nothing, so the menu holds only the Script
            // submenu.
            base.InitializeContextMenu();
        }

        protected internal override bool IsDashboardNode { get => true; }

        protected internal override IServerChild ServerChild { get { return _function; } }
    }
}
