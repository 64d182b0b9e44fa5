/*
 * Wraps one trigger as a leaf node labelled by its name. That name is also the dragged text and
 * the Name that TriggerFolderNode reads.
 */
using System.Windows.Forms;
using DbStudio.Data;
using DbStudio.Data.Common.Script;

namespace DbStudio.ServerExplorer {
	class TriggerNode : BaseNode {
		Trigger _trigger;

		public TriggerNode(Trigger trigger) {
			_trigger = trigger;
			Text = _trigger.Name;
			ImageKey = ImageTrigger;
			SelectedImageKey = ImageKey;
			CanHaveChildren = false;
			CanDragDrop = true;
		}

		protected internal override object DragDropData {
			get {
				return _trigger.Name;
			}
		}
		public string Name {
			get {
				return _trigger.Name;
			}
		}

		protected internal override IServerChild ServerChild {
			get {
				return _trigger;
			}
		}

	}
}
