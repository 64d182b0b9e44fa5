/*
 * Shows a runnable object's parameters as ParameterNode children, fetched through GetParameters
 * with the refresh flag. The folder can be dragged as a comma-separated list of the parameter
 * names.
 */
using System.Windows.Forms;
using DbStudio.Data;
using DbStudio.Data.Common;
using DbStudio.Data.Common.Script;
using System.Text;
using System.Collections.Generic;

namespace DbStudio.ServerExplorer {
	class ParameterFolderNode : FolderNode {
		IRunnable _runnable;

		public ParameterFolderNode(IRunnable runnable) {
			Text = "Parameters";
			_runnable = runnable;
			CanDragDrop = true;
		}

		protected override IEnumerable<BaseNode> GetChildNodes(bool refresh) {
			var items = _runnable.GetParameters(refresh);
			foreach (var item in items) {
				yield return new ParameterNode(item);
			}
		}

		protected internal override object DragDropData {
			get {
				var sb = new StringBuilder();
				// Children are loaded synchronously first when needed. Parameters a and b give "a,
				// b", and a folder with no parameters gives an empty string.
				if (!Loaded) {
					ExpandSync();
				}
				foreach (TreeNode node in Nodes) {
					var child = node as ParameterNode;
					if (child != null) {
						if (sb.Length > 0) {
							sb.Append(", ");
						}
						sb.Append(child.Name);
					}
				}
				return sb.ToString();
			}
		}
	}
}
