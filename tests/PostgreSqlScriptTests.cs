/*
 * Tests of PostgreSQL script generation, both through the server explorer tree and directly
 * through the provider's generator factory. The constructor looks up fixed objects of testdb, such
 * as the customers table, the big_orders view and the add_one function, and Script runs one
 * generator on a ScriptContext. Tree tests add a server node, walk down it by node text, click
 * script entries and inspect the query window that becomes active. Generator tests check each
 * output for an expected fragment, and the last checks that repeated generation leaves no extra
 * server sessions.
 */
using System;
using System.Linq;
using DbStudio.Data;
using DbStudio.Data.Common.Script;
using DbStudio.ServerExplorer;
using Xunit;
using static DbStudio.Data.Common.Script.ScriptType;

namespace DbStudio.Tests
{
    /// <summary>Job 4 on PostgreSQL: the Script entries of the tree and the generators behind them.</summary>
    public class PostgreSqlScriptTests
    {
        private readonly MainForm _mainForm;
        private readonly Server _server;
        private readonly IDatabase _database;
        private readonly Schema _public;
        private readonly Table _customers;
        private readonly Data.View _bigOrders;
        private readonly Function _addOne;

        public PostgreSqlScriptTests()
        {
            TestEnvironment.Start();
            _mainForm = TestEnvironment.MainForm;
            _server = TestEnvironment.PostgreSqlServer;
            // First throws when testdb or a named object is missing, so a test database without
            // them fails in the constructor.
            _database = _server.GetDatabases().First(d => d.Name == "testdb");
            _public = (Schema)_database.GetSchemas().First(s => s.Name == "public");
            _customers = _public.Tables.First(t => t.Name == "customers");
            _bigOrders = _public.Views.First(v => v.Name == "big_orders");
            _addOne = _public.Functions.First(f => f.Name == "add_one");
        }

        private string Script(ScriptType scriptType, ScriptContext context)
        {
            // Each call asks the factory for the generator of one script type and hands it the
            // context.
            return _server.DbProvider.ScriptGeneratorFactory.GetScriptGenerator(scriptType).Generate(context);
        }

        [Fact]
        public void ScriptEntriesOfTheTreeOpenAQueryWindowWithTheirOwnScript()
        {
            ConnectionInfo connection = TestEnvironment.PostgreSqlConnection();
            ServerNode serverNode = TestEnvironment.Invoke(() =>
            {
                // The node is found by connection equality and connected only when it is not
                // connected yet, so a node left connected by an earlier test is used as it is.
                TestEnvironment.ServerExplorerView.AddServer(connection, false);
                ServerNode node = TestEnvironment.ServerExplorerView.ServerNodes.First(n => n.Server.Connection.Equals(connection));
                if (!node.IsConnected)
                    node.Connect();
                return node;
            });
            // Connecting fills the node's children later, so the test waits for the databases
            // folder before walking the tree.
            TestEnvironment.WaitUntil(() => serverNode.Nodes.OfType<DatabaseFolderNode>().Any());
            TestEnvironment.Invoke(() =>
            {
                // With asynchronous expansion off, ExpandSync fills each level before the next
                // child is looked up by its text.
                TestEnvironment.ServerExplorerView.AsyncExpand = false;
                BaseNode node = serverNode;
                foreach (string text in new[] { "Databases", "testdb", "Schemas", "public", "Functions" })
                {
                    node.ExpandSync();
                    node = node.Nodes.OfType<BaseNode>().First(n => n.Text == text);
                }
                TestEnvironment.ClickScript(node, "New Function (returns Integer)");
                // Each click opens a window that becomes the active one, so it is read straight
                // after its click.
                QueryForm integerWindow = _mainForm.ActiveQueryForm;
                TestEnvironment.ClickScript(node, "New Function (returns Table)");
                QueryForm tableWindow = _mainForm.ActiveQueryForm;

                Assert.Same(serverNode.Server, integerWindow.Server);
                Assert.Contains("FUNCTION public.increment(i integer) RETURNS integer", integerWindow.Editor.Text);
                // The fragments keep the generators' exact spacing and line breaks.
                Assert.Contains("FUNCTION public.get_table (p_pattern VARCHAR) \nRETURNS TABLE (", tableWindow.Editor.Text);
            });
        }

        [Fact]
        public void NewQueryAndScriptsOfAnotherDatabaseRunOnThatDatabase()
        {
            ConnectionInfo connection = TestEnvironment.PostgreSqlConnection();
            // The connection opens the postgres database, so the later asserts show that windows
            // for testdb objects run on testdb instead.
            connection.DatabaseName = "postgres";
            ServerNode serverNode = TestEnvironment.Connect(connection);
            try
            {
                BaseNode schema = TestEnvironment.Child(serverNode, "Databases", "testdb", "Schemas", "public");
                BaseNode customers = TestEnvironment.Child(schema, "Tables", "customers");
                BaseNode orderTotal = TestEnvironment.Child(schema, "Functions", "order_total");
                // Select and Insert come from the customers table's "All Rows" entries, and Create
                // comes from the order_total function.
                QueryForm[] windows = TestEnvironment.Invoke(() => new[] { "Select", "Insert", "Create" }.Select(script =>
                {
                    if (script == "Create")
                        TestEnvironment.ClickScript(orderTotal, script);
                    else
                        TestEnvironment.ClickScript(customers, script, "All Rows");
                    return _mainForm.ActiveQueryForm;
                }).ToArray());
                QueryForm newQuery = TestEnvironment.Invoke(() =>
                {
                    TestEnvironment.ServerExplorerView.SelectedNode = customers;
                    // New Query from the File menu, with the customers node selected, opens a
                    // window on that node's database.
                    TestEnvironment.MenuItem("&File", "&New Query").PerformClick();
                    return _mainForm.ActiveQueryForm;
                });

                Assert.Contains("'c25@example.com', NULL);", windows[1].Editor.Text);
                // Ctrl+Space after "where" offers exactly the two aliases c and o.
                Assert.Equal(new[] { "c", "o" }, TestEnvironment.CompletionAfter(newQuery, "select * from customers c join orders o where", "", System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Space));
                foreach (QueryForm window in new[] { windows[0], windows[2], newQuery })
                {
                    Assert.Equal("testdb", window.Server.Connection.DatabaseName);
                    // A null query runs the window's generated text, and the new query window is
                    // given its own count query.
                    TestEnvironment.Execute(window, window == newQuery ? "select count(*) as n from customers" : null);
                    TestEnvironment.Invoke(() => Assert.StartsWith("Query executed", TestEnvironment.Messages(window)));
                }
                // The Select window's first grid holds all 25 rows of customers.
                TestEnvironment.Invoke(() => Assert.Equal(25, ((System.Data.DataTable)TestEnvironment.Grids(windows[0])[0].DataSource).Rows.Count));
            }
            finally
            {
                // The added server node is removed even when an assertion fails.
                TestEnvironment.Remove(serverNode);
            }
        }

        private void AssertNames(string fragment, ScriptContext context, params ScriptType[] scriptTypes)
        {
            // Every listed script type must contain the same fragment, so a single generator that
            // leaves it out fails the test.
            foreach (ScriptType scriptType in scriptTypes)
                Assert.Contains(fragment, Script(scriptType, context));
        }

        [Fact]
        public void EachGeneratorNamesItsObjectAndTableCreateListsItsItems()
        {
            Schema sales = (Schema)_database.GetSchemas().First(s => s.Name == "sales");
            ScriptContext customers = new ScriptContext(_customers), bigOrders = new ScriptContext(_bigOrders), addOne = new ScriptContext(_addOne);
            AssertNames(" public.customers", customers, TableSelect, TableInsert, TableUpdate, TableDelete, TableAlter, TableRename, TableChangeSchema, TableDrop);
            AssertNames(" public.big_orders", bigOrders, ViewCreate, ViewDrop);
            AssertNames(" sales", new ScriptContext(sales), SchemaCreate, SchemaDrop, NewTable, NewView);
            AssertNames(" hstore", new ScriptContext(_database.GetExtensions().First(e => e.Name == "hstore")), ExtensionCreate, ExtensionAlter, ExtensionDrop);
            AssertNames("CREATE DATABASE testdb;", new ScriptContext(_database), DatabaseCreate);
            AssertNames(" plpgsql", new ScriptContext(_database.GetLanguages().First(l => l.Name == "plpgsql")), LanguageCreate, LanguageAlter, LanguageDrop);
            AssertNames("AS \n SELECT o.id,", bigOrders, ViewCreate);
            AssertNames("FUNCTION public.add_one(i integer)\n RETURNS integer", addOne, FunctionCreate);
            AssertNames("DROP FUNCTION IF EXISTS public.add_one (i integer);", addOne, FunctionDrop);
            // A ScriptContext made from a schema and a name stands for the routines of that name,
            // and add_customer comes out as a procedure.
            AssertNames("CREATE OR REPLACE PROCEDURE public.add_customer(", new ScriptContext(_public, "add_customer"), FunctionFamilyCreate);
            // The overloads come in the catalog's order.
            foreach (string fragment in new[] { "public.order_total (p_customer integer, p_min numeric);", "public.order_total (p_customer integer);", ";\nDROP FUNCTION IF EXISTS public.order_total (" })
                AssertNames(fragment, new ScriptContext(_public, "order_total"), FunctionFamilyDrop);
            // The second argument is a row count: 10 shows up as LIMIT 10, and with 1 the insert
            // script below holds just one row.
            AssertNames("SELECT code, title\nFROM public.remote_regions LIMIT 10;", new ScriptContext(_public.ForeignTables.First(), 10), TableSelect);
            AssertNames("INSERT INTO sales.regions (code, title) VALUES ('NO', 'North');\n", new ScriptContext(sales.Tables.First(), 1), TableInsertData);

            // Columns and constraints share one comma sequence.
            string create = Script(TableCreate, customers);
            Assert.Contains("CREATE TABLE IF NOT EXISTS public.customers (\nid integer not null,", create);
            Assert.Contains("\ncreated date null,\n", create);
            // No ",\n)" in the output shows that the last column or constraint carries no trailing
            // comma.
            Assert.DoesNotContain(",\n)", create);
        }

        [Fact]
        public void CreateScriptsReadFromTheServerGiveTheirConnectionsBack()
        {
            // The quotes in the view query are doubled because the query is placed inside a SQL
            // string literal in the count below.
            var scripts = new (ScriptType, ScriptContext, string)[]
            {
                (FunctionCreate, new ScriptContext(_addOne), "select pg_get_functiondef(oid) from pg_proc where oid = " + _addOne.Oid),
                (ViewCreate, new ScriptContext(_bigOrders), "select definition from pg_views where viewname = ''big_orders'' AND schemaname=''public'';"),
            };
            // Each generator reads its definition with a known query, and pg_stat_activity has one
            // row per backend whose current or last query matches that text.
            foreach (var (scriptType, context, query) in scripts)
            {
                Func<long> backends = () => _server.DbProvider.DataProvider.ExecuteScalar<long>(
                    "select count(*) from pg_stat_activity where query = '" + query + "'");
                long before = backends();
                for (int i = 0; i < 3; i++)
                    Script(scriptType, context);
                // Three runs may add at most one matching backend, so generating a script does not
                // keep a new connection for each call.
                Assert.True(backends() - before <= 1, scriptType + " keeps its connections");
            }
        }
    }
}
