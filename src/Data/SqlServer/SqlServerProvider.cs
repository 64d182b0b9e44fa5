/*
 * Implements the SQL Server provider and its helpers. SqlServerProvider builds a new helper object
 * on every property read; the data, language and metadata helpers are handed the server's
 * connection string as it is at that moment. SqlServerDataProvider opens a new SqlConnection for
 * each call and forwards server messages through ConnectionMessage. SqlServerMetadataProvider
 * writes catalog queries as text, doubles single quotes in names placed inside literals, and reads
 * the rows into model objects. SqlServerDbFeatureProvider lists the supported object kinds, and
 * SqlServerStaticProvider supplies the local server name and default database.
 */
using System;
using DbStudio.Core;
using System.Collections.Generic;
using DbStudio.Data.Common;
using DbStudio.Data.Common.Connection;
using System.Data.SqlClient;
using System.Data;
using DbStudio.Data.CodeCompletion;
using DbStudio.Data.Common.Script;
using DbStudio.Data.Common.Dashboard;
using DbStudio.Data.Common.Dom;
using DbStudio.Data.SqlServer.Dom;

using DbStudio.Data.SqlServer.CodeCompletion;
using DbStudio.Data.SqlServer.Script;

namespace DbStudio.Data.SqlServer
{
    internal class SqlServerProvider : IDbEngineProvider
    {
        private IServer _server;
        DbEngine _dbEngine;

        /// <summary>
        /// Stores only the server, so _dbEngine keeps its default value.
        /// </summary>
        internal SqlServerProvider(IServer server)
        {
            _server = server;
        }

        /// <summary>
        /// Stores only the engine, so _server stays null and the members that read
        /// _server.ConnectionString need the other constructor.
        /// </summary>
        internal SqlServerProvider(DbEngine dbEngine)
        {
            _dbEngine = dbEngine;
        }

        public ICodeCompletionBinding CodeCompletionBinding
        {
            // The completion binding gets the server given at construction, which is null when the
            // engine constructor was used.
            get { return new SqlServerCompletionBinding(_server); }
        }

        public IConnectionProvider ConnectionProvider
        {
            get { return new DbStudio.Data.SqlServer.Connection.SqlServerConnectionProvider(); }
        }

        public IDashboardMakerFactory DashboardMakerFactory
        {
            get { return new DefaultDashboardMakerFactory(); }
        }

        public IDataProvider DataProvider
        {
            // The connection string is read on each access, so a changed ConnectionInfo is picked
            // up by the next provider built.
            get { return new SqlServerDataProvider(_server.ConnectionString); }
        }

        public IDbFeatureProvider DbFeatureProvider
        {
            get { return new SqlServerDbFeatureProvider(); }
        }

        public IExpressionFinder ExpressionFinder
        {
            get { return new SqlServerExpressionFinder(); }
        }

        public ILanguageProvider LanguageProvider
        {
            get { return new SqlServerLanguageProvider(_server.ConnectionString); }
        }

        public IMetadataProvider MetadataProvider
        {
            get { return new SqlServerMetadataProvider(_server.ConnectionString); }
        }

        public IScriptGeneratorFactory ScriptGeneratorFactory
        {
            get { return new SqlServerScriptGeneratorFactory(); }
        }

        public IStaticProvider StaticProvider
        {
            get { return new SqlServerStaticProvider(); }
        }
    }

    class SqlServerDbFeatureProvider : IDbFeatureProvider
    {
        public Boolean CaseSensitiveObjectNames
        {
            // Reports that object names are compared without regard to case.
            get { return false; }
        }

        /// <summary>
        /// Returns true only for the twelve listed kinds; any other value falls to false.
        /// </summary>
        public Boolean IsFeatureSupported(DbFeature dbFeature)
        {
            switch (dbFeature)
            {
                case DbFeature.Server:
                case DbFeature.ServerLogin:
                case DbFeature.Job:
                case DbFeature.Database:
                case DbFeature.DatabaseUser:
                case DbFeature.Schema:
                case DbFeature.Table:
                case DbFeature.View:
                case DbFeature.StoredProcedure:
                case DbFeature.Function:
                case DbFeature.Index:
                case DbFeature.Trigger:
                    return true;
                default:
                    return false;
            }
        }
    }

    /// <summary>
    /// Runs SQL text against one connection string. Each method opens its own connection, and all
    /// server messages are passed on as ConnectionMessage events.
    /// </summary>
    class SqlServerDataProvider : IDataProvider
    {
        string _connectionString;
        public event EventHandler<ConnectionMessageEventArgs> ConnectionMessage;
        public SqlServerDataProvider(String connectionString)
        {
            _connectionString = connectionString;
        }

        public DataTable ExecuteDataTable(String queryText)
        {
            using (SqlConnection connection = new SqlConnection(_connectionString))
            {
                // With this set, user errors that would otherwise throw a SqlException are raised
                // as InfoMessage events. A failing statement can therefore show up as a message
                // and a short or empty result instead of an exception.
                connection.FireInfoMessageEventOnUserErrors = true;

                // The handler is attached before Open, so messages from opening and from running
                // the command are both forwarded.
                connection.InfoMessage += new SqlInfoMessageEventHandler(Connection_InfoMessage);
                connection.Open();

                SqlCommand command = new SqlCommand(queryText, connection) { CommandTimeout = ConnectionOptions.CommandTimeout };

                SqlDataAdapter adapter = new SqlDataAdapter(command);

                DataTable dataTable = new DataTable();
                // The connection is already open, so Fill leaves it open. The using block closes
                // it once the first result set has been read into the new table.
                adapter.Fill(dataTable);

                return dataTable;
            }
        }

        public void ExecuteDataSet(String queryText, DataSet dataSet)
        {
            using (SqlConnection connection = new SqlConnection(_connectionString))
            {
                connection.FireInfoMessageEventOnUserErrors = true;

                connection.InfoMessage += new SqlInfoMessageEventHandler(Connection_InfoMessage);
                connection.Open();

                SqlCommand command = new SqlCommand(queryText, connection) { CommandTimeout = ConnectionOptions.CommandTimeout };

                SqlDataAdapter adapter = new SqlDataAdapter(command);

                // The caller's DataSet receives one table for each result set the command returns.
                adapter.Fill(dataSet);
            }
        }

        /// <summary>
        /// The connection is not disposed here once the reader is returned; CloseConnection makes
        /// disposing the reader close it, so callers must dispose the reader. If opening or
        /// executing throws, the connection is disposed before the exception goes on.
        /// </summary>
        public IDataReader ExecuteReader(String queryText)
        {
            SqlConnection connection = new SqlConnection(_connectionString);
            try
            {
                connection.FireInfoMessageEventOnUserErrors = true;

                connection.InfoMessage += new SqlInfoMessageEventHandler(Connection_InfoMessage);
                connection.Open();

                SqlCommand command = new SqlCommand(queryText, connection) { CommandTimeout = ConnectionOptions.CommandTimeout };

                // CloseConnection ties the connection's life to the reader. The caller's using
                // around the reader is what closes it.
                return command.ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch
            {
                connection.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Returns the first column of the first row, unboxed to T. An empty result gives null,
        /// which throws NullReferenceException for value types, and a boxed value of another type
        /// throws InvalidCastException.
        /// </summary>
        public T ExecuteScalar<T>(String queryText)
        {
            using (SqlConnection connection = new SqlConnection(_connectionString))
            {
                connection.FireInfoMessageEventOnUserErrors = true;

                connection.InfoMessage += new SqlInfoMessageEventHandler(Connection_InfoMessage);
                connection.Open();

                SqlCommand command = new SqlCommand(queryText, connection) { CommandTimeout = ConnectionOptions.CommandTimeout };

                return (T)command.ExecuteScalar();
            }
        }

        protected virtual void OnConnectionMessage(ConnectionMessageEventArgs e)
        {
            ConnectionMessage?.Invoke(this, e);
        }

        private void Connection_InfoMessage(object sender, SqlInfoMessageEventArgs e)
        {
            // Only the combined message text is passed on; the severity and number of each error
            // are dropped.
            OnConnectionMessage(new ConnectionMessageEventArgs(e.Message));
        }
    }

    class SqlServerStaticProvider : IStaticProvider
    {
        internal const String LOCAL_SERVER = "localhost";
        internal const String DEFAULT_DATABASE = "master";

        public String LocalServerName
        {
            get { return SqlServerStaticProvider.LOCAL_SERVER; }
        }

        public String DefaultDatabase
        {
            get { return SqlServerStaticProvider.DEFAULT_DATABASE; }
        }
    }
    /// <summary>
    /// Reads SQL Server catalog data for the object tree. Every method opens its own reader through
    /// a new SqlServerDataProvider.
    /// </summary>
    class SqlServerMetadataProvider : IMetadataProvider
    {
        String _connectionString;
        public SqlServerMetadataProvider(String connectionString)
        {
            _connectionString = connectionString;
        }

        /// <summary>
        /// Doubles single quotes so a name stays one literal inside '...': O'Hara becomes O''Hara.
        /// Null stays null, which formats as empty text.
        /// </summary>
        private static String EscapeLiteral(String value)
        {
            return value?.Replace("'", "''");
        }

        public List<Column> GetColumns(ISelectable selectable)
        {
            List<Column> items = new List<Column>();

            // Each part is bracket-quoted inside one literal argument, for example schema dbo and
            // table O'Hara become ...[dbo].[O''Hara]'.
            string commandText = string.Format("sp_help '[{0}].[{1}].[{2}]'", EscapeLiteral(Convert.ToString(selectable.Database)), EscapeLiteral(selectable.Schema.Name), EscapeLiteral(selectable.Name));            

            using (IDataReader reader = new SqlServerDataProvider(selectable.Schema.ConnectionString).ExecuteReader(commandText))
            {
                // table/column info

                reader.NextResult();

                while (reader.Read())
                {                    
                    // sp_help gives the length in bytes; nchar and nvarchar take two a character.
                    string type = reader["Type"].ToString();
                    // Example: an nvarchar(50) column reports 100 and becomes 50. A max-length
                    // column reports -1, and the length > 0 check leaves it at -1.
                    int length = Convert.ToInt32(reader["Length"]);
                    if ((type == "nchar" || type == "nvarchar") && length > 0)
                        length /= 2;
                    // sp_help reports Nullable as the text yes or no, so any other text counts as
                    // not nullable.
                    items.Add(new Column(selectable, reader["Column_name"].ToString(), type, length.ToString(), reader["Nullable"].ToString().Equals("yes", StringComparison.OrdinalIgnoreCase)));
                }
            }

            return items;
        }

        public List<Constraint> GetConstraints(ISelectable selectable)
        {
            // Always empty, so Selectable caches an empty list and never queries constraints for
            // this engine.
            return new List<Constraint>();
        }

        public List<Index> GetIndexes(ISelectable selectable)
        {
            List<Index> items = new List<Index>();

            // The join to sys.tables means views get no indexes. A heap shows up in sys.indexes
            // with a NULL name, which ToString turns into empty text.
            string commandText = string.Format(@"select I.name
                                                from sys.indexes I
                                                inner join sys.tables T on I.object_id = T.object_id
                                                inner join sys.schemas S on T.schema_id = S.schema_id
                                                where S.name = '{0}'
                                                and T.name = '{1}'; ", EscapeLiteral(selectable.Schema.Name), EscapeLiteral(selectable.Name));


            using (IDataReader reader = new SqlServerDataProvider(selectable.Schema.ConnectionString).ExecuteReader(commandText))
            {
               
                while (reader.Read())
                {
                    string indexName = reader["name"].ToString();

                    // Skipping blank names leaves out that heap row, so only real indexes are
                    // listed.
                    if (!string.IsNullOrWhiteSpace(indexName))
                    {
                        items.Add(new Index(indexName, selectable));
                    }
                }                
            }

            return items;
        }

        public List<Trigger> GetTriggers(ISelectable selectable)
        {
            List<Trigger> items = new List<Trigger>();

            // Triggers are matched through parent_id to sys.tables, so only table triggers are
            // returned.
            string commandText = string.Format(@"select I.name
                                                from sys.triggers I 
                                                inner join sys.tables T on I.parent_id = T.object_id
                                                inner join sys.schemas S on T.schema_id = S.schema_id
                                                where S.name = '{0}'
                                                and T.name = '{1}'", EscapeLiteral(selectable.Schema.Name), EscapeLiteral(selectable.Name));


            using (IDataReader reader = new SqlServerDataProvider(selectable.Schema.ConnectionString).ExecuteReader(commandText))
            {

                while (reader.Read())
                {
                    items.Add(new Trigger(reader["name"].ToString(), selectable));
                }
            }

            return items;
        }

        public DataTable GetData(ISelectable selectable, long rowCount)
        {
            // Example: rowCount 100 gives "SELECT TOP 100 * FROM <name>;". A value of 0 or less
            // applies no limit, so every row is returned.
            string queryLimit = rowCount > 0 ? string.Format("TOP {0}", rowCount) : string.Empty;
            String queryText = string.Format("SELECT {0} * FROM {1};", queryLimit, selectable.SafeNameWithSchema);

            return new SqlServerDataProvider(selectable.Schema.ConnectionString).ExecuteDataTable(queryText);
        }

        public long GetRowCount(ISelectable selectable)
        {
            string queryText = string.Format("SELECT COUNT(1) FROM {0};", selectable.SafeNameWithSchema);

            // COUNT returns int, so T must be int: a boxed int can't be unboxed as long. The
            // result is then widened to long on return.
            return new SqlServerDataProvider(selectable.Schema.ConnectionString).ExecuteScalar<int>(queryText);
        }

        public List<IDatabase> GetDatabases(IServer server)
        {
            // has_dbaccess keeps only databases the current login can open, sorted by name.
            String text = "SELECT name FROM [master].[dbo].[sysdatabases] WHERE has_dbaccess(name) = 1 ORDER BY name;";

            List<IDatabase> items = new List<IDatabase>();

            using (IDataReader reader = new SqlServerDataProvider(server.ConnectionString).ExecuteReader(text))
            {
                while (reader.Read())
                {
                    items.Add(new Database(reader["name"].ToString(), server));
                }
            }

            return items;
        }

        public List<ISchema> GetSchemas(IDatabase database)
        {
            List<ISchema> items = new List<ISchema>();

            // Without the brackets, _ would match any one character and 'db_%' would also drop
            // dbo. With them, only names that begin with db_ literally, such as db_owner, are left
            // out.
            string query = $"SELECT name FROM sys.schemas WHERE name not in ('INFORMATION_SCHEMA', 'sys') AND name not like 'db[_]%';";

            using (IDataReader reader = new SqlServerDataProvider(database.ConnectionString).ExecuteReader(query))
            {
                while (reader.Read())
                {
                    items.Add(new Schema(reader["name"].ToString(), database));
                }
            }

            return items;
        }

        /// <summary>
        /// This method and the three below return null, not an empty list, so callers must check
        /// for null.
        /// </summary>
        public List<IForeignDataWrapper> GetForeignDataWrappers(IDatabase database)
        {
            return null;
        }

        public List<IExtension> GetExtensions(IDatabase database)
        {
            return null;
        }

        public List<ILanguage> GetLanguages(IDatabase database)
        {
            return null;
        }

        public List<ForeignTable> GetForeignTables(ISchema schema)
        {
            return null;
        }

        public List<String> GetDataTypes(IDatabase database)
        {
            List<String> items = new List<String>();

            // Lists every type in sys.types, user-defined ones included, by name.
            string queryText = $"select * from sys.types order by name;";

            using (IDataReader reader = new SqlServerDataProvider(database.ConnectionString).ExecuteReader(queryText))
            {
                while (reader.Read())
                {
                    items.Add(reader["name"].ToString());
                }
            }

            return items;
        }

        public List<Table> GetTables(ISchema schema)
        {
            List<Table> items = new List<Table>();

            // information_schema lists only the database the connection string opens. 'BASE TABLE'
            // leaves views out; GetViews makes the same query with 'VIEW'.
            string queryText = $"SELECT table_name, table_schema FROM information_schema.Tables WHERE table_schema = '{EscapeLiteral(schema.Name)}' AND table_type = 'BASE TABLE' ORDER BY table_name;";

            using (IDataReader reader = new SqlServerDataProvider(schema.ConnectionString).ExecuteReader(queryText))
            {
                while (reader.Read())
                {
                    items.Add(new Table(reader["table_name"].ToString(), schema));
                }
            }

            return items;
        }

        public List<View> GetViews(ISchema schema)
        {
            List<View> items = new List<View>();

            string queryText = $"SELECT table_name, table_schema FROM information_schema.Tables WHERE table_schema = '{EscapeLiteral(schema.Name)}' AND table_type = 'VIEW' ORDER BY table_name;";

            using (IDataReader reader = new SqlServerDataProvider(schema.ConnectionString).ExecuteReader(queryText))
            {
                while (reader.Read())
                {
                    items.Add(new View(reader["table_name"].ToString(), schema));
                }
            }

            return items;
        }

        public List<Function> GetFunctions(ISchema schema)
        {
            List<Function> items = new List<Function>();

            // Routines are filtered by both database and schema name. Functions are created with
            // id 0 and empty text for their remaining values.
            string queryText = $@"SELECT ROUTINE_NAME AS name FROM information_schema.routines 
                                            WHERE routine_type = 'function' 
                                            AND specific_catalog='{EscapeLiteral(schema.Database.Name)}' AND specific_schema='{EscapeLiteral(schema.Name)}';";

            using (IDataReader reader = new SqlServerDataProvider(schema.ConnectionString).ExecuteReader(queryText))
            {
                while (reader.Read())
                {
                    items.Add(new Function(0, reader["name"].ToString(), string.Empty, string.Empty, schema));
                }
            }

            return items;
        }

        public List<Procedure> GetProcedures(ISchema schema)
        {
            List<Procedure> items = new List<Procedure>();

            string queryText = $@"SELECT ROUTINE_NAME AS name FROM information_schema.routines 
                                            WHERE routine_type = 'procedure' 
                                            AND specific_catalog='{EscapeLiteral(schema.Database.Name)}' AND specific_schema='{EscapeLiteral(schema.Name)}';";

            using (IDataReader reader = new SqlServerDataProvider(schema.ConnectionString).ExecuteReader(queryText))
            {
                while (reader.Read())
                {
                    items.Add(new Procedure(0, reader["name"].ToString(), string.Empty, schema));
                }
            }

            return items;
        }

        public String GetServerVersion(IServer server)
        {
            String queryText = "SELECT SERVERPROPERTY('productversion');";

            // SERVERPROPERTY returns a sql_variant that comes back as text, which is why it can be
            // read as String.
            return new SqlServerDataProvider(server.ConnectionString).ExecuteScalar<String>(queryText);
        }
    }
}
