using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DbStudio.Data;
using DbStudio.Data.Common.Script;
using DbStudio.ServerExplorer;
using Xunit;

namespace DbStudio.Tests
{
    /// <summary>Job 4 on PostgreSQL: the Script entries of the tree and the generators behind them.</summary>
    public class PostgreSqlScriptTests
    {
        private readonly MainForm _mainForm;
        private readonly Server _server;
        private readonly IDatabase _database;
        private readonly Schema _public;

        public PostgreSqlScriptTests()
        {
            TestEnvironment.Start();
            _mainForm = TestEnvironment.MainForm;
            _server = new Server(TestEnvironment.PostgreSqlConnection());
            _server.Connect();
            _database = _server.GetDatabases().First(d => d.Name == "testdb");
            _public = (Schema)_database.GetSchemas().First(s => s.Name == "public");
        }

        private string Script(ScriptType scriptType, ScriptContext context)
        {
            return _server.DbProvider.ScriptGeneratorFactory.GetScriptGenerator(scriptType).Generate(context);
        }

        private static ToolStripMenuItem ScriptItem(BaseNode node, string text)
        {
            node.ContextMenu_Opening(node, new CancelEventArgs());
            ToolStripMenuItem script = node.ContextMenuStrip.Items.OfType<ToolStripMenuItem>().First(i => i.Text == "Script");
            return script.DropDownItems.OfType<ToolStripMenuItem>().First(i => i.Text == text);
        }

        [Fact]
        public void ScriptEntriesOfTheTreeOpenAQueryWindowWithTheirOwnScript()
        {
            ConnectionInfo connection = TestEnvironment.PostgreSqlConnection();
            ServerNode serverNode = TestEnvironment.Invoke(() =>
            {
                _mainForm.ServerExplorerView.AddServer(connection, false);
                ServerNode node = _mainForm.ServerExplorerView.ServerNodes.First(n => n.Server.Connection.Equals(connection));
                if (!node.IsConnected)
                    node.Connect();
                return node;
            });
            TestEnvironment.WaitUntil(() => serverNode.Nodes.OfType<DatabaseFolderNode>().Any());
            TestEnvironment.Invoke(() =>
            {
                _mainForm.ServerExplorerView.AsyncExpand = false;
                BaseNode node = serverNode;
                foreach (string text in new[] { "Databases", "testdb", "Schemas", "public", "Functions" })
                {
                    node.ExpandSync();
                    node = node.Nodes.OfType<BaseNode>().First(n => n.Text == text);
                }
                ScriptItem(node, "New Function (returns Integer)").PerformClick();
                QueryForm integerWindow = _mainForm.ActiveQueryForm;
                ScriptItem(node, "New Function (returns Table)").PerformClick();
                QueryForm tableWindow = _mainForm.ActiveQueryForm;

                Assert.Same(serverNode.Server, integerWindow.Server);
                Assert.Contains("CREATE OR REPLACE FUNCTION public.increment(i integer) RETURNS integer", integerWindow.Editor.Text);
                Assert.Contains("CREATE OR REPLACE FUNCTION public.get_table (p_pattern VARCHAR) \nRETURNS TABLE (", tableWindow.Editor.Text);
                Assert.False(tableWindow.IsDirty);
                integerWindow.Close();
                tableWindow.Close();
            });
        }

        [Fact]
        public void EachGeneratorNamesItsObject()
        {
            Schema sales = (Schema)_database.GetSchemas().First(s => s.Name == "sales");
            Table customers = _public.Tables.First(t => t.Name == "customers");
            Data.View bigOrders = _public.Views.First(v => v.Name == "big_orders");
            Function addOne = _public.Functions.First(f => f.Name == "add_one");
            IExtension hstore = _database.GetExtensions().First(e => e.Name == "hstore");
            ILanguage plpgsql = _database.GetLanguages().First(l => l.Name == "plpgsql");
            var expected = new (ScriptType, ScriptContext, string)[]
            {
                (ScriptType.TableSelect, new ScriptContext(customers), "SELECT id, name, email, created\nFROM public.customers;"),
                (ScriptType.TableSelect, new ScriptContext(customers) { ScriptType = 1 }, "SELECT COUNT(1)\nFROM public.customers;"),
                (ScriptType.TableSelect, new ScriptContext(_public.ForeignTables.First(), 10), "SELECT code, title\nFROM public.remote_regions LIMIT 10;"),
                (ScriptType.TableInsert, new ScriptContext(customers), "INSERT INTO public.customers\n\t\t(id, name, email, created)\nVALUES\n\t\t(, '', '', '');"),
                (ScriptType.TableInsertData, new ScriptContext(sales.Tables.First(), 1), "INSERT INTO sales.regions (code, title) VALUES ('NO', 'North');\n"),
                (ScriptType.TableUpdate, new ScriptContext(customers), "UPDATE public.customers\nSET"),
                (ScriptType.TableDelete, new ScriptContext(customers), "DELETE FROM public.customers WHERE"),
                (ScriptType.TableAlter, new ScriptContext(customers), "ALTER TABLE public.customers\n"),
                (ScriptType.TableRename, new ScriptContext(customers), "ALTER TABLE public.customers RENAME TO"),
                (ScriptType.TableChangeSchema, new ScriptContext(customers), "ALTER TABLE public.customers SET SCHEMA"),
                (ScriptType.TableDrop, new ScriptContext(customers), "DROP TABLE IF EXISTS public.customers;"),
                (ScriptType.ViewCreate, new ScriptContext(bigOrders), "CREATE OR REPLACE VIEW public.big_orders AS \n SELECT o.id,"),
                (ScriptType.ViewDrop, new ScriptContext(bigOrders), "DROP VIEW IF EXISTS public.big_orders;"),
                (ScriptType.FunctionCreate, new ScriptContext(addOne), "CREATE OR REPLACE FUNCTION public.add_one(i integer)\n RETURNS integer"),
                (ScriptType.FunctionDrop, new ScriptContext(addOne), "DROP FUNCTION IF EXISTS public.add_one (i integer);"),
                (ScriptType.FunctionFamilyCreate, new ScriptContext(_public, "add_customer"), "CREATE OR REPLACE PROCEDURE public.add_customer(IN p_name character varying)"),
                (ScriptType.FunctionFamilyDrop, new ScriptContext(_public, "order_total"),
                    "DROP FUNCTION IF EXISTS public.order_total (p_customer integer, p_min numeric);\nDROP FUNCTION IF EXISTS public.order_total (p_customer integer);"),
                (ScriptType.SchemaCreate, new ScriptContext(sales), "CREATE SCHEMA IF NOT EXISTS sales;"),
                (ScriptType.SchemaDrop, new ScriptContext(sales), "DROP SCHEMA IF EXISTS sales;"),
                (ScriptType.NewSchema, null, "CREATE SCHEMA IF NOT EXISTS /* Enter schema name here */;"),
                (ScriptType.NewTable, new ScriptContext(sales), "CREATE TABLE IF NOT EXISTS sales./* Enter table name here */ ("),
                (ScriptType.NewView, new ScriptContext(sales), "CREATE OR REPLACE VIEW sales./* Enter view name here */ AS"),
                (ScriptType.NewExtension, null, "CREATE EXTENSION [IF NOT EXISTS] /* Enter extension name here */"),
                (ScriptType.ExtensionCreate, new ScriptContext(hstore), "CREATE EXTENSION IF NOT EXISTS hstore;"),
                (ScriptType.ExtensionAlter, new ScriptContext(hstore), "ALTER EXTENSION hstore UPDATE"),
                (ScriptType.ExtensionDrop, new ScriptContext(hstore), "DROP EXTENSION IF EXISTS hstore"),
                (ScriptType.NewLanguage, null, "LANGUAGE name;"),
                (ScriptType.LanguageCreate, new ScriptContext(plpgsql), "LANGUAGE plpgsql;"),
                (ScriptType.LanguageAlter, new ScriptContext(plpgsql), "LANGUAGE plpgsql RENAME TO new_name;"),
                (ScriptType.LanguageDrop, new ScriptContext(plpgsql), "LANGUAGE [ IF EXISTS ] plpgsql"),
            };
            foreach (var (scriptType, context, fragment) in expected)
                Assert.Contains(fragment, Script(scriptType, context));
        }

        [Fact]
        public void TableCreateNamesTheTableBeforeItsItemsAndSeparatesEveryItemButTheLast()
        {
            string script = Script(ScriptType.TableCreate, new ScriptContext(_public.Tables.First(t => t.Name == "customers")));

            string body = script.Substring(script.IndexOf("CREATE TABLE IF NOT EXISTS public.customers (\n", StringComparison.Ordinal));
            string[] items = body.Split('\n').Skip(1).TakeWhile(line => line != ");").ToArray();
            Assert.Equal("id integer not null,", items[0]);
            Assert.Equal("created date null,", items[3]);
            Assert.Contains("customers_pkey,", items);
            Assert.All(items.Take(items.Length - 1), item => Assert.EndsWith(",", item));
            Assert.False(items.Last().EndsWith(","));
            Assert.EndsWith(");\n", script);
        }

        [Fact]
        public void CreateScriptsReadFromTheServerGiveTheirConnectionsBack()
        {
            Function addOne = _public.Functions.First(f => f.Name == "add_one");
            Data.View bigOrders = _public.Views.First(v => v.Name == "big_orders");
            string functionQuery = "select pg_get_functiondef(oid) from pg_proc where oid = " + addOne.Oid;
            string viewQuery = "select definition from pg_views where viewname = ''big_orders'' AND schemaname=''public'';";
            Func<string, long> backends = query => _server.DbProvider.DataProvider.ExecuteScalar<long>(
                "select count(*) from pg_stat_activity where query = '" + query + "'");

            long functionBefore = backends(functionQuery), viewBefore = backends(viewQuery);
            for (int i = 0; i < 3; i++)
            {
                Script(ScriptType.FunctionCreate, new ScriptContext(addOne));
                Script(ScriptType.ViewCreate, new ScriptContext(bigOrders));
            }

            Assert.True(backends(functionQuery) - functionBefore <= 1);
            Assert.True(backends(viewQuery) - viewBefore <= 1);
        }
    }
}
