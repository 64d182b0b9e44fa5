/*
 * Wraps one extension as a leaf dashboard node, labelled with its full name and with its comment
 * as the tooltip. The Script menu's entries depend on whether the extension is installed, and each
 * entry opens a query window scripted from a ScriptContext around this extension.
 */
using System.Windows.Forms;
using DbStudio.Data;
using DbStudio.Data.Common.Script;

namespace DbStudio.ServerExplorer {
	class ExtensionNode : BaseNode {
		Extension _extension;
		
		public ExtensionNode(Extension extension) {
			_extension = extension;
			Text = _extension.FullName;
			ToolTipText = extension.Comment;
			ImageKey = ImageExtension;
			SelectedImageKey = ImageExtension;
			CanDragDrop = true;
			CanHaveChildren = false;
		}

		internal Extension Extension {
			get {
				return _extension;
			}
		}
		protected override void InitializeContextMenu() {
			var menuScript = (ToolStripMenuItem)contextMenu.Items.Add("Script");
			// An extension that is not installed offers only Create. An installed one offers Alter
			// and Drop instead and never Create.
			if (!_extension.IsInstalled) {
				menuScript.DropDownItems.Add("Create", null, (a, b) => {
					CreateQueryWindow(ScriptType.ExtensionCreate, new ScriptContext(Extension));
				});
			} else {
				menuScript.DropDownItems.Add("Alter", null, (a, b) => {
					CreateQueryWindow(ScriptType.ExtensionAlter, new ScriptContext(Extension));
				});

				menuScript.DropDownItems.Add("Drop", null, (a, b) => {
					CreateQueryWindow(ScriptType.ExtensionDrop, new ScriptContext(Extension));
				});
			}
			base.InitializeContextMenu();
		}
		protected internal override bool IsDashboardNode {
			get {
				return true;
			}
		}
		protected internal override IServerChild ServerChild {
			get {
				return _extension;
			}
		}

	}
}
