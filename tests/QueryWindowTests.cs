using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DbStudio.Core;
using DbStudio.Core.Persistence;
using DbStudio.Data;
using Xunit;

namespace DbStudio.Tests
{
    /// <summary>Job 5: query windows run, save, reopen and come back after a restart.</summary>
    public class QueryWindowTests
    {
        public QueryWindowTests()
        {
            TestEnvironment.Start();
            MainForm = TestEnvironment.MainForm;
        }

        private static MainForm MainForm;

        private static QueryForm NewQuery(string text)
        {
            return TestEnvironment.Invoke(() =>
            {
                QueryForm queryForm = MainForm.NewQuery(new Server(TestEnvironment.PostgreSqlConnection()));
                queryForm.SetText(text, false);
                return queryForm;
            });
        }

        private static ToolStripMenuItem MenuItem(string menu, string item)
        {
            ToolStripMenuItem top = MainForm.MainMenuStrip.Items.OfType<ToolStripMenuItem>().First(m => m.Text == menu);
            return top.DropDownItems.OfType<ToolStripMenuItem>().First(m => m.Text == item);
        }

        /// <summary>Closes every query window without the question a changed text asks.</summary>
        private static void CloseAll()
        {
            foreach (QueryForm open in MainForm.QueryForms)
            {
                open.SetText(string.Empty, false);
                open.Close();
            }
        }

        /// <summary>Runs the window's text as Query → Execute does and waits for the results.</summary>
        private static void Execute(QueryForm queryForm)
        {
            TestEnvironment.Invoke(() =>
            {
                queryForm.Activate();
                MenuItem("&Query", "&Execute").PerformClick();
                Assert.True(queryForm.IsExecuting);
            });
            TestEnvironment.WaitUntil(() => !queryForm.IsExecuting);
        }

        [Fact]
        public void ExecuteShowsAGridPerResultSetTheNoticesAndTheServersError()
        {
            QueryForm queryForm = NewQuery("select * from customers order by id; select 1 as x;");
            Execute(queryForm);
            TestEnvironment.Invoke(() =>
            {
                DataGridView[] grids = queryForm.Grids;
                Assert.Equal(2, grids.Length);
                Assert.Equal("Customer 1", ((System.Data.DataTable)grids[0].DataSource).Rows[0]["name"]);
                Assert.Equal(1, ((System.Data.DataTable)grids[1].DataSource).Rows[0]["x"]);
                Assert.Contains("Query executed in", queryForm.Messages);
                queryForm.SetText("DO $$ BEGIN RAISE NOTICE 'hello from the server'; END $$;", false);
            });
            Execute(queryForm);
            TestEnvironment.Invoke(() =>
            {
                Assert.Empty(queryForm.Grids);
                Assert.Contains("hello from the server", queryForm.Messages);
                queryForm.SetText("select * from no_such_table;", false);
            });
            Execute(queryForm);
            TestEnvironment.Invoke(() =>
            {
                Assert.Contains("relation \"no_such_table\" does not exist", queryForm.Messages);
                ListView errors = TestEnvironment.Field<ListView>(MainForm.ErrorForm, "lvwErrors");
                Assert.Contains("relation \"no_such_table\" does not exist", errors.Items[errors.Items.Count - 1].Text);
                queryForm.Close();
            });
        }

        [Fact]
        public void OnlyTheSelectionRunsAndTheCommandTimeoutStopsALongQuery()
        {
            QueryForm queryForm = NewQuery("select 1 as a;\nselect 2 as b;");
            TestEnvironment.Invoke(() => queryForm.Editor.Select(15, 14));
            Execute(queryForm);
            TestEnvironment.Invoke(() =>
            {
                Assert.Equal("b", Assert.Single(queryForm.Grids).Columns[0].Name);
                queryForm.SetText("select pg_sleep(5) as slept;", false);
            });
            ConnectionOptions.CommandTimeout = 1;
            try
            {
                DateTime start = DateTime.Now;
                Execute(queryForm);
                Assert.True(DateTime.Now - start < TimeSpan.FromSeconds(4));
                TestEnvironment.Invoke(() => Assert.Empty(queryForm.Grids));
            }
            finally
            {
                ConnectionOptions.CommandTimeout = 0;
            }
        }

        [Fact]
        public void StopFreesTheWindowAndDropsTheAbandonedResults()
        {
            QueryForm queryForm = NewQuery("select pg_sleep(1) as slept;");
            System.Threading.Thread run = TestEnvironment.Invoke(() => queryForm.Execute());
            TestEnvironment.Invoke(() =>
            {
                MenuItem("&Query", "&Stop").PerformClick();
                Assert.False(queryForm.IsExecuting);
            });
            run.Join();
            TestEnvironment.Invoke(() =>
            {
                Assert.Empty(queryForm.Grids);
                Assert.Contains("Query stopped.", queryForm.Messages);
                Assert.DoesNotContain("Query executed", queryForm.Messages);
                queryForm.Close();
            });
        }

        [Fact]
        public void ASavedFileReopensFromTheRecentFilesMenu()
        {
            string path = Path.Combine(Path.GetTempPath(), "dbstudio-" + Guid.NewGuid().ToString("N") + ".sql");
            QueryForm queryForm = NewQuery("select 'saved' as s;");
            TestEnvironment.Invoke(() =>
            {
                queryForm.Editor.ActiveTextAreaControl.TextArea.InsertString("-- changed\n");
                Assert.True(queryForm.IsDirty);
                queryForm.FileName = path;
                Assert.True(queryForm.Save());
                Assert.False(queryForm.IsDirty);
                Assert.Equal(path, FileService.RecentOpen.RecentFiles[0]);
                queryForm.Close();
                Assert.DoesNotContain(queryForm, MainForm.QueryForms);

                ToolStripMenuItem fileMenu = MainForm.MainMenuStrip.Items.OfType<ToolStripMenuItem>().First(m => m.Text == "&File");
                fileMenu.ShowDropDown();
                fileMenu.HideDropDown();
                MenuItem("&File", "&Recent Files").DropDownItems[0].PerformClick();
                QueryForm reopened = MainForm.ActiveQueryForm;
                Assert.Equal(path, reopened.FilePath);
                Assert.Equal("-- changed\nselect 'saved' as s;", reopened.Editor.Text);
                Assert.False(reopened.IsDirty);
                reopened.Close();
            });
            Assert.Equal("-- changed\nselect 'saved' as s;", File.ReadAllText(path));
            File.Delete(path);
        }

        [Fact]
        public void OpenWindowsAndTheirTextsComeBackAfterARestart()
        {
            ConnectionInfo connection = TestEnvironment.PostgreSqlConnection();
            ConnectionInfoPersistor.AddConnection(connection);
            string path = Path.Combine(Path.GetTempPath(), "dbstudio-" + Guid.NewGuid().ToString("N") + ".sql");
            File.WriteAllText(path, "select 'on disk';");
            TestEnvironment.Invoke(() =>
            {
                CloseAll();
                MainForm.NewQuery(new Server(connection)).SetText("select 'never saved';", true);
                QueryForm changed = MainForm.OpenFile(path, null);
                changed.Editor.ActiveTextAreaControl.TextArea.InsertString("-- edited\n");

                // MainForm's exit saves the list; the next start restores it.
                typeof(MainForm).GetMethod("OnFormClosed", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(MainForm, new object[] { new FormClosedEventArgs(CloseReason.UserClosing) });
                CloseAll();
                typeof(MainForm).GetMethod("RestoreQueryWindows", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(MainForm, null);

                QueryForm[] restored = MainForm.QueryForms;
                Assert.Equal(2, restored.Length);
                Assert.Equal("select 'never saved';", restored[0].Editor.Text);
                Assert.False(restored[0].IsSaved);
                Assert.True(restored[0].IsDirty);
                Assert.Equal(connection.DisplayName, restored[0].Server.DisplayName);
                Assert.Equal(path, restored[1].FilePath);
                Assert.Equal("-- edited\nselect 'on disk';", restored[1].Editor.Text);
                Assert.True(restored[1].IsDirty);
                CloseAll();
            });
            File.Delete(path);
        }
    }
}
