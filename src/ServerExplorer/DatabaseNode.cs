/*
 * Explorer tree node for one database: its label and icon come from the database name, and its
 * children are folder nodes chosen by the features the server's provider reports, so a provider
 * without schemas, foreign data wrappers, extensions or languages gets no folder for them.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using DbStudio.Data;
using DbStudio.Data.Common;
using DbStudio.Data.Common.Script;
using DbStudio.Properties;

namespace DbStudio.ServerExplorer
{
    class DatabaseNode : BaseNode
    {
        IDatabase _database;

        public DatabaseNode(IDatabase database)
        {
            _database = database;

            this.Text = _database.Name;
            this.ImageKey = ImageDatabase;
            this.SelectedImageKey = ImageDatabase;
            this.CanDragDrop = true;
        }

        internal IDatabase Database
        {
            get { return _database; }
        }

        protected override IEnumerable<BaseNode> GetChildNodes(bool refresh)
        {
            List<BaseNode> childNodes = new List<BaseNode>();
            // The feature checks below run each time the children are enumerated, not when the
            // node is constructed.
            IDbFeatureProvider featureProvider = Server.DbProvider.DbFeatureProvider;

            if (featureProvider.IsFeatureSupported(DbFeature.Schema))
            {
                // Folders are added in a fixed order (schema, foreign data wrapper, extension,
                // language), which is the order they are yielded.
                childNodes.Add(new SchemaFolderNode(_database));
            }

            if (featureProvider.IsFeatureSupported(DbFeature.ForeignDataWrapper))
            {
                childNodes.Add(new ForeignDataWrapperFolderNode(_database));
            }

            if (featureProvider.IsFeatureSupported(DbFeature.Extension))
            {
                childNodes.Add(new ExtensionFolderNode(_database));
            }

            if (featureProvider.IsFeatureSupported(DbFeature.Language))
            {
                childNodes.Add(new LanguageFolderNode(_database));
            }

            foreach (BaseNode childNode in childNodes)
            {
                yield return childNode;
            }
        }

        internal protected override bool IsDashboardNode
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// The database itself is the server child this node stands for.
        /// </summary>
        internal protected override IServerChild ServerChild
        {
            get { return _database; }
        }
    }
}
