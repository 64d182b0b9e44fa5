/*
 * Runs query windows of the shared main form against the PostgreSQL test database and checks what
 * a run shows: result grids, server notices, errors, selection-only runs, the command timeout,
 * saving and reopening from Recent Files, and windows restored after the main form's exit path.
 * Each test makes windows with NewQuery or MainForm.NewQuery and runs them through
 * TestEnvironment.Execute, which clicks Query → Execute and waits for the run to end. It then
 * reads grids, messages and the error list through private field names. Everything that touches a
 * control goes through UI or Invoke, because the forms live on the one message-loop thread that
 * TestEnvironment starts.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DbStudio.Core;
using DbStudio.Core.Persistence;
using DbStudio.Data;
using Xunit;
using static DbStudio.Tests.TestEnvironment;

namespace DbStudio.Tests
{
    /// <summary>Job 5: query windows run, save, reopen and come back after a restart.</summary>
    public class QueryWindowTests
    {
        /// <summary>
        /// Static, yet set again in the constructor; xUnit builds a new instance for each test, so
        /// every test first makes sure the environment is started and the main window is shown
        /// behind an accepted EULA.
        /// </summary>
        private static MainForm MainForm;

        public QueryWindowTests()
        {
            TestEnvironment.Start();
            MainForm = TestEnvironment.MainForm;
        }

        private static void UI(Action action) => TestEnvironment.Invoke(action);

        /// <summary>
        /// Each call wraps the PostgreSQL test connection in a new Server and creates the window
        /// and sets its text on the UI thread, passing false as Execute does.
        /// </summary>
        private static QueryForm NewQuery(string text) => TestEnvironment.Invoke(() =>
        {
            QueryForm queryForm = MainForm.NewQuery(new Server(TestEnvironment.PostgreSqlConnection()));
            queryForm.SetText(text, false);
            return queryForm;
        });

        /// <summary>
        /// Finds a non-public instance method of MainForm by name and invokes it with the given
        /// arguments; a misspelled name makes GetMethod return null and Invoke throw. The caller
        /// must already be on the UI thread, as the restart test is.
        /// </summary>
        private static void Call(string method, params object[] arguments) =>
            typeof(MainForm).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(MainForm, arguments);

        /// <summary>
        /// Empties each open window's text with the same false argument before closing it.
        /// </summary>
        private static void CloseAll()
        {
            foreach (QueryForm open in MainForm.QueryForms)
            {
                open.SetText(string.Empty, false);
                open.Close();
            }
        }

        [Fact]
        public void ExecuteShowsAGridPerResultSetTheNoticesAndTheServersError()
        {
            QueryForm queryForm = NewQuery(string.Empty);
            Execute(queryForm, "select * from customers order by id; select 1 as x;");
            UI(() =>
            {
                // Two statements give two grids, and Grids reverses the panel's control order so
                // that index 0 holds the first result set (the customers) and index 1 holds the
                // one-column select.
                Assert.Equal(2, Grids(queryForm).Length);
                Assert.Equal("Customer 1", ((DataTable)Grids(queryForm)[0].DataSource).Rows[0]["name"]);
                Assert.Equal(1, ((DataTable)Grids(queryForm)[1].DataSource).Rows[0]["x"]);
            });
            Execute(queryForm, "DO $$ BEGIN RAISE NOTICE 'hello from the server'; END $$;");
            UI(() => Assert.Contains("hello from the server", Messages(queryForm)));
            Execute(queryForm, "select * from no_such_table;");
            UI(() =>
            {
                Assert.Empty(Grids(queryForm));
                Assert.Contains("relation \"no_such_table\" does not exist", Messages(queryForm));
                ListView errors = TestEnvironment.Field<ListView>(MainForm.ErrorForm, "lvwErrors");
                Assert.Contains("no_such_table", errors.Items[errors.Items.Count - 1].Text);
                // Ctrl+X/C/V/A copy from the focused pane (the editor takes its own); no menu shortcut takes them first.
                var items = MainForm.MainMenuStrip.Items.Cast<ToolStripMenuItem>().SelectMany(m => m.DropDownItems.OfType<ToolStripMenuItem>());
                // Masking out Keys.Control turns Ctrl+C into plain C, so any second-level menu
                // item whose shortcut is Ctrl plus X, C, V or A fails the test. Shortcuts with
                // Shift or Alt as well keep those bits, so they don't match. The Cast on the
                // top-level items needs every one of them to be a ToolStripMenuItem.
                Assert.DoesNotContain(items, i => new[] { Keys.X, Keys.C, Keys.V, Keys.A }.Contains(i.ShortcutKeys & ~Keys.Control));
                queryForm.Close();
            });
        }

        [Fact]
        public void OnlyTheSelectionRunsAndTheCommandTimeoutEndsALongQuery()
        {
            QueryForm queryForm = NewQuery("select 1 as a;\nselect 2 as b;");
            // "select 1 as a;" fills offsets 0–13 and the newline is offset 14, so selecting 14
            // characters from offset 15 covers exactly "select 2 as b;". Passing null to Execute
            // keeps the text, and the single grid must then have column b.
            UI(() => queryForm.Editor.Select(15, 14));
            Execute(queryForm, null);
            UI(() => Assert.Equal("b", Assert.Single(Grids(queryForm)).Columns[0].Name));

            // A one-second timeout against a five-second pg_sleep. The finally block puts the
            // option back to 0 even if Execute throws, because the option is shared by later
            // tests.
            ConnectionOptions.CommandTimeout = 1;
            DateTime start = DateTime.Now;
            try
            {
                Execute(queryForm, "select pg_sleep(5) as slept;");
            }
            finally
            {
                ConnectionOptions.CommandTimeout = 0;
            }
            // Elapsed time is measured around the whole run, so finishing in under four seconds
            // shows the run ended before the sleep could finish.
            Assert.True(DateTime.Now - start < TimeSpan.FromSeconds(4));
            UI(() => queryForm.Close());
        }

        [Fact]
        public void ASavedFileReopensFromTheRecentFilesAndTheWindowsComeBackAfterARestart()
        {
            ConnectionInfo connection = TestEnvironment.PostgreSqlConnection();
            ConnectionInfoPersistor.AddConnection(connection);
            // A new GUID in "N" form makes the file name unique in the shared temp folder.
            string path = Path.Combine(Path.GetTempPath(), "dbstudio-" + Guid.NewGuid().ToString("N") + ".sql");
            UI(() =>
            {
                CloseAll();
                QueryForm queryForm = MainForm.NewQuery(null);
                queryForm.SetText("select 'saved';", false);
                // Inserted at the caret, which sits at offset 0 after SetText, so the saved text
                // begins with the comment line.
                queryForm.Editor.ActiveTextAreaControl.TextArea.InsertString("-- changed\n");
                queryForm.FileName = path;
                Assert.True(queryForm.Save());
                queryForm.Close();

                // The File menu is opened and closed once, as a user would, before its Recent
                // Files submenu is read; the newest entry is then expected at index 0.
                ToolStripMenuItem fileMenu = MainForm.MainMenuStrip.Items.OfType<ToolStripMenuItem>().First(m => m.Text == "&File");
                fileMenu.ShowDropDown();
                fileMenu.HideDropDown();
                MenuItem("&File", "&Recent Files").DropDownItems[0].PerformClick();
                QueryForm reopened = Assert.Single(MainForm.QueryForms);
                Assert.Equal(path, reopened.FilePath);
                Assert.Equal("-- changed\nselect 'saved';", reopened.Editor.Text);
                Assert.False(reopened.IsDirty);

                reopened.Editor.ActiveTextAreaControl.TextArea.InsertString("-- edited\n");
                // Passing true to SetText leaves this window dirty; it has a server but no file,
                // which the restored window's IsSaved check relies on.
                MainForm.NewQuery(new Server(connection)).SetText("select 'never saved';", true);
                // The exit saves the list; the next start restores it.
                Call("OnFormClosed", new FormClosedEventArgs(CloseReason.UserClosing));
                CloseAll();
                // The exit handler runs first so that the open-window list is stored, the windows
                // are then closed by hand, and the restore rebuilds them from that list alone.
                Call("RestoreQueryWindows");

                QueryForm[] restored = MainForm.QueryForms;
                // Two windows come back in their original order. The file window keeps its unsaved
                // edit and stays dirty; the never-saved window keeps its text and the display name
                // of the connection added to the profiles at the start of the test.
                Assert.Equal(2, restored.Length);
                Assert.Equal(path, restored[0].FilePath);
                Assert.Equal("-- edited\n-- changed\nselect 'saved';", restored[0].Editor.Text);
                Assert.True(restored[0].IsDirty);
                Assert.Equal("select 'never saved';", restored[1].Editor.Text);
                Assert.False(restored[1].IsSaved);
                Assert.True(restored[1].IsDirty);
                Assert.Equal(connection.DisplayName, restored[1].Server.DisplayName);
                CloseAll();
            });
            File.Delete(path);
        }
    }
}
