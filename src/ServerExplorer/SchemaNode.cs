/*
 * Represents one schema as a dashboard node whose children are object folders chosen by the
 * server's feature provider. Its Script menu creates or drops the schema through a ScriptContext
 * around it.
 */
using System.Windows.Forms;
using DbStudio.Data;
using DbStudio.Data.Common;
using DbStudio.Data.Common.Script;
using System.Collections.Generic;

namespace DbStudio.ServerExplorer {
	class SchemaNode : BaseNode {
		Schema _schema;

		public SchemaNode(Schema schema) {
			_schema = schema;
			Text = _schema.Name;
			ImageKey = ImageSchema;
			SelectedImageKey = ImageSchema;
			CanDragDrop = true;
		}

		internal Schema Schema {
			get {
				return _schema;
			}
		}

		protected override IEnumerable<BaseNode> GetChildNodes(bool refresh) {
			// The folders are built fresh on each expansion, and the refresh flag is not used at
			// this level.
			var nodes = new List<BaseNode>();
			var dbFeatureProvider = Server.DbProvider.DbFeatureProvider;

			// The checks run in a fixed order, so the supported folders always come as table,
			// foreign table, view, procedure, then function. A provider that supports only View
			// and Function gives just those two folders, with the view folder first.
			if (dbFeatureProvider.IsFeatureSupported(DbFeature.Table)) {
				nodes.Add(new TableFolderNode(_schema));
			}

			if (dbFeatureProvider.IsFeatureSupported(DbFeature.ForeignTable)) {
				nodes.Add(new ForeignTableFolderNode(_schema));
			}

			if (dbFeatureProvider.IsFeatureSupported(DbFeature.View)) {
				nodes.Add(new ViewFolderNode(_schema));
			}

			if (dbFeatureProvider.IsFeatureSupported(DbFeature.StoredProcedure)) {
				nodes.Add(new ProcedureFolderNode(_schema));
			}

			if (dbFeatureProvider.IsFeatureSupported(DbFeature.Function)) {
				nodes.Add(new FunctionFolderNode(_schema));
			}
			
			foreach (var node in nodes) {
				yield return node;
			}
		}
		protected override void InitializeContextMenu() {
			var menuScript = (ToolStripMenuItem)contextMenu.Items.Add("Script");
			menuScript.DropDownItems.Add("Create", null, (a, b) => {
				CreateQueryWindow(ScriptType.SchemaCreate, new ScriptContext(Schema));
			});

			menuScript.DropDownItems.Add("Drop", null, (a, b) => {
				CreateQueryWindow(ScriptType.SchemaDrop, new ScriptContext(Schema));
			});
			base.InitializeContextMenu();
		}
		protected internal override bool IsDashboardNode {
			get {
				return true;
			}
		}

		protected internal override IServerChild ServerChild {
			get {
				return _schema;
			}
		}
	}
}
