/*
 * Wraps one foreign data wrapper as a dashboard node labelled with its name, exposing the wrapper
 * as its server child.
 */
using System.Windows.Forms;
using DbStudio.Data;
using DbStudio.Data.Common.Script;
using DbStudio.Properties;
using System.Collections.Generic;

namespace DbStudio.ServerExplorer {
	class ForeignDataWrapperNode : BaseNode {
		ForeignDataWrapper _foreignDataWrapper;
		
		public ForeignDataWrapperNode(ForeignDataWrapper foreignDataWrapper) {
			_foreignDataWrapper = foreignDataWrapper;
			Text = _foreignDataWrapper.Name;
			ImageKey = ImageForeignDataWrapper;
			SelectedImageKey = ImageForeignDataWrapper;
			CanDragDrop = true;
		}

		internal ForeignDataWrapper ForeignDataWrapper {
			get {
				return _foreignDataWrapper;
			}
		}
		
		protected override IEnumerable<BaseNode> GetChildNodes(bool refresh) {
			// The list is never filled, so expanding this node yields no children whatever the
			// refresh flag is.
			var nodes = new List<BaseNode>();
			foreach (var node in nodes) {
				yield return node;
			}
		}
		/// <summary>
		/// Adds no menu items of its own and does not call the base version.
		/// </summary>
		protected override void InitializeContextMenu() {
			
		}
		protected internal override bool IsDashboardNode {
			get {
				return true;
			}
		}

		protected internal override IServerChild ServerChild {
			get {
				return  _foreignDataWrapper;
			}
		}
	}
}
