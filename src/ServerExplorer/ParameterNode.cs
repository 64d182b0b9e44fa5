/*
 * Wraps one parameter as a leaf node labelled with its ToString text and shown with the procedure
 * icon. Dragging it yields only the bare parameter name, which ParameterFolderNode also reads
 * through Name.
 */
using System.Windows.Forms;
using DbStudio.Data;
using DbStudio.Data.Common.Script;

namespace DbStudio.ServerExplorer {
	class ParameterNode : BaseNode {
		Parameter _parameter;

		public ParameterNode(Parameter parameter) {
			_parameter = parameter;
			Text = parameter.ToString();
			ImageKey = ImageProcedure;
			SelectedImageKey = ImageKey;
			CanHaveChildren = false;
			CanDragDrop = true;
		}

		protected internal override object DragDropData {
			get {
				return _parameter.Name;
			}
		}
		public string Name {
			get {
				return _parameter.Name;
			}
		}

		protected internal override IServerChild ServerChild {
			get {
				return _parameter;
			}
		}

	}
}
