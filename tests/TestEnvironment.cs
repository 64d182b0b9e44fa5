using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DbStudio.Core;
using DbStudio.Data;
using DbStudio.Core.Persistence;
using DbStudio.Data.Common;
using DbStudio.ServerExplorer;
using DbStudio.TextEditor;
using ICSharpCode.TextEditor.Gui.CompletionWindow;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DbStudio.Tests
{
    /// <summary>
    /// What the tests share: a fresh per-user folder, the services started as DbStudioMain starts
    /// them, one UI thread with a message loop, and the servers named by environment variables.
    /// </summary>
    internal static class TestEnvironment
    {
        private static Form _host;
        private static MainForm _mainForm;

        /// <summary>
        /// Starts once: every test class calls it first.
        /// </summary>
        internal static void Start()
        {
            if (_host != null)
                return;

            string home = Path.Combine(Path.GetTempPath(), "dbstudio-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(home);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);

            Form host = null;
            ManualResetEvent ready = new ManualResetEvent(false);
            Thread thread = new Thread(() =>
            {
                host = new Form();
                IntPtr handle = host.Handle;
                ready.Set();
                Application.Run();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            ready.WaitOne();
            _host = host;

            Invoke(() => typeof(DbStudioMain).GetMethod("InitializeServices", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null));
        }

        internal static void Invoke(Action action)
        {
            _host.Invoke(action);
        }

        internal static T Invoke<T>(Func<T> function)
        {
            return (T)_host.Invoke(function);
        }

        /// <summary>
        /// Polls the condition on the UI thread, which goes on pumping messages in between.
        /// </summary>
        internal static void WaitUntil(Func<bool> condition, int timeoutMilliseconds = 30000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(timeoutMilliseconds);
            while (!Invoke(condition))
            {
                if (DateTime.Now > end)
                    throw new TimeoutException("Condition not met in time");
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// The main window, shown once behind the EULA, which is accepted as a user accepts it.
        /// </summary>
        internal static MainForm MainForm
        {
            get
            {
                if (_mainForm == null)
                {
                    _host.BeginInvoke(new Action(() => MainForm.Instance.Show()));
                    WaitUntil(() => Application.OpenForms.OfType<Gui.EulaForm>().Any() || EulaOptions.IsEulaAccepted);
                    Invoke(() =>
                    {
                        Gui.EulaForm eula = Application.OpenForms.OfType<Gui.EulaForm>().FirstOrDefault();
                        if (eula != null)
                        {
                            Field<CheckBox>(eula, "chkAccept").Checked = true;
                            Field<Button>(eula, "btnAccept").PerformClick();
                        }
                    });
                    WaitUntil(() => EulaOptions.IsEulaAccepted);
                    _mainForm = Invoke(() => MainForm.Instance);
                }
                return _mainForm;
            }
        }

        /// <summary>
        /// Saves the properties, loads them again from the file as the next start does, and runs
        /// the check on the loaded store; then puts the running store back, since the option
        /// classes keep the instances they read at the start.
        /// </summary>
        internal static void ReloadProperties(Action check)
        {
            FieldInfo root = typeof(PropertyService).GetField("properties", BindingFlags.NonPublic | BindingFlags.Static);
            object running = root.GetValue(null);
            PropertyService.Save();
            PropertyService.InitializeService(FileUtility.AppDataBasePath, FileUtility.AppDataDirectory, FileUtility.ApplicationName);
            try
            {
                check();
            }
            finally
            {
                root.SetValue(null, running);
            }
        }

        /// <summary>What Server → Connect… does with the form's connection; waits for the Databases folder.</summary>
        internal static ServerNode Connect(ConnectionInfo connection)
        {
            ServerExplorerView view = ServerExplorerView;
            Invoke(() => view.AddServer(connection, true));
            ServerNode node = Invoke(() => view.ServerNodes.First(n => n.Server.Connection.Equals(connection)));
            WaitUntil(() => node.IsConnected && node.IsExpanded && node.Nodes.OfType<DatabaseFolderNode>().Any());
            return node;
        }

        private static Server _postgreSqlServer, _sqlServerServer;

        /// <summary>Connected servers, made once and shared by the tests that don't go through the tree.</summary>
        internal static Server PostgreSqlServer => _postgreSqlServer ?? (_postgreSqlServer = Connected(PostgreSqlConnection()));

        internal static Server SqlServerServer => _sqlServerServer ?? (_sqlServerServer = Connected(SqlServerConnection()));

        private static Server Connected(ConnectionInfo connection)
        {
            Server server = new Server(connection);
            Invoke(() => server.Connect());
            return server;
        }

        private static readonly MethodInfo KeyPress = typeof(Control).GetMethod("OnKeyPress", BindingFlags.NonPublic | BindingFlags.Instance);
        private static readonly MethodInfo KeyDown = typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance);

        /// <summary>Puts text before the caret, then types keys the way the text area gets them; returns the completion list shown.</summary>
        internal static string[] CompletionAfter(QueryForm form, string text, string typed, Keys key = Keys.None)
        {
            return Invoke(() =>
            {
                DbStudioEditorControl editor = form.Editor;
                Control textArea = editor.ActiveTextAreaControl.TextArea;
                editor.CloseCodeCompletionWindow(null, EventArgs.Empty);
                editor.Text = text;
                editor.ActiveTextAreaControl.Caret.Offset = text.Length;
                foreach (char ch in typed)
                    KeyPress.Invoke(textArea, new object[] { new KeyPressEventArgs(ch) });
                if (key != Keys.None)
                    KeyDown.Invoke(textArea, new object[] { new KeyEventArgs(key) });
                var window = Field<CodeCompletionWindow>(editor, "_codeCompletionWindow");
                return window == null ? new string[0]
                    : Field<ListBox>(window, "listBox").Items.Cast<ICompletionData>().Select(d => d.Text).ToArray();
            });
        }

        internal static ServerExplorerView ServerExplorerView => Field<ServerExplorerView>(MainForm, "_serverExplorerView");

        internal static string Messages(QueryForm queryForm) => Field<TextBox>(queryForm, "_txtMessages").Text;

        /// <summary>The window's result grids, the first result set's first.</summary>
        internal static DataGridView[] Grids(QueryForm queryForm) => Field<Panel>(queryForm, "_pnlGrids").Controls.Cast<DataGridView>().Reverse().ToArray();

        /// <summary>Clicks the node's context menu Script → path, as the user does.</summary>
        internal static void ClickScript(BaseNode node, params string[] path)
        {
            node.ContextMenu_Opening(node, new CancelEventArgs());
            ToolStripMenuItem item = node.ContextMenuStrip.Items.OfType<ToolStripMenuItem>().First(i => i.Text == "Script");
            foreach (string text in path)
                item = item.DropDownItems.OfType<ToolStripMenuItem>().First(i => i.Text == text);
            item.PerformClick();
        }

        internal static ToolStripMenuItem MenuItem(string menu, string item) =>
            MainForm.MainMenuStrip.Items.OfType<ToolStripMenuItem>().First(m => m.Text == menu)
                .DropDownItems.OfType<ToolStripMenuItem>().First(m => m.Text == item);

        /// <summary>Runs as Query → Execute does and waits for the results.</summary>
        internal static void Execute(QueryForm queryForm, string text)
        {
            Invoke(() =>
            {
                if (text != null)
                    queryForm.SetText(text, false);
                queryForm.Activate();
                MenuItem("&Query", "&Execute").PerformClick();
                Assert.True(queryForm.IsExecuting);
            });
            WaitUntil(() => !queryForm.IsExecuting);
        }

        internal static void Remove(ServerNode node)
        {
            Invoke(() => node.RemoveServer());
            ServerExplorerStatePersistor.DeleteServerTreeState(node.Server.DisplayName);
        }

        /// <summary>The node at the path of texts below the parent, each level loaded first.</summary>
        internal static BaseNode Child(TreeNode parent, params string[] path)
        {
            return Invoke(() =>
            {
                foreach (string text in path)
                {
                    ((BaseNode)parent).ExpandSync();
                    parent = parent.Nodes.OfType<BaseNode>().Single(n => n.Text == text);
                }
                return (BaseNode)parent;
            });
        }

        internal static string[] Texts(TreeNode parent, params string[] path)
        {
            BaseNode node = Child(parent, path);
            return Invoke(() => { node.ExpandSync(); return node.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray(); });
        }

        internal static T Field<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
        }

        internal static string Setting(string name, string defaultValue)
        {
            string value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? defaultValue : value;
        }

        /// <summary>
        /// The test PostgreSQL cluster (.ci/start-postgres) with its test database.
        /// </summary>
        internal static ConnectionInfo PostgreSqlConnection(string password = null)
        {
            return new ConnectionInfo(Setting("DBSTUDIO_PG_HOST", "127.0.0.1"), int.Parse(Setting("DBSTUDIO_PG_PORT", "5433")),
                Setting("DBSTUDIO_PG_DATABASE", "testdb"), Setting("DBSTUDIO_PG_USER", "postgres"),
                password ?? Setting("DBSTUDIO_PG_PASSWORD", "postgres"), false, true, DbEngine.PostgreSql);
        }

        /// <summary>
        /// The SQL Server stand-in (stubs/SqlServerStandIn), which listens on port 1433.
        /// </summary>
        internal static ConnectionInfo SqlServerConnection(string password = null)
        {
            return new ConnectionInfo(Setting("DBSTUDIO_SQLSERVER_HOST", "127.0.0.1"), 1433, "TestDb",
                Setting("DBSTUDIO_SQLSERVER_USER", "sa"), password ?? Setting("DBSTUDIO_SQLSERVER_PASSWORD", "StandIn#1433"),
                false, true, DbEngine.SqlServer);
        }
    }
}
