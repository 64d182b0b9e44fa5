/*
 * Runs the query, tree, script, completion and dashboard checks against SQL Server through the
 * connection TestEnvironment builds with SQL Server authentication. Most tests use one Server
 * object that is connected once and shared, calling the provider's script generators, language
 * provider and dashboard maker directly. The tree and login tests go through Server Explorer and
 * the connection check instead. Query-window tests use Run, which opens a window for the shared
 * server, executes through the Query menu, runs the check on the UI thread and always closes the
 * window. Expected values rely on the fixed contents of the TestDb database.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using DbStudio.Core.Persistence;
using DbStudio.Data;
using DbStudio.Data.Common.Script;
using DbStudio.ServerExplorer;
using Xunit;
using static DbStudio.Tests.TestEnvironment;

namespace DbStudio.Tests
{
    /// <summary>Job 10: jobs 2 to 7 against the SQL Server stand-in, with SQL Server authentication.</summary>
    public class SqlServerTests
    {
        /// <summary>
        /// The connected server shared by the whole test run; the constructor only reads it, so
        /// every test here reuses one connection.
        /// </summary>
        readonly Server _server;

        public SqlServerTests()
        {
            TestEnvironment.Start();
            _server = TestEnvironment.SqlServerServer;
        }

        /// <summary>
        /// Looks the schema up on the shared server's TestDb and casts it to Schema; the script and
        /// dashboard tests start from here.
        /// </summary>
        Schema Schema(string name) => (Schema)_server.GetDatabase("TestDb").GetSchema(name);

        /// <summary>New Query for the server, Query → Execute, then the check on the window's results.</summary>
        void Run(string text, Action<QueryForm> check)
        {
            MainForm mainForm = TestEnvironment.MainForm;
            QueryForm form = TestEnvironment.Invoke(() => mainForm.NewQuery(_server));
            try
            {
                TestEnvironment.Execute(form, text);
                TestEnvironment.Invoke(() => check(form));
            }
            finally
            {
                // The window is closed in finally, so a failed check doesn't leave it open for the
                // next test.
                TestEnvironment.Invoke(() => form.Close());
            }
        }

        [Fact]
        public void ConnectBrowseTheTreeAndScriptATableFromItsMenu()
        {
            ServerNode node = Connect(TestEnvironment.SqlServerConnection());
            try
            {
                Assert.Equal(new[] { "master", "TestDb" }, Texts(node, "Databases"));
                Assert.Equal(new[] { "dbo", "guest", "sales" }, Texts(node, "Databases", "TestDb", "Schemas"));
                BaseNode dbo = Child(node, "Databases", "TestDb", "Schemas", "dbo");
                Assert.Equal(new[] { "Tables", "Views", "Procedures", "Functions" }, Texts(dbo));
                BaseNode customers = Child(dbo, "Tables", "Customers");
                // SQL Server column nodes show type and nullability in parentheses after the name,
                // in table order.
                Assert.Equal(new[] { "Id (int, not null)", "Name (nvarchar(100), not null)", "City (nvarchar(50), null)", "Active (bit, not null)" },
                    Texts(customers, "Columns"));
                // Indexes are compared unsorted here, with the primary key first.
                Assert.Equal(new[] { "PK_Customers", "IX_Customers_City" }, Texts(customers, "Indexes"));
                Assert.Equal(new[] { "trg_Customers_NoDelete" }, Texts(customers, "Triggers"));
                BaseNode sales = Child(node, "Databases", "TestDb", "Schemas", "sales");
                Assert.Contains("OrderDate (date, not null)", Texts(sales, "Tables", "Orders", "Columns"));
                Assert.Equal(new[] { "LargeOrders" }, Texts(sales, "Views"));
                Assert.Equal(new[] { "[GetCustomerOrders] ()" }, Texts(sales, "Procedures"));
                Assert.Equal(new[] { "[fn_CustomerTotal] ()" }, Texts(sales, "Functions"));

                // Script → Select → 10 Rows opens a query window holding the generated script.
                string text = TestEnvironment.Invoke(() =>
                {
                    // Clicking Script → Select → 10 Rows opens a new window that becomes the
                    // active one; its text is still read after Close.
                    ClickScript(customers, "Select", "10 Rows");
                    QueryForm form = TestEnvironment.MainForm.ActiveQueryForm;
                    form.Close();
                    return form.Editor.Text;
                });
                Assert.Equal("SELECT TOP 10 [Id], [Name], [City], [Active]\nFROM [dbo].[Customers];", text);
            }
            finally
            {
                Remove(node);
            }
        }

        [Fact]
        public void RefusedLoginGivesTheServersMessage()
        {
            string message;
            // A refused login yields the server's own message naming the user.
            Assert.False(TestEnvironment.SqlServerConnection("wrong").CheckConnection(out message));
            Assert.Contains("Login failed for user 'sa'.", message);
            // A semicolon in the password stays part of the password, so the server refuses the login.
            Assert.False(TestEnvironment.SqlServerConnection("wrong;pass").CheckConnection(out message));
            Assert.Contains("Login failed for user 'sa'.", message);
        }

        [Fact]
        public void QueryWindowShowsTwoResultSetsAndThePrint()
        {
            Run("SELECT * FROM dbo.Customers; SELECT TOP 2 * FROM sales.Orders; PRINT 'hello'", form =>
            {
                // Row counts per grid: four customers from the first select and two orders limited
                // by TOP 2; the PRINT output goes to the messages pane.
                Assert.Equal(new[] { 4, 2 }, TestEnvironment.Grids(form).Select(g => g.Rows.Count));
                Assert.Equal("Ada Lovelace", TestEnvironment.Grids(form)[0].Rows[0].Cells["Name"].Value);
                Assert.Contains("hello", TestEnvironment.Messages(form));
            });
        }

        [Fact]
        public void AUserErrorIsAServerMessageNotAnError()
        {
            Run("SELECT TOP 1 * FROM dbo.Customers; SELECT * FROM nosuch", form =>
            {
                Assert.Single(TestEnvironment.Grids(form));
                Assert.Contains("Invalid object name 'nosuch'.", TestEnvironment.Messages(form));
                ListView errors = TestEnvironment.Field<ListView>(TestEnvironment.MainForm.ErrorForm, "lvwErrors");
                // The first statement still yields its grid, and the server's message is shown;
                // unlike the PostgreSQL run, no entry for the failing name may reach the error
                // list.
                Assert.DoesNotContain(errors.Items.Cast<ListViewItem>(), i => i.Text.Contains("nosuch"));
            });
        }

        [Fact]
        public void GeneratorsPerScriptType()
        {
            Schema dbo = Schema("dbo"), sales = Schema("sales");
            Table customers = dbo.GetTable("Customers"), orders = sales.GetTable("Orders");
            Data.View view = dbo.GetView("CustomerCities");
            Procedure procedure = sales.Procedures.Single();
            Function function = sales.Functions.Single();
            // Shared contexts for the Orders and Customers tables, reused by the cases that need
            // no extra setting.
            ScriptContext o = new ScriptContext(orders), c = new ScriptContext(customers);
            // Each case names a script type, the context it runs on and a fragment the output must
            // contain. ScriptType 1 on the table gives COUNT(1) and 2 on the view gives COUNT(*),
            // while the unset context lists the columns. The second constructor argument also
            // changes the output, as the two NewFunction cases show, and a null context is passed
            // where the generator needs no object.
            var cases = new (ScriptType type, ScriptContext context, string part)[]
            {
                (ScriptType.TableSelect, new ScriptContext(customers) { ScriptType = 1 }, "SELECT COUNT(1)\nFROM [dbo].[Customers];"),
                (ScriptType.TableSelect, new ScriptContext(view) { ScriptType = 2 }, "SELECT COUNT(*)\nFROM [dbo].[CustomerCities];"),
                (ScriptType.TableSelect, new ScriptContext(view), "SELECT [Id], [Name], [City]\nFROM [dbo].[CustomerCities];"),
                (ScriptType.TableInsert, c, "([Id], [Name], [City], [Active])\nVALUES\n\t\t(, '', '', '');"),
                (ScriptType.TableInsertData, new ScriptContext(orders, 2), "[Note]) VALUES (2, NULL, 35.00, '2024-02-03', NULL);\n"),
                (ScriptType.TableCreate, o, "[Amount] decimal not null,\n[OrderDate] date not null,\n"),
                (ScriptType.TableUpdate, o, "UPDATE [sales].[Orders]"),
                (ScriptType.TableDelete, o, "DELETE FROM [sales].[Orders]"),
                (ScriptType.TableAlter, o, "ALTER TABLE [sales].[Orders]"),
                (ScriptType.TableDrop, o, "DROP TABLE [sales].[Orders];"),
                (ScriptType.TableRename, o, "EXEC sp_rename '[sales].[Orders]', /*"),
                (ScriptType.TableChangeSchema, o, "ALTER SCHEMA /* enter new schema name here */ TRANSFER [sales].[Orders];"),
                (ScriptType.ViewCreate, new ScriptContext(sales.GetView("LargeOrders")), "CREATE VIEW sales.LargeOrders AS\nSELECT OrderId, CustomerId, Amount\n"),
                (ScriptType.ViewDrop, new ScriptContext(view), "DROP VIEW [dbo].[CustomerCities];"),
                (ScriptType.ProcedureCreate, new ScriptContext(procedure), "CREATE PROCEDURE sales.GetCustomerOrders @CustomerId int, @Since date\nAS\n"),
                (ScriptType.ProcedureDrop, new ScriptContext(procedure), "DROP PROCEDURE [sales].[GetCustomerOrders];"),
                (ScriptType.FunctionCreate, new ScriptContext(function), "CREATE FUNCTION sales.fn_CustomerTotal (@CustomerId int)\n"),
                (ScriptType.FunctionDrop, new ScriptContext(function), "DROP FUNCTION [sales].[fn_CustomerTotal];"),
                (ScriptType.DatabaseCreate, new ScriptContext(_server.GetDatabase("TestDb")), "CREATE DATABASE [TestDb]\nGO"),
                (ScriptType.SchemaCreate, new ScriptContext(sales), "CREATE SCHEMA [sales];"),
                (ScriptType.SchemaDrop, new ScriptContext(sales), "DROP SCHEMA [sales];"),
                (ScriptType.NewSchema, null, "CREATE SCHEMA /*"),
                (ScriptType.NewTable, new ScriptContext(sales), "CREATE TABLE [sales]./*"),
                (ScriptType.NewView, new ScriptContext(sales), "CREATE VIEW [sales]./*"),
                (ScriptType.NewFunction, new ScriptContext(sales, 1), "[sales].increment("),
                (ScriptType.NewFunction, new ScriptContext(sales, 2), "[sales].get_table ("),
                (ScriptType.ExtensionCreate, null, "(DefaultScriptGenerator)"),
            };
            // Each generator is fetched from the provider's factory and run on the UI thread;
            // Contains checks only the fragment, not the whole script.
            foreach (var t in cases)
                Assert.Contains(t.part, TestEnvironment.Invoke(() => _server.DbProvider.ScriptGeneratorFactory.GetScriptGenerator(t.type).Generate(t.context)));
        }

        [Fact]
        public void CompletionListsTablesAndViewsColumnsAndKeywordsOnce()
        {
            QueryForm form = TestEnvironment.Invoke(() => new QueryForm(_server));
            try
            {
                // After "from" and a space the list holds tables and views from every schema,
                // sorted and without schema names.
                Assert.Equal(new[] { "CustomerCities", "Customers", "LargeOrders", "Orders" }, CompletionAfter(form, "select * from", " "));
                Assert.Equal(new[] { "Active", "City", "Id", "Name" }, CompletionAfter(form, "select Customers", "."));
                // The alias o is resolved to sales.Orders, so its columns are offered after the
                // dot.
                Assert.Equal(new[] { "Amount", "CustomerId", "Note", "OrderDate", "OrderId" }, CompletionAfter(form, "select * from sales.Orders o where o", "."));
                // After "where" and a space the aliases defined in the from clause are offered,
                // sorted.
                Assert.Equal(new[] { "cc", "cu" }, CompletionAfter(form, "select * from Customers as cu join CustomerCities cc where", " "));
                // Ctrl+Space after a bare dot must leave no completion window, so the helper
                // returns an empty array.
                Assert.Empty(CompletionAfter(form, "select * from .", "", Keys.Control | Keys.Space));
                string[] keywords = CompletionAfter(form, "select 1 and", " ");
                // The keyword list holds "select" once in any letter case and also holds type
                // names such as nvarchar.
                Assert.Single(keywords, k => k.Equals("select", StringComparison.OrdinalIgnoreCase));
                Assert.Contains("nvarchar", keywords);
            }
            finally
            {
                TestEnvironment.Invoke(() => form.Dispose());
            }
        }

        [Fact]
        public void KeywordsHoldWhileAnotherThreadMakesProviders()
        {
            // Background jobs such as loading the tree make language providers while the editor reads the keywords.
            var lp = _server.DbProvider.LanguageProvider;
            var stop = new System.Threading.ManualResetEventSlim();
            // A second thread reads LanguageProvider in a tight loop until signalled, while this
            // thread checks a keyword on the provider taken before it started.
            var maker = new System.Threading.Thread(() => { while (!stop.IsSet) { var p = _server.DbProvider.LanguageProvider; } });
            maker.Start();
            try
            {
                // 100000 checks give the other thread many chances to run at the same time.
                for (int i = 0; i < 100000; i++)
                    Assert.True(lp.IsKeyword("select"));
            }
            finally
            {
                stop.Set();
                // Set then Join so the loop thread has ended before the next test starts.
                maker.Join();
            }
        }

        [Fact]
        public void TableDashboardShowsCountsColumnsAndRows()
        {
            string html = TestEnvironment.Invoke(() => _server.DbProvider.DashboardMakerFactory.GetDashboardMaker(Schema("dbo").GetTable("Customers")).MakeDashboard());
            // The dashboard is HTML; each count is matched with its heading and the tag around it:
            // four rows, four columns, two indexes, one trigger.
            foreach (string count in new[] { "Rows</h3><p>4<", "Columns</h3><p>4<", "Indexes</h3><p>2<", "Triggers</h3><p>1<" })
                Assert.Contains(count, html);
            Assert.Contains("<tr><td>Name</td><td>nvarchar(100)</td><td>not null</td></tr>", html);
            // A null City is written as an empty cell and the bit column as False.
            Assert.Contains("<tr><td>3</td><td>Grace Hopper</td><td></td><td>False</td></tr>", html);
        }
    }
}
