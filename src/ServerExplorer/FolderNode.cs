/*
 * Base for grouping nodes that hold no data object. It uses the closed and open folder images,
 * marks itself a folder, and adds a Refresh item that repopulates the node, after a separator when
 * an override has already added items.
 */
using System.Windows.Forms;
using DbStudio.Properties;
using DbStudio.Data;

namespace DbStudio.ServerExplorer
{
    class FolderNode : BaseNode
    {
        public FolderNode()
        {
            this.ImageKey = ImageFolder;
            this.SelectedImageKey = ImageFolderOpen;
            this.IsFolderNode = true;
        }

        protected internal override IServerChild ServerChild
        {
            get { return null; }
        }

        protected override void InitializeContextMenu()
        {
            if (contextMenu.Items.Count > 0)
                contextMenu.Items.Add("-");

            contextMenu.Items.Add("Refresh", Resources.Refresh, RefreshNode);
        }
    }
}
