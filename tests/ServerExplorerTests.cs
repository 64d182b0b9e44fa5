/*
 * Connects Server Explorer to the PostgreSQL test database (and once to SQL Server) and checks the
 * tree it builds, reading node texts level by level through TestEnvironment's Connect, Child and
 * Texts helpers. It also covers the login check, drag-and-drop text, refreshing a folder, saving
 * tree state on disconnect, encrypted saved passwords in the connection form, and reconnecting at
 * startup. Each test that adds a server removes it in a finally block, since the explorer view and
 * the per-user files are shared by every test in the run. Several checks read or re-read those
 * files directly, and some private members are reached by reflection.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DbStudio.Core;
using DbStudio.Core.Persistence;
using DbStudio.Data;
using DbStudio.ServerExplorer;
using Xunit;
using static DbStudio.Tests.TestEnvironment;

namespace DbStudio.Tests
{
    /// <summary>Jobs 2 and 3: connect to the test cluster and browse it in Server Explorer.</summary>
    public class ServerExplorerTests
    {
        public ServerExplorerTests()
        {
            TestEnvironment.Start();
        }

        /// <summary>
        /// The view is a private field of the shared main form, read through reflection each time.
        /// </summary>
        static ServerExplorerView View
        {
            get { return TestEnvironment.ServerExplorerView; }
        }

        [Fact]
        public void ConnectChecksTheLoginAndAddsTheServerConnected()
        {
            string message;
            // CheckConnection only reports success and a message; it is called on the test thread,
            // outside the explorer.
            Assert.True(TestEnvironment.PostgreSqlConnection().CheckConnection(out message));

            ServerNode node = Connect(TestEnvironment.PostgreSqlConnection());
            try
            {
                Assert.Equal(TestEnvironment.PostgreSqlConnection().DisplayName, TestEnvironment.Invoke(() => node.Text));
                Assert.Contains("testdb", Texts(Child(node, "Databases")));
            }
            finally
            {
                // Remove drops the node and also deletes its saved tree state, so the next test
                // connects without a restored selection.
                Remove(node);
            }
        }

        [Fact]
        public void AWrongPasswordFailsWithTheServersMessage()
        {
            string message;
            // A password holding a semicolon, which must reach the server as typed and be refused
            // with the server's own text.
            Assert.False(TestEnvironment.PostgreSqlConnection("wrong;password").CheckConnection(out message));
            Assert.Contains("password authentication failed", message);
        }

        [Fact]
        public void TreeReachesEveryNodeKindOfTheTestDatabase()
        {
            ServerNode server = Connect(TestEnvironment.PostgreSqlConnection());
            try
            {
                BaseNode db = Child(server, "Databases", "testdb");
                // The database node's folders must appear in exactly this order; Texts expands
                // each level synchronously before reading it.
                Assert.Equal(new[] { "Schemas", "ForeignDataWrappers", "Extensions", "Languages" }, Texts(db));
                Assert.Contains("postgres_fdw", Texts(Child(db, "ForeignDataWrappers")));
                Assert.Contains(Texts(Child(db, "Extensions")), t => t.StartsWith("hstore ("));
                Assert.Contains("plpgsql", Texts(Child(db, "Languages")));

                BaseNode schema = Child(db, "Schemas", "public");
                Assert.Equal(new[] { "Tables", "Foreign Tables", "Views", "Functions" }, Texts(schema));
                Assert.Equal(new[] { "customers", "orders" }, Texts(Child(schema, "Tables")));
                Assert.Equal(new[] { "remote_regions" }, Texts(Child(schema, "Foreign Tables")));
                Assert.Equal(new[] { "big_orders" }, Texts(Child(schema, "Views")));
                Assert.Equal(new[] { "regions" }, Texts(Child(db, "Schemas", "sales", "Tables")));

                BaseNode customers = Child(schema, "Tables", "customers");
                // Column node texts carry the type after the name, so only the part before the
                // first space is compared.
                Assert.Equal(new[] { "id", "name", "email", "created" }, Texts(Child(customers, "Columns")).Select(t => t.Split(' ')[0]));
                // Index order isn't fixed by the tree, so the texts are sorted before the
                // comparison.
                Assert.Equal(new[] { "customers_name_idx", "customers_pkey" }, Texts(Child(customers, "Indexes")).OrderBy(t => t));
                Assert.Equal(new[] { "customers_touch" }, Texts(Child(customers, "Triggers")));
                Assert.Equal(new[] { "code", "title" }, Texts(Child(schema, "Foreign Tables", "remote_regions", "Columns")).Select(t => t.Split(' ')[0]));

                BaseNode functions = Child(schema, "Functions");
                Assert.Contains("add_customer", Texts(functions));
                string[] overloads = Texts(Child(functions, "order_total"));
                Assert.Equal(2, overloads.Length);
                // order_total has two overload nodes; the ordinally greatest text is taken with
                // Max, and its Parameters folder must list p_customer and p_min. add_one has only
                // one overload, so Single picks its node.
                Assert.Equal(new[] { "p_customer", "p_min" }, Texts(Child(functions, "order_total", overloads.Max(), "Parameters")).Select(t => t.Split(' ')[0]));
                Assert.Equal(new[] { "i" }, Texts(Child(functions, "add_one", Texts(Child(functions, "add_one")).Single(), "Parameters")).Select(t => t.Split(' ')[0]));
            }
            finally
            {
                Remove(server);
            }
        }

        [Fact]
        public void TreeStateIsSavedOnDisconnectAndRestoredOnConnect()
        {
            ServerNode server = Connect(TestEnvironment.PostgreSqlConnection());
            try
            {
                BaseNode views = Child(server, "Databases", "testdb", "Schemas", "public", "Views");
                string path = TestEnvironment.Invoke(() =>
                {
                    // Expanding, selecting, reading FullPath and disconnecting all happen in one
                    // UI call, so the state saved on disconnect sees this selection. The path is
                    // read before Disconnect, while the node is still in the tree.
                    views.ExpandSync();
                    View.SelectedNode = views;
                    string fullPath = views.FullPath;
                    View.Disconnect();
                    return fullPath;
                });
                Assert.Contains("path=\"" + path + "\"", File.ReadAllText(EnvironmentService.ServerStateFile));
                // Disconnect finishes asynchronously; the test waits until the server node has no
                // database folder left.
                TestEnvironment.WaitUntil(() => !server.Nodes.OfType<DatabaseFolderNode>().Any());

                // Server → Connect… with the saved profile: the form saves it and the main form adds it.
                TestEnvironment.Invoke(() =>
                {
                    ConnectionInfoPersistor.AddConnection(server.Server.Connection);
                    View.AddServer(server.Server.Connection, true);
                });
                // A node that is not in any tree has a null TreeView, so the wait accepts only a
                // node of the rebuilt tree whose path matches the saved one and that is expanded
                // again, within ten seconds.
                TestEnvironment.WaitUntil(() => View.SelectedNode?.TreeView != null && View.SelectedNode.FullPath == path && View.SelectedNode.IsExpanded, 10000);
                Assert.Equal(new[] { "big_orders" }, Texts(View.SelectedNode));

                // Disconnect All works without a selection too.
                ServerExplorerStatePersistor.DeleteServerTreeState(server.Server.DisplayName);
                TestEnvironment.Invoke(() => View.SelectedNode = null);
                TestEnvironment.Invoke(() => View.DisconnectAll());
                Assert.Contains("path=\"" + path + "\"", File.ReadAllText(EnvironmentService.ServerStateFile));
            }
            finally
            {
                Remove(server);
            }
        }

        [Fact]
        public void DraggingANodeDragsItsTextAndAFolderItsChildrenLoadedFirst()
        {
            ServerNode server = Connect(TestEnvironment.PostgreSqlConnection());
            try
            {
                BaseNode schema = Child(server, "Databases", "testdb", "Schemas", "public");
                BaseNode customers = Child(schema, "Tables", "customers");
                BaseNode columns = Child(customers, "Columns");
                Assert.Equal("customers", TestEnvironment.Invoke(() => customers.DragDropData));
                Assert.Equal("id, name, email, created", TestEnvironment.Invoke(() => columns.DragDropData));
                // A folder's drag text lists its children one per line; the Functions folder is
                // loaded on demand, so the name plus a line break must be found.
                Assert.Contains("order_total" + Environment.NewLine, (string)TestEnvironment.Invoke(() => Child(schema, "Functions").DragDropData));
            }
            finally
            {
                Remove(server);
            }

            ServerNode sqlServer = Connect(TestEnvironment.SqlServerConnection());
            try
            {
                BaseNode procedures = Child(sqlServer, "Databases", "TestDb", "Schemas", "sales", "Procedures");
                // On SQL Server a procedure entry is written as its bracketed name followed by
                // "()", and the folder's drag text is that entry plus a line break.
                Assert.Equal("[GetCustomerOrders] ()" + Environment.NewLine, TestEnvironment.Invoke(() => procedures.DragDropData));
            }
            finally
            {
                Remove(sqlServer);
            }
        }

        [Fact]
        public void RefreshReloadsAFolder()
        {
            ServerNode server = Connect(TestEnvironment.PostgreSqlConnection());
            // A GUID in "N" form is 32 hex digits, so the table name is unique and stays a valid
            // unquoted identifier.
            string table = "refresh_" + Guid.NewGuid().ToString("N");
            var postgres = new Data.PostgreSql.PostgreSqlDataProvider(server.Server.GetDatabase("postgres").ConnectionString);
            try
            {
                BaseNode tables = Child(server, "Databases", "postgres", "Schemas", "public", "Tables");
                Assert.DoesNotContain(table, Texts(tables));
                // The table is created through a separate provider on the postgres database,
                // outside the tree, so the already-loaded folder keeps its old children until
                // PopulateChildren(true) reloads it.
                postgres.ExecuteDataSet("CREATE TABLE public." + table + " (id int)", new System.Data.DataSet());
                Assert.DoesNotContain(table, Texts(tables));
                TestEnvironment.Invoke(() => tables.PopulateChildren(true));
                Assert.Contains(table, Texts(tables));
            }
            finally
            {
                // DROP ... IF EXISTS lets the cleanup run even when the create failed.
                postgres.ExecuteDataSet("DROP TABLE IF EXISTS public." + table, new System.Data.DataSet());
                Remove(server);
            }
        }

        [Fact]
        public void ASavedProfileKeepsItsPasswordEncryptedAndConnectsFromTheFormWithoutTyping()
        {
            ConnectionInfo saved = TestEnvironment.PostgreSqlConnection();
            // A second profile whose password the test then expects to come back empty.
            ConnectionInfo other = new ConnectionInfo("example.invalid", 5432, "db", "someone", "not kept", false, false, saved.DbEngine);
            MethodInfo load = typeof(ConnectionInfoPersistor).GetMethod("Load", BindingFlags.NonPublic | BindingFlags.Static);
            ConnectionInfoPersistor.AddConnection(saved);
            ConnectionInfoPersistor.AddConnection(other);
            try
            {
                string file = File.ReadAllText(EnvironmentService.ConnectionsFile);
                Assert.DoesNotContain("Password=\"" + saved.Password + "\"", file);
                // The private Load re-reads the connections file, as the next start would, so the
                // checks run on what was written to disk.
                load.Invoke(null, null);
                Assert.Equal(saved.Password, ConnectionInfoPersistor.GetConnection(saved.DisplayName).Password);
                // The encrypted password comes back equal for the first profile, while the second
                // reads back as an empty string.
                Assert.Equal(string.Empty, ConnectionInfoPersistor.GetConnection(other.DisplayName).Password);

                Func<bool, ConnectionInfo> connectFromForm = remember => TestEnvironment.Invoke(() =>
                {
                    using (Gui.ConnectForm form = new Gui.ConnectForm())
                    {
                        form.Show();
                        // Typing the profile's display name into the saved-connections box fills
                        // the other fields; the port check shows this happened before Connect is
                        // clicked.
                        TestEnvironment.Field<ComboBox>(form, "cboSavedConnections").Text = saved.DisplayName;
                        Assert.Equal(saved.Port, (int)TestEnvironment.Field<NumericUpDown>(form, "numPort").Value);
                        TestEnvironment.Field<CheckBox>(form, "chkRememberPassword").Checked = remember;
                        TestEnvironment.Field<Button>(form, "btnConnect").PerformClick();
                        Assert.Equal(DialogResult.OK, form.DialogResult);
                        return form.Connection;
                    }
                });
                // With Remember password checked, the connection the form hands back equals the
                // saved profile, password included.
                Assert.True(connectFromForm(true).Equals(saved));

                // Remember password unchecked, Save connection checked: the profile is saved without it.
                connectFromForm(false);
                load.Invoke(null, null);
                // After a connect with Remember password unchecked, the re-read profile has an
                // empty password.
                Assert.Equal(string.Empty, ConnectionInfoPersistor.GetConnection(saved.DisplayName).Password);
            }
            finally
            {
                ConnectionInfoPersistor.RemoveConnection(saved);
                ConnectionInfoPersistor.RemoveConnection(other);
            }
            load.Invoke(null, null);
            // Both profiles are gone from the file once removed, since a fresh Load finds neither
            // name.
            Assert.Null(ConnectionInfoPersistor.GetConnection(saved.DisplayName));
            Assert.Null(ConnectionInfoPersistor.GetConnection(other.DisplayName));
        }

        [Fact]
        public void ConnectAllAtStartupReconnectsTheServersSavedAtExit()
        {
            ConnectionInfo connection = TestEnvironment.PostgreSqlConnection();
            MainForm mainForm = TestEnvironment.MainForm;
            MethodInfo reconnect = typeof(MainForm).GetMethod("ReconnectServers", BindingFlags.NonPublic | BindingFlags.Instance);
            ConnectionInfoPersistor.AddConnection(connection);
            try
            {
                ServerConnectionsPersistor.SaveServerConnections(new[] { connection.DisplayName });
                // With ConnectAllAtStartup not switched on yet, saving the list writes no file and
                // reading it back gives null.
                Assert.Null(ServerConnectionsPersistor.GetSavedServerConnections());
                Assert.False(File.Exists(EnvironmentService.ServerConnectionsFile));

                ConnectionOptions.ConnectAllAtStartup = true;
                // A name with no saved profile is stored and read back in order next to the real
                // one.
                ServerConnectionsPersistor.SaveServerConnections(new[] { connection.DisplayName, "missing (nobody)" });
                Assert.Equal(new[] { connection.DisplayName, "missing (nobody)" }, ServerConnectionsPersistor.GetSavedServerConnections());

                TestEnvironment.Invoke(() => reconnect.Invoke(mainForm, null));
                // Single demands exactly one explorer node for this connection after
                // ReconnectServers ran on the UI thread; the wait then needs it connected with its
                // Databases folder loaded.
                ServerNode node = TestEnvironment.Invoke(() => View.ServerNodes.Single(n => n.Server.Connection.Equals(connection)));
                TestEnvironment.WaitUntil(() => node.IsConnected && node.Nodes.OfType<DatabaseFolderNode>().Any());
                Remove(node);
            }
            finally
            {
                ConnectionOptions.ConnectAllAtStartup = false;
                ConnectionInfoPersistor.RemoveConnection(connection);
            }
        }
    }
}
