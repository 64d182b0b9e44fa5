/*
 * Wraps one index as a leaf node labelled by the index name. That name is also its dragged text
 * and the Name that IndexFolderNode reads when building the folder's drag text.
 */
using System;
using System.Windows.Forms;
using DbStudio.Data;
using DbStudio.Data.Common.Script;

namespace DbStudio.ServerExplorer {
    class IndexNode : BaseNode {
        Index _index;

        public IndexNode(Index index) {
			_index = index;
            Text = _index.Name;
			ImageKey = ImageTableIndex;
            SelectedImageKey = ImageKey;
            CanHaveChildren = false;
			CanDragDrop = true;
		}

		protected internal override object DragDropData {
			get {
				return _index.Name;
			}
		}
		public string Name {
			get {
				return _index.Name;
			}
		}

		protected internal override IServerChild ServerChild {
            get {
                return _index;
            }
        }

    }
}
