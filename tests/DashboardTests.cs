/*
 * Checks the HTML dashboards built for a server, database, schema, view and table of the test
 * PostgreSQL database, and the title the dashboard form shows as the selection changes. Expected
 * counts come either from the fixed contents of testdb or from queries that Count runs over its
 * own Npgsql connection, and Rows counts the rows of an HTML table found by its id. Html builds
 * each page straight from the provider's dashboard maker factory. The constructor saves the static
 * DashboardOptions that the tests change, and Dispose restores them.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

using DbStudio.Core;
using DbStudio.Data;
using Npgsql;
using Xunit;

namespace DbStudio.Tests
{
    /// <summary>Job 7: the dashboard of the selected object, checked on the HTML the form renders.</summary>
    public class DashboardTests : IDisposable
    {
        private readonly IServer _server;
        private readonly int _previewRows;
        private readonly bool _showDefinition;

        public DashboardTests()
        {
            TestEnvironment.Start();
            _server = TestEnvironment.PostgreSqlServer;
            _previewRows = DashboardOptions.PreviewRows;
            _showDefinition = DashboardOptions.ShowObjectDefinition;
        }

        public void Dispose()
        {
            DashboardOptions.PreviewRows = _previewRows;
            DashboardOptions.ShowObjectDefinition = _showDefinition;
        }

        /// <summary>What DashboardForm renders for the object: the engine's maker for it.</summary>
        private static string Html(IServerChild child)
        {
            return child.Server.DbProvider.DashboardMakerFactory.GetDashboardMaker(child).MakeDashboard();
        }

        private static int Rows(string html, string tableId)
        {
            // Counts the literal <tr> tags inside the first table with this id, up to its first
            // </table>; for <table id="tData"><tr>…</tr><tr>…</tr></table> that gives 2. Without
            // Singleline mode the dot does not cross a line break, so a table written over several
            // lines is not matched and gives 0.
            return Regex.Matches(Regex.Match(html, "<table id=\"" + tableId + "\">(.*?)</table>").Groups[1].Value, "<tr>").Count;
        }

        private static long Count(string sql)
        {
            // Uses a connection of its own rather than the application's providers, so the
            // expected numbers do not come from the code being tested.
            using (NpgsqlConnection connection = new NpgsqlConnection(TestEnvironment.PostgreSqlConnection().ConnectionString))
            {
                connection.Open();
                return Convert.ToInt64(new NpgsqlCommand(sql, connection).ExecuteScalar());
            }
        }

        private ISchema Schema(string name)
        {
            return _server.GetDatabase("testdb").GetSchema(name);
        }

        [Fact]
        public void TheDashboardFollowsTheSelectionAndCountsItsObjects()
        {
            DashboardOptions.ShowObjectDefinition = false;
            IDatabase database = _server.GetDatabase("testdb");
            ISchema schema = Schema("public");
            View view = schema.GetView("big_orders");
            // Reads the main form's field named _dashboardForm, so the test drives the instance
            // the application shows.
            DashboardForm form = TestEnvironment.Field<DashboardForm>(TestEnvironment.MainForm, "_dashboardForm");
            foreach (IServerChild child in new IServerChild[] { _server, database, schema, view })
            {
                TestEnvironment.Invoke(() => form.InspectObject(child));
                // Each InspectObject call must set the title label to the object's FullName, which
                // is read back through Invoke.
                Assert.Equal(child.FullName, TestEnvironment.Invoke(() => TestEnvironment.Field<System.Windows.Forms.Label>(form, "lblTitle").Text));
            }

            string serverHtml = Html(_server);
            Assert.StartsWith("<", serverHtml.TrimStart());
            Assert.DoesNotContain("{|BODY|}", serverHtml);
            // The expected count leaves out template databases, since the query filters on
            // datistemplate.
            Assert.Contains("<h3>Databases</h3><p>" + Count("SELECT count(*) FROM pg_database WHERE NOT datistemplate") + "</p>", serverHtml);
            // Fixed numbers such as two schemas, two tables and one view depend on what testdb
            // holds.
            Assert.Contains("<h3>Schemas</h3><p>2</p>", Html(database));
            string schemaHtml = Html(schema);
            Assert.Contains("<h2>Schema: public</h2>", schemaHtml);
            Assert.Contains("<h3>Tables</h3><p>2</p>", schemaHtml);
            Assert.Contains("<h3>Views</h3><p>1</p>", schemaHtml);
            Assert.DoesNotContain("<h3>Procedures</h3>", schemaHtml);
            string viewHtml = Html(view);
            Assert.Contains("<h2>View: big_orders</h2>", viewHtml);
            Assert.Contains("<h3>Rows</h3><p>" + Count("SELECT count(*) FROM public.big_orders") + "</p>", viewHtml);
            Assert.Contains("<tr><td>amount</td>", viewHtml);
        }

        [Fact]
        public void TablePreviewFollowsPreviewRowsAndTheDefinitionItsOption()
        {
            Table table = Schema("public").GetTable("customers");
            DashboardOptions.PreviewRows = 3;
            DashboardOptions.ShowObjectDefinition = false;
            string html = Html(table);

            Assert.Contains("<h3>Rows</h3><p>" + Count("SELECT count(*) FROM public.customers") + "</p>", html);
            Assert.Contains("<h3>Columns</h3><p>4</p>", html);
            Assert.Contains("<h3>Indexes</h3><p>2</p>", html);
            Assert.Contains("<h3>Triggers</h3><p>1</p>", html);
            Assert.Contains("<tr><td>name</td><td>character varying(100)</td><td>not null</td></tr>", html);
            // Four columns give four <tr> rows in tColumns, and PreviewRows = 3 caps tData at
            // three rows; customers must hold at least five rows for the later check.
            Assert.Equal(4, Rows(html, "tColumns"));
            Assert.Equal(3, Rows(html, "tData"));
            Assert.DoesNotContain("Definition", html);

            // The options changed for the same table, as a user changes them between two selections.
            DashboardOptions.PreviewRows = 5;
            DashboardOptions.ShowObjectDefinition = true;
            // This is the same Table object, so the new row count and the Definition section show
            // that MakeDashboard reads the options on every call.
            html = Html(table);
            Assert.Equal(5, Rows(html, "tData"));
            Assert.Contains("<h3>Definition</h3>", html);
            // Searching only after the Definition heading ties CREATE TABLE to that section.
            Assert.Contains("CREATE TABLE", html.Substring(html.IndexOf("<h3>Definition</h3>")));
        }

        [Fact]
        public void ATableInAMixedCaseSchemaShowsItsRows()
        {
            IDatabase postgres = _server.GetDatabase("postgres");
            var provider = new Data.PostgreSql.PostgreSqlDataProvider(postgres.ConnectionString);
            // Quoted names keep their capitals, so the schema is Mixed, not mixed; the two
            // inserted rows are what the assertions below count.
            provider.ExecuteDataSet("CREATE SCHEMA \"Mixed\"; CREATE TABLE \"Mixed\".t (id int); INSERT INTO \"Mixed\".t VALUES (1), (2);", new System.Data.DataSet());
            try
            {
                DashboardOptions.ShowObjectDefinition = false;
                string html = Html(postgres.GetSchema("Mixed").GetTable("t"));
                Assert.Contains("<h3>Rows</h3><p>2</p>", html);
                Assert.Equal(2, Rows(html, "tData"));
            }
            finally
            {
                // Dropped in finally with CASCADE, so the table goes too and a failed assertion
                // leaves no schema behind.
                provider.ExecuteDataSet("DROP SCHEMA \"Mixed\" CASCADE", new System.Data.DataSet());
            }
        }

        [Fact]
        public void AnEmptyTableShowsOneNoRowsCellSpanningEveryColumn()
        {
            // pg_seclabel is an empty catalog table of five columns.
            ISchema catalog = new Schema("pg_catalog", _server.GetDatabase("testdb"));
            // Schema and Table are built directly instead of being looked up, which reaches a
            // table in pg_catalog.
            string html = Html(new Table("pg_seclabel", catalog));

            Assert.Contains("<h3>Rows</h3><p>0</p>", html);
            Assert.Contains("<tr><td colspan=\"5\">(No rows)</td></tr></table>", html);
        }
    }
}
