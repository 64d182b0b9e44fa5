/*
 * Explorer tree node for one view: it shows the view's display name, always has column, index and
 * trigger folder children, and its Script menu opens query windows for selects, Create and Drop.
 * Select scripts reuse ScriptType.TableSelect with the view as context, varying only the
 * ScriptContext arguments.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using DbStudio.Data;
using DbStudio.Data.Common.Script;
using DbStudio.Properties;

namespace DbStudio.ServerExplorer
{
    class ViewNode : BaseNode
    {
        Data.View _view;

        public ViewNode(Data.View view)
        {
            this.Text = view.DisplayName;
            this.ImageKey = ImageView;
            this.SelectedImageKey = ImageView;

            this.CanDragDrop = true;
            // Set so the three fixed folders below can be shown when the node is expanded.
            this.CanHaveChildren = true;

            _view = view;
        }

        public Data.View View
        {
            get { return _view; }
        }

        protected override IEnumerable<BaseNode> GetChildNodes(bool refresh)
        {
            List<BaseNode> childNodes = new List<BaseNode>();

            // Folders are yielded in this order: columns, indexes, triggers.
            childNodes.Add(new ColumnFolderNode(_view));
            childNodes.Add(new IndexFolderNode(_view));
            childNodes.Add(new TriggerFolderNode(_view));

            foreach (BaseNode childNode in childNodes)
            {
                yield return childNode;
            }
        }

        protected override void InitializeContextMenu()
        {
            ToolStripMenuItem scriptMenu = (ToolStripMenuItem)
                contextMenu.Items.Add("Script", Resources.Refresh);

            // Casting the added items gives access to DropDownItems, so Select nests under Script
            // and its options nest under Select.
            ToolStripMenuItem selectMenu = (ToolStripMenuItem)
                scriptMenu.DropDownItems.Add("Select");

            selectMenu.DropDownItems.Add("COUNT(1)", null, delegate
            {
                // The context's ScriptType property is 1 here and 2 for COUNT(*); the enum
                // argument stays TableSelect for both.
                CreateQueryWindow(ScriptType.TableSelect,
                    new ScriptContext(_view) { ScriptType = 1 });
            });

            selectMenu.DropDownItems.Add("COUNT(*)", null, delegate
            {
                CreateQueryWindow(ScriptType.TableSelect,
                    new ScriptContext(_view) { ScriptType = 2 });
            });

            selectMenu.DropDownItems.Add("-");

            selectMenu.DropDownItems.Add("10 Rows", null, delegate
            {
                // The second constructor argument carries the row count named by the menu item:
                // 10, 100, 1000 or 10000.
                CreateQueryWindow(ScriptType.TableSelect, new ScriptContext(_view, 10));
            });

            selectMenu.DropDownItems.Add("100 Rows", null, delegate
            {
                CreateQueryWindow(ScriptType.TableSelect, new ScriptContext(_view, 100));
            });

            selectMenu.DropDownItems.Add("1000 Rows", null, delegate
            {
                CreateQueryWindow(ScriptType.TableSelect, new ScriptContext(_view, 1000));
            });

            selectMenu.DropDownItems.Add("10000 Rows", null, delegate
            {
                CreateQueryWindow(ScriptType.TableSelect, new ScriptContext(_view, 10000));
            });

            selectMenu.DropDownItems.Add("-");

            selectMenu.DropDownItems.Add("All Rows", null, delegate
            {
                // All Rows uses the one-argument context with no row count, the same form as
                // Create and Drop.
                CreateQueryWindow(ScriptType.TableSelect,
                    new ScriptContext(_view));
            });

            scriptMenu.DropDownItems.Add("-");

            // Create and Drop sit after a separator in Script, beside the Select submenu.
            scriptMenu.DropDownItems.Add("Create", null, delegate
            {
                CreateQueryWindow(ScriptType.ViewCreate,
                    new ScriptContext(_view));
            });

            scriptMenu.DropDownItems.Add("Drop", null, delegate
            {
                CreateQueryWindow(ScriptType.ViewDrop,
                    new ScriptContext(_view));
            });
        }

        internal protected override bool IsDashboardNode
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// The view is the server child this node stands for.
        /// </summary>
        internal protected override IServerChild ServerChild
        {
            get { return _view; }
        }
    }
}
