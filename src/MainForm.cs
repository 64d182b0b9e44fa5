/*
 * Builds the main window, its menus and its docked tool panes, and routes their requests to query
 * windows through NewQuery and OpenFile. When shown, it checks the EULA, reconnects the servers
 * saved at the last close, recreates the saved query windows and opens the requested files. On
 * close it writes the query windows, the names of connected servers and the dock layout. The four
 * tool panes are built once in the constructor and are looked up by persist string when a saved
 * layout is loaded. Menu commands that edit or run text act on the active query window and do
 * nothing when there is none.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DbStudio.Core;
using DbStudio.Core.Persistence;
using DbStudio.Data;
using DbStudio.Data.Common;
using DbStudio.FileBrowser;
using DbStudio.Gui;
using DbStudio.ServerExplorer;
using DbStudio.TextEditor;
using WeifenLuo.WinFormsUI.Docking;

namespace DbStudio
{
    /// <summary>
    /// The main window: a menu and a DockPanel holding Server Explorer, File Browser, Dashboard and
    /// Errors around the query windows. The layout, the open query windows and the connected
    /// servers are saved on close and come back at the next start.
    /// </summary>
    internal class MainForm : Form
    {
        /// <summary>
        /// Held for Instance; a disposed window is replaced rather than reused.
        /// </summary>
        private static MainForm _instance;

        private DockPanel dockPanel;
        private MenuStrip menuStrip;
        private ToolStripMenuItem recentFilesMenu;
        private ErrorForm _errorForm;
        private DashboardForm _dashboardForm;
        private ServerExplorerView _serverExplorerView;
        private FileBrowserView _fileBrowserView;
        /// <summary>
        /// Docked wrappers around the two views; the views stay the same objects whether their pane
        /// is shown or hidden.
        /// </summary>
        private ToolWindow _serverExplorer;
        private ToolWindow _fileBrowser;

        internal event EventHandler Ready;

        internal static MainForm Instance
        {
            get
            {
                // After the window is closed and disposed, the next call builds a fresh one, which
                // loads the layout again in its constructor.
                if (_instance == null || _instance.IsDisposed)
                    _instance = new MainForm();
                return _instance;
            }
        }

        private MainForm()
        {
            this.Text = ApplicationEx.ProductTitle;
            this.Size = new Size(1100, 750);
            this.StartPosition = FormStartPosition.CenterScreen;

            dockPanel = new DockPanel();
            dockPanel.Dock = DockStyle.Fill;
            dockPanel.DocumentStyle = DocumentStyle.DockingWindow;
            // GeneralOptions.ThemeName is read only here, so a changed theme shows only in a
            // window built later.
            dockPanel.Theme = CreateTheme(GeneralOptions.ThemeName);
            dockPanel.AllowDrop = true;
            // Only drag data holding a FileDropClass is accepted; for anything else the cursor
            // shows no drop and DragDrop is not raised.
            dockPanel.DragEnter += (s, e) => e.Effect = e.Data.GetDataPresent(typeof(FileDropClass)) ? DragDropEffects.Copy : DragDropEffects.None;
            dockPanel.DragDrop += DockPanel_DragDrop;

            menuStrip = new MenuStrip();
            this.MainMenuStrip = menuStrip;
            this.Controls.Add(dockPanel);
            // Because it is added after the dock panel, the menu strip is docked first, so the
            // Fill panel takes the space below it rather than lying under the strip.
            this.Controls.Add(menuStrip);

            _errorForm = new ErrorForm();
            _dashboardForm = new DashboardForm();
            // The dashboard asks for every other document to close; the form it names is left
            // open.
            _dashboardForm.CloseAllButThis += (s, e) => CloseAllDocumentsBut(e.ExcludedForm);

            _serverExplorerView = new ServerExplorerView { Dock = DockStyle.Fill };
            _serverExplorerView.NewQueryWindowRequest += ServerExplorerView_NewQueryWindowRequest;
            _serverExplorerView.AfterSelect += ServerExplorerView_AfterSelect;
            _serverExplorer = new ToolWindow("ServerExplorer", "Server Explorer", _serverExplorerView);

            _fileBrowserView = new FileBrowserView { Dock = DockStyle.Fill };
            _fileBrowserView.OpenFile += FileBrowserView_OpenFile;
            _fileBrowser = new ToolWindow("FileBrowser", "File Browser", _fileBrowserView);

            InitializeMenu();
            // Must come after the tool panes above are built, because a saved layout is mapped
            // back onto those objects.
            InitializeToolWindows();
        }

        internal ErrorForm ErrorForm
        {
            get { return _errorForm; }
        }

        internal QueryForm ActiveQueryForm
        {
            // Null when no document is active, or when the active one is not a query window, such
            // as the dashboard.
            get { return dockPanel.ActiveDocument as QueryForm; }
        }

        internal QueryForm[] QueryForms
        {
            // Each call returns a new array, so callers may close windows while walking it.
            get { return dockPanel.Documents.OfType<QueryForm>().ToArray(); }
        }

        /// <summary>
        /// Maps a stored theme name such as "VS 2015 (Dark)" to its theme; an unknown name gives the
        /// default "VS 2015 (Light)".
        /// </summary>
        internal static ThemeBase CreateTheme(string themeName)
        {
            // Matching is exact and case-sensitive, so "vs 2015 (dark)" gives the light theme.
            switch (themeName)
            {
                case "VS 2005": return new VS2005Theme();
                case "VS 2012 (Light)": return new VS2012LightTheme();
                case "VS 2012 (Dark)": return new VS2012DarkTheme();
                case "VS 2012 (Blue)": return new VS2012BlueTheme();
                case "VS 2013 (Light)": return new VS2013LightTheme();
                case "VS 2013 (Dark)": return new VS2013DarkTheme();
                case "VS 2013 (Blue)": return new VS2013BlueTheme();
                case "VS 2015 (Dark)": return new VS2015DarkTheme();
                case "VS 2015 (Blue)": return new VS2015BlueTheme();
                default: return new VS2015LightTheme();
            }
        }

        #region Menu

        private ToolStripMenuItem AddMenu(string text)
        {
            ToolStripMenuItem menu = new ToolStripMenuItem(text);
            menuStrip.Items.Add(menu);
            return menu;
        }

        /// <summary>
        /// Keys.None leaves the item without a shortcut; a null handler suits an item that only
        /// holds a submenu.
        /// </summary>
        private static ToolStripMenuItem AddItem(ToolStripMenuItem menu, string text, Image image, Keys keys, EventHandler onClick)
        {
            ToolStripMenuItem item = new ToolStripMenuItem(text, image, onClick);
            item.ShortcutKeys = keys;
            menu.DropDownItems.Add(item);
            return item;
        }

        private void OnEditor(Action<DbStudioEditorControl> action)
        {
            // Edit commands do nothing when no query window is active.
            if (ActiveQueryForm != null)
                action(ActiveQueryForm.Editor);
        }

        private void InitializeMenu()
        {
            ToolStripMenuItem fileMenu = AddMenu("&File");
            // The new window takes the server selected in Server Explorer at the moment of the
            // click.
            AddItem(fileMenu, "&New Query", Properties.Resources.NewQueryWindow, Keys.Control | Keys.N, (s, e) => NewQuery(_serverExplorerView.SelectedServer));
            AddItem(fileMenu, "&Open...", Properties.Resources.Open, Keys.Control | Keys.O, (s, e) => OpenFileDialog());
            // The null-conditional call makes Save, Save As and Close do nothing when no query
            // window is active.
            AddItem(fileMenu, "&Save", Properties.Resources.Save, Keys.Control | Keys.S, (s, e) => ActiveQueryForm?.Save());
            AddItem(fileMenu, "Save &As...", null, Keys.None, (s, e) => ActiveQueryForm?.SaveAs());
            AddItem(fileMenu, "&Close", null, Keys.None, (s, e) => ActiveQueryForm?.Close());
            fileMenu.DropDownItems.Add(new ToolStripSeparator());
            recentFilesMenu = AddItem(fileMenu, "&Recent Files", null, Keys.None, null);
            // The recent list is rebuilt each time the File menu opens, so it includes files
            // opened since the menu was last shown.
            fileMenu.DropDownOpening += (s, e) => LoadRecentFiles();
            fileMenu.DropDownItems.Add(new ToolStripSeparator());
            AddItem(fileMenu, "E&xit", null, Keys.None, (s, e) => this.Close());

            ToolStripMenuItem editMenu = AddMenu("&Edit");
            AddItem(editMenu, "Cu&t", Properties.Resources.EditCut, Keys.None, (s, e) => OnEditor(ed => ed.Cut()));
            AddItem(editMenu, "&Copy", Properties.Resources.EditCopy, Keys.None, (s, e) => OnEditor(ed => ed.Copy()));
            AddItem(editMenu, "&Paste", Properties.Resources.EditPaste, Keys.None, (s, e) => OnEditor(ed => ed.Paste()));
            AddItem(editMenu, "Select &All", null, Keys.None, (s, e) => OnEditor(ed => ed.SelectAll()));
            editMenu.DropDownItems.Add(new ToolStripSeparator());
            AddItem(editMenu, "&Find...", null, Keys.None, (s, e) => OnEditor(ed => ed.ShowFindDialog()));
            AddItem(editMenu, "Find &Next", null, Keys.None, (s, e) => OnEditor(ed => ed.FindNext()));
            editMenu.DropDownItems.Add(new ToolStripSeparator());
            AddItem(editMenu, "&Upper Case", null, Keys.None, (s, e) => OnEditor(ed => ed.MakeSelectionUppercase()));
            AddItem(editMenu, "&Lower Case", null, Keys.None, (s, e) => OnEditor(ed => ed.MakeSelectionLowercase()));
            AddItem(editMenu, "Select Li&ne", null, Keys.None, (s, e) => OnEditor(ed => ed.SelectLine(ed.CurrentLine, false)));

            ToolStripMenuItem viewMenu = AddMenu("&View");
            AddItem(viewMenu, "&Server Explorer", Properties.Resources.ServerExplorer, Keys.None, (s, e) => _serverExplorer.Show(dockPanel));
            AddItem(viewMenu, "&File Browser", Properties.Resources.FileBrowser, Keys.None, (s, e) => _fileBrowser.Show(dockPanel));
            AddItem(viewMenu, "&Dashboard", null, Keys.None, (s, e) => _dashboardForm.Show(dockPanel));
            AddItem(viewMenu, "&Errors", null, Keys.None, (s, e) => _errorForm.Show(dockPanel));

            ToolStripMenuItem serverMenu = AddMenu("&Server");
            AddItem(serverMenu, "&Connect...", Properties.Resources.ServerConnect, Keys.None, (s, e) => ShowConnectForm());
            AddItem(serverMenu, "&Disconnect", Properties.Resources.ServerDisconnect, Keys.None, (s, e) => _serverExplorerView.Disconnect());
            AddItem(serverMenu, "&Remove", Properties.Resources.Delete, Keys.None, (s, e) => _serverExplorerView.RemoveConnection());
            AddItem(serverMenu, "Disconnect &All", null, Keys.None, (s, e) => _serverExplorerView.DisconnectAll());

            ToolStripMenuItem queryMenu = AddMenu("&Query");
            // F5 runs the active window's text; when no query window is active, the key does
            // nothing.
            AddItem(queryMenu, "&Execute", Properties.Resources.QueryRun, Keys.F5, (s, e) => ActiveQueryForm?.Execute());
            AddItem(queryMenu, "&Stop", Properties.Resources.QueryStop, Keys.None, (s, e) => ActiveQueryForm?.Stop());

            ToolStripMenuItem toolsMenu = AddMenu("&Tools");
            AddItem(toolsMenu, "&Options...", Properties.Resources.Options, Keys.None, (s, e) => ShowOptions());
        }

        private void LoadRecentFiles()
        {
            // Old items are removed first; otherwise each opening of the menu would append the
            // whole list again.
            recentFilesMenu.DropDownItems.Clear();
            // Each pass of foreach has its own variable, so each item opens its own file; OpenFile
            // then moves that file back to the top of the list.
            foreach (string fileName in FileService.RecentOpen.RecentFiles)
                recentFilesMenu.DropDownItems.Add(fileName, null, (s, e) => OpenFile(fileName, _serverExplorerView.SelectedServer));
            // An empty list leaves Recent Files greyed out.
            recentFilesMenu.Enabled = recentFilesMenu.DropDownItems.Count > 0;
        }

        #endregion

        #region Commands

        internal void ShowConnectForm()
        {
            using (ConnectForm connectForm = new ConnectForm())
            {
                // Only a confirmed dialog adds the server; Cancel leaves Server Explorer
                // unchanged.
                if (connectForm.ShowDialog(this) == DialogResult.OK)
                    _serverExplorerView.AddServer(connectForm.Connection, true);
            }
        }

        internal void ShowOptions()
        {
            using (OptionsForm optionsForm = new OptionsForm())
            {
                // Saving happens inside the dialog on OK; nothing here reads the result.
                optionsForm.ShowDialog(this);
            }
        }

        internal QueryForm NewQuery(IServer server)
        {
            QueryForm queryForm = new QueryForm(server);
            // A name a restored window already has is skipped, so each window keeps its own copy.
            while (QueryForms.Any(q => q.FileName == queryForm.FileName))
                queryForm.FileName = QueryForm.NewFileName();
            // Shown as a document tab beside the other documents.
            queryForm.Show(dockPanel, DockState.Document);
            return queryForm;
        }

        /// <summary>
        /// A file already open is brought to the front instead of being opened again.
        /// </summary>
        internal QueryForm OpenFile(string filePath, IServer server)
        {
            // Full paths let a relative name and an absolute name for the same file match, and the
            // comparison ignores case, so C:\A.sql and c:\a.sql count as one file.
            string fullPath = Path.GetFullPath(filePath);
            QueryForm queryForm = QueryForms.FirstOrDefault(q => string.Equals(q.FilePath, fullPath, StringComparison.OrdinalIgnoreCase));
            if (queryForm == null)
            {
                queryForm = NewQuery(server);
                // A file that is not yet open gets a new window first, then its text.
                queryForm.LoadFile(fullPath);
            }
            queryForm.Activate();
            // Whether it was found open or newly loaded, the file moves to the top of the recent
            // list.
            FileService.RecentOpen.AddLastFile(fullPath);
            return queryForm;
        }

        private void OpenFileDialog()
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                // The first filter, .sql files, is the one selected when the dialog opens.
                dialog.Filter = "SQL files (*.sql)|*.sql|All files (*.*)|*.*";
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    OpenFile(dialog.FileName, _serverExplorerView.SelectedServer);
            }
        }

        private void CloseAllDocumentsBut(Form excludedForm)
        {
            // Copied to an array because closing a document changes Documents during the loop.
            foreach (IDockContent content in dockPanel.Documents.ToArray())
            {
                // Compared by reference, so only that one form stays open among the documents.
                if (content.DockHandler.Form != excludedForm)
                    content.DockHandler.Close();
            }
        }

        #endregion

        #region Tool windows and their events

        /// <summary>
        /// The saved layout places the tool windows when it can be read; otherwise they take their
        /// default places.
        /// </summary>
        private void InitializeToolWindows()
        {
            // Closing Errors only hides it, so the same form can be shown again from the View
            // menu.
            _errorForm.HideOnClose = true;
            if (File.Exists(EnvironmentService.LayoutFile))
            {
                try
                {
                    // GetContentFromPersistString maps each saved pane back to the objects built
                    // in the constructor; on success the method returns before the default
                    // placement below.
                    dockPanel.LoadFromXml(EnvironmentService.LayoutFile, GetContentFromPersistString);
                    return;
                }
                catch (Exception ex)
                {
                    // A layout file that fails to load is logged, and the panes are then placed as
                    // if no file existed.
                    Logger.Error("Layout could not be restored", ex);
                }
            }
            _serverExplorer.Show(dockPanel, DockState.DockLeft);
            _fileBrowser.Show(dockPanel, DockState.DockRight);
            _dashboardForm.Show(dockPanel, DockState.Document);
            _errorForm.Show(dockPanel, DockState.DockBottom);
        }

        private IDockContent GetContentFromPersistString(string persistString)
        {
            IDockContent[] contents = { _serverExplorer, _fileBrowser, _dashboardForm, _errorForm };
            // Compares against the strings the four panes write into the layout; a string that
            // matches none of them, such as one left by a query window, gives null.
            return contents.FirstOrDefault(c => c.DockHandler.GetPersistStringCallback() == persistString);
        }

        private void ServerExplorerView_NewQueryWindowRequest(object sender, NewQueryEventArgs e)
        {
            QueryForm queryForm = NewQuery(e.Server);
            // The server's provider supplies a generator for the request's ScriptType, and the
            // text it generates from the ScriptContext fills the new window.
            queryForm.SetText(e.Server.DbProvider.ScriptGeneratorFactory.GetScriptGenerator(e.ScriptType).Generate(e.ScriptContext), false);
        }

        private void ServerExplorerView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            BaseNode node = e.Node as BaseNode;
            // A selection that is not a BaseNode, or whose FindImmediateDashboardNode gives null,
            // sends null to the dashboard.
            BaseNode dashboardNode = node == null ? null : node.FindImmediateDashboardNode();
            _dashboardForm.InspectObject(dashboardNode == null ? null : dashboardNode.ServerChild);
        }

        private void FileBrowserView_OpenFile(object sender, OpenFileEventArgs e)
        {
            // Without UseCurrentConnection, the file opens with no server attached.
            OpenFile(e.FileName, e.UseCurrentConnection ? _serverExplorerView.SelectedServer : null);
        }

        private void DockPanel_DragDrop(object sender, DragEventArgs e)
        {
            FileDropClass files = e.Data.GetData(typeof(FileDropClass)) as FileDropClass;
            if (files != null)
            {
                // Each dropped file opens on the selected server; a file that is already open is
                // only brought to the front.
                foreach (string fileName in files.FileNames)
                    OpenFile(fileName, _serverExplorerView.SelectedServer);
            }
        }

        #endregion

        #region Start and exit

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Raised before the EULA dialog, so listeners run even when the user then declines and
            // the program exits.
            Ready?.Invoke(this, EventArgs.Empty);

            if (!EulaOptions.IsEulaAccepted)
            {
                using (EulaForm eulaForm = new EulaForm())
                {
                    // Any result but OK, including closing the EULA window, exits the program;
                    // Application.Exit closes this form with CloseReason.ApplicationExitCall, so
                    // the close question is not asked.
                    if (eulaForm.ShowDialog(this) != DialogResult.OK)
                    {
                        Application.Exit();
                        return;
                    }
                }
                EulaOptions.IsEulaAccepted = true;
                // Stored with DateTime.Now.ToString, so the text follows the current culture's
                // date format.
                EulaOptions.EulaAcceptedDateTime = DateTime.Now.ToString();
            }

            ReconnectServers();
            RestoreQueryWindows();
            // Requested files open with no server, even when servers were reconnected above.
            foreach (string fileName in DbStudioMain.RequestedFileList)
                OpenFile(fileName, null);
        }

        /// <summary>
        /// With ConnectionOptions.ConnectAllAtStartup, the servers connected at the last exit are
        /// added and connected again from their saved profiles.
        /// </summary>
        private void ReconnectServers()
        {
            string[] names = ServerConnectionsPersistor.GetSavedServerConnections();
            // A null list reconnects nothing.
            if (names == null)
                return;
            foreach (string name in names)
            {
                ConnectionInfo connection = ConnectionInfoPersistor.GetConnection(name);
                // A server that cannot be reached is listed in Errors; the start goes on.
                try
                {
                    // A null profile is skipped without an error.
                    if (connection != null)
                        _serverExplorerView.AddServer(connection, true);
                }
                catch (Exception ex)
                {
                    _errorForm.AddError(ex);
                }
            }
        }

        /// <summary>
        /// Each saved window comes back with its text, on its server when that server's profile is
        /// saved.
        /// </summary>
        private void RestoreQueryWindows()
        {
            foreach (SavedQuery savedQuery in QueryWindowListPersistor.GetSavedQueries())
            {
                // FindServer gives null when the saved name has no profile, which leaves the
                // window without a server.
                QueryForm queryForm = NewQuery(FindServer(savedQuery.ConnectionName));
                // The saved dirty flag goes back to the window together with its text.
                queryForm.SetText(savedQuery.Text, savedQuery.IsDirty);
                queryForm.FileName = savedQuery.FilePath;
            }
        }

        private IServer FindServer(string connectionName)
        {
            ConnectionInfo connection = ConnectionInfoPersistor.GetConnection(connectionName ?? string.Empty);
            if (connection == null)
                return null;
            // Added with false, where ReconnectServers passes true, and then found by comparing
            // connection profiles.
            _serverExplorerView.AddServer(connection, false);
            ServerNode node = _serverExplorerView.ServerNodes.FirstOrDefault(n => n.Server.Connection.Equals(connection));
            // Null when no server node holds an equal connection after the add.
            return node == null ? null : node.Server;
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // The question is asked only when the user starts the close and AskBeforeClosing is
            // set; a close caused by Application.Exit or by Windows shutting down skips it. Any
            // answer but Yes cancels the close.
            if (e.CloseReason == CloseReason.UserClosing && GeneralOptions.AskBeforeClosing &&
                MessageBox.Show("Do you want to close " + ApplicationEx.ProductTitle + "?", ApplicationEx.ProductTitle,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            {
                e.Cancel = true;
            }
            // The base call raises FormClosing, so other handlers still see the close and may set
            // Cancel.
            base.OnFormClosing(e);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Runs once the close can no longer be cancelled; every query window is recorded with
            // its text, whether or not it was saved to a file.
            List<SavedQuery> queries = new List<SavedQuery>();
            foreach (QueryForm queryForm in QueryForms)
            {
                // ConnectionName holds the server's DisplayName, or an empty string when the
                // window has no server; FindServer looks it up again at the next start.
                queries.Add(new SavedQuery
                {
                    FileName = queryForm.FileName,
                    FilePath = queryForm.FilePath,
                    Text = queryForm.Editor.Text,
                    IsSaved = queryForm.IsSaved,
                    IsDirty = queryForm.IsDirty,
                    Language = queryForm.Editor.EditorLanguage.ToString(),
                    ConnectionName = queryForm.Server == null ? string.Empty : queryForm.Server.DisplayName
                });
            }
            QueryWindowListPersistor.SaveQueries(queries.ToArray());
            // Only connected servers are saved, by DisplayName, and ReconnectServers later reads
            // them back as profile names.
            ServerConnectionsPersistor.SaveServerConnections(
                _serverExplorerView.ServerNodes.Where(n => n.IsConnected).Select(n => n.Server.DisplayName).ToArray());
            // Saved last, with each pane's persist string, for InitializeToolWindows to read back.
            dockPanel.SaveAsXml(EnvironmentService.LayoutFile);
            base.OnFormClosed(e);
        }

        #endregion

        /// <summary>
        /// A docked tool window holding one control; closing it only hides it.
        /// </summary>
        private class ToolWindow : DockContent
        {
            /// <summary>
            /// Written into the saved layout for this pane and compared by
            /// GetContentFromPersistString when the layout is loaded.
            /// </summary>
            private readonly string _persistString;

            internal ToolWindow(string persistString, string text, Control control)
            {
                _persistString = persistString;
                this.Text = text;
                this.HideOnClose = true;
                // Document is left out, so a tool pane cannot be docked among the query windows.
                this.DockAreas = DockAreas.DockLeft | DockAreas.DockRight | DockAreas.DockBottom | DockAreas.Float;
                this.Controls.Add(control);
            }

            /// <summary>
            /// Both panes share this class, so each returns its own string to tell them apart in
            /// the saved layout; without this override, both would write the class name.
            /// </summary>
            protected override string GetPersistString()
            {
                return _persistString;
            }
        }
    }
}
