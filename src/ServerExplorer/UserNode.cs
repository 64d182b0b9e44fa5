/*
 * Wraps one user as a leaf node labelled with the user name and exposes the user as its server
 * child. It overrides neither the drag data nor the context menu.
 */
using System.Windows.Forms;
using DbStudio.Data;
using DbStudio.Data.Common.Script;

namespace DbStudio.ServerExplorer {
    class UserNode : BaseNode {
        User _user;
        
        public UserNode(User user) {
            Text = user.Name;
            ImageKey = ImageUser;
            SelectedImageKey = ImageUser;
            CanDragDrop = true;
            CanHaveChildren = false;
			_user = user;

		}
		protected internal override IServerChild ServerChild {
			get {
				return _user;
			}
		}
	}
}
