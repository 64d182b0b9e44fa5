/*
 * Folder node that lists a server's databases, making a DatabaseNode for each one returned;
 * refresh is passed on to GetDatabases, so the folder's Refresh item reaches the server's database
 * list.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using DbStudio.Data;

namespace DbStudio.ServerExplorer
{
    class DatabaseFolderNode : FolderNode
    {
        IServer _server;

        public DatabaseFolderNode(IServer server)
        {
            _server = server;
            this.Text = "Databases";
        }

        protected override IEnumerable<BaseNode> GetChildNodes(bool refresh)
        {
            IDatabase[] databases = _server.GetDatabases(refresh);

            foreach (IDatabase d in databases)
                yield return new DatabaseNode(d);
        }
    }
}
