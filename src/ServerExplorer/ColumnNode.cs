/*
 * Wraps one column as a leaf node whose icon marks primary keys. Its label is the column's
 * ToString text, while its dragged text is only the bare column name.
 */
using System.Windows.Forms;
using DbStudio.Data;
using DbStudio.Data.Common.Script;

namespace DbStudio.ServerExplorer {
    class ColumnNode : BaseNode {
        Column _column;
		internal Column Column {
			get {
				return _column;
			}
		}
		public ColumnNode(Column column) {
			_column = column;
			Text = column.ToString();
			if (column.IsPrimaryKey) {
				ImageKey = ImagePrimaryKey;
			} else {
				ImageKey = ImageColumn;
			}
			SelectedImageKey = ImageKey;
			CanHaveChildren = false;
			CanDragDrop = true;
		}

		protected internal override object DragDropData {
			get {
				return _column.Name;
			}
		}
		protected internal override IServerChild ServerChild {
			get {
				return _column;
			}
		}
	}
}
