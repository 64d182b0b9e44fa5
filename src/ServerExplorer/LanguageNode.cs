/*
 * Wraps one language as a leaf dashboard node labelled with its full name. Its Script menu always
 * offers Create, Alter and Drop, whatever the language's state, and each entry opens a query
 * window scripted from a ScriptContext around this language.
 */
using System.Windows.Forms;
using DbStudio.Data;
using DbStudio.Data.Common.Script;

namespace DbStudio.ServerExplorer {
	class LanguageNode : BaseNode {
		Language _language;

		public LanguageNode(Language language) {
			_language = language;
			Text = _language.FullName;
			ImageKey = ImageLanguage;
			SelectedImageKey = ImageLanguage;
			CanDragDrop = true;
			CanHaveChildren = false;
		}

		internal Language Language {
			get {
				return _language;
			}
		}
		protected override void InitializeContextMenu() {
			var menuScript = (ToolStripMenuItem)contextMenu.Items.Add("Script");
			menuScript.DropDownItems.Add("Create", null, (a, b) => {
				CreateQueryWindow(ScriptType.LanguageCreate, new ScriptContext(Language));
			});

			menuScript.DropDownItems.Add("Alter", null, (a, b) => {
				CreateQueryWindow(ScriptType.LanguageAlter, new ScriptContext(Language));
			});

			menuScript.DropDownItems.Add("Drop", null, (a, b) => {
				CreateQueryWindow(ScriptType.LanguageDrop, new ScriptContext(Language));
			});
			// The base menu items are added after the three Script entries, so they appear below
			// them.
			base.InitializeContextMenu();
		}
		protected internal override bool IsDashboardNode {
			get {
				return true;
			}
		}
		protected internal override IServerChild ServerChild {
			get {
				return _language;
			}
		}
	}
}
