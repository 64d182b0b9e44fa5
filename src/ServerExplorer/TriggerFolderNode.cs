/*
 * Shows a selectable object's triggers as TriggerNode children fetched through GetTriggers. The
 * folder can be dragged as the trigger names, one per line.
 */
using System.Windows.Forms;
using DbStudio.Data;
using DbStudio.Data.Common;
using DbStudio.Data.Common.Script;
using System.Text;
using System.Collections.Generic;

namespace DbStudio.ServerExplorer {
	class TriggerFolderNode : FolderNode {
		ISelectable _selectable;

		public TriggerFolderNode(ISelectable selectable) {
			Text = "Triggers";
			_selectable = selectable;
			CanDragDrop = true;
			CanHaveChildren = true;
		}

		protected override IEnumerable<BaseNode> GetChildNodes(bool refresh) {
			var items = _selectable.GetTriggers(refresh);
			foreach (var item in items) {
				yield return new TriggerNode(item);
			}
		}

		protected internal override object DragDropData {
			get {
				var sb = new StringBuilder();
				// Loads the children synchronously when needed so the loop sees them. Each name
				// ends with a line break, including the last one.
				if (!Loaded) {
					ExpandSync();
				}
				foreach (TreeNode node in Nodes) {
					var child = node as TriggerNode;
					if (child != null) {
						sb.AppendLine(child.Name);
					}
				}
				return sb.ToString();
			}
		}
	}
}
