/*
 * Reads the PostgreSQL catalogs and information_schema views to build the object model for a
 * server, database, schema or table-like object. Most methods format a query, with schema and
 * object names escaped as string literals, and run it through a new PostgreSqlDataProvider on the
 * connection string of the object passed in. Each result row then becomes a model object or
 * string. Row data and row counts instead name the object in SQL through its quoted name with
 * schema.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Npgsql;
using DbStudio.Data.Common;
using System.Linq;
using NpgsqlTypes;

namespace DbStudio.Data.PostgreSql
{
    class PostgreSqlMetadataProvider : IMetadataProvider
    {
        private string _connectionString;

        /// <summary>
        /// Initialize a new instance of PostgreSqlMetadataProvider.
        /// </summary>
        /// <param name="connectionString">The current connection string.</param>
        public PostgreSqlMetadataProvider(string connectionString)
        {
            _connectionString = connectionString;
        }

        /// <summary>
        /// Escapes a value so that it can be placed inside a single-quoted SQL string literal.
        /// </summary>
        /// <param name="value">The value to escape.</param>
        private static string EscapeLiteral(string value)
        {
            // Doubling single quotes keeps a name inside its literal, so O'Brien becomes O''Brien.
            // A null passes through, and string.Format renders it as an empty literal ''.
            return value == null ? null : value.Replace("'", "''");
        }

        #region IMetadataProvider Members

        /// <see cref="DbStudio.Data.Common.IMetadataProvider.GetColumns(ISelectable)"/>
        public List<Column> GetColumns(ISelectable selectable)
        {
            List<Column> columns = new List<Column>();

            // Columns come back in ordinal_position order, which is the table's declared column
            // order.
            string queryText = string.Format("SELECT column_name, data_type, character_maximum_length, is_nullable FROM information_schema.columns WHERE table_schema = '{0}' AND table_name = '{1}' ORDER BY ordinal_position;", EscapeLiteral(selectable.Schema.Name), EscapeLiteral(selectable.Name));

            IDataProvider provider = new PostgreSqlDataProvider(selectable.Schema.ConnectionString);
            // The using block disposes the reader, and through CloseConnection its connection too,
            // even if building a row's object throws.
            using (IDataReader reader = provider.ExecuteReader(queryText))
            {
                // character_maximum_length is NULL for non-character types and reaches Column as
                // an empty string, since DBNull converts to "". is_nullable holds YES or NO and is
                // compared ignoring case.
                while (reader.Read())
                    columns.Add(new Column(selectable, reader["column_name"].ToString(), reader["data_type"].ToString(), reader["character_maximum_length"].ToString(), reader["is_nullable"].ToString().Equals("yes", StringComparison.OrdinalIgnoreCase)));
            }

            return columns;

        }

        /// <see cref=" DbStudio.Data.Common.IMetadataProvider.GetConstraints(ISelectable)""/>
        public List<Constraint> GetConstraints(ISelectable selectable)
        {
            List<Constraint> constraints = new List<Constraint>();
            // There is no ORDER BY, so constraints arrive in whatever order the server returns
            // them. constraint_type holds text such as PRIMARY KEY or FOREIGN KEY.
            string queryText = string.Format("SELECT constraint_name, constraint_type FROM information_schema.table_constraints WHERE table_schema ='{0}' AND table_name = '{1}';", EscapeLiteral(selectable.Schema.Name), EscapeLiteral(selectable.Name));
            IDataProvider provider = new PostgreSqlDataProvider(selectable.Schema.ConnectionString);
            using (IDataReader reader = provider.ExecuteReader(queryText))
            {
                while (reader.Read())
                    constraints.Add(new Constraint(reader["constraint_name"].ToString(), reader["constraint_type"].ToString(), selectable));
            }
            return constraints;
        }

        /// <see cref=" DbStudio.Data.Common.IMetadataProvider.GetIndexes(ISelectable)""/>
        public List<Index> GetIndexes(ISelectable selectable)
        {
            List<Index> indexes = new List<Index>();

            // pg_indexes lists every index on the table, including those that back primary key and
            // unique constraints, so these names overlap with GetConstraints.
            string queryText = string.Format("SELECT indexname FROM pg_indexes WHERE schemaname='{0}' AND tablename = '{1}';", EscapeLiteral(selectable.Schema.Name), EscapeLiteral(selectable.Name));
            IDataProvider provider = new PostgreSqlDataProvider(selectable.Schema.ConnectionString);
            using (IDataReader reader = provider.ExecuteReader(queryText))
            {
                while (reader.Read())
                    indexes.Add(new Index(reader["indexname"].ToString(), selectable));
            }
            return indexes;
        }

        /// <see cref=" DbStudio.Data.Common.IMetadataProvider.GetTriggers(ISelectable)""/>
        public List<Trigger> GetTriggers(ISelectable selectable)
        {
            List<Trigger> triggers = new List<Trigger>();
            // DISTINCT is needed because information_schema.triggers has one row per triggering
            // event; without it, a trigger on both INSERT and UPDATE would appear twice.
            string queryText = string.Format("SELECT DISTINCT trigger_name FROM information_schema.triggers WHERE trigger_schema = '{0}' AND event_object_table = '{1}' ORDER BY trigger_name;", EscapeLiteral(selectable.Schema.Name), EscapeLiteral(selectable.Name));
            IDataProvider provider = new PostgreSqlDataProvider(selectable.Schema.ConnectionString);
            
            using (IDataReader reader = provider.ExecuteReader(queryText))
            {
                while (reader.Read())
                    triggers.Add(new Trigger(reader["trigger_name"].ToString(), selectable));
            }
            return triggers;
        }


        /// <see cref=" DbStudio.Data.Common.IMetadataProvider.GetData(ISelectable,long)""/>
        public DataTable GetData(ISelectable selectable, long rowCount)
        {
            // A positive count adds a LIMIT, and zero or less reads every row. For 100 the query
            // ends in LIMIT 100; for 0 it ends in a space before the semicolon.
            string rowCountClause = rowCount > 0 ? string.Format("LIMIT {0}", rowCount) : string.Empty;

            // The object appears here as an identifier, so it is written by its quoted name with
            // schema rather than as an escaped literal.
            string queryText = string.Format("SELECT * FROM {0} {1};", selectable.SafeNameWithSchema, rowCountClause);

            IDataProvider provider = new PostgreSqlDataProvider(selectable.Schema.ConnectionString);
            return provider.ExecuteDataTable(queryText);
        }

        /// <see cref=" DbStudio.Data.Common.IMetadataProvider.GetRowCount(ISelectable)""/>
        public long GetRowCount(ISelectable selectable)
        {
            // COUNT returns bigint, which Npgsql reads as long, matching the unboxing cast in
            // ExecuteScalar. The query scans the whole table.
            string queryText = string.Format("SELECT COUNT(1) FROM {0};", selectable.SafeNameWithSchema);
            IDataProvider provider = new PostgreSqlDataProvider(selectable.Schema.ConnectionString);
            return provider.ExecuteScalar<long>(queryText);
        }

        /// <see cref="IMetadataProvider.GetDatabases(IServer)"/>
        public List<IDatabase> GetDatabases(IServer server)
        {
            // Template databases are left out. The query runs on the server's connection string,
            // whichever database that names.
            string queryText = "SELECT datname FROM pg_database WHERE datistemplate = false ORDER BY datname;";
            List<IDatabase> databases = new List<IDatabase>();
            IDataProvider provider = new PostgreSqlDataProvider(server.ConnectionString);
            using (IDataReader reader = provider.ExecuteReader(queryText))
            {
                // Each Database is given the server object passed in.
                while (reader.Read())
                    databases.Add(new Database(reader["datname"].ToString(), server));
            }
            return databases;
        }

        /// <see cref="DbStudio.Data.Common.IMetadataProvider.GetSchemas(IDatabase)"/>
        public List<ISchema> GetSchemas(IDatabase database)
        {
            List<ISchema> schemas = new List<ISchema>();
            // System schemas, those starting with pg_ plus information_schema, are hidden. The
            // underscore is escaped, since in LIKE it matches any single character.
            string queryText = string.Format("SELECT nspname FROM pg_namespace WHERE nspname NOT LIKE 'pg\\_%' AND nspname != 'information_schema';");
            IDataProvider provider = new PostgreSqlDataProvider(database.ConnectionString);

            using (IDataReader reader = provider.ExecuteReader(queryText))
            {
                while (reader.Read())
                    schemas.Add(new Schema(reader["nspname"].ToString(), database));
            }
            return schemas;
        }


        /// <see cref="DbStudio.Data.Common.IMetadataProvider.GetForeignDataWrappers(IDatabase)"/>
        public List<IForeignDataWrapper> GetForeignDataWrappers(IDatabase database)
        {
            List<IForeignDataWrapper> fdws = new List<IForeignDataWrapper>();
            // There is no ORDER BY, so wrappers come back in server order.
            string queryText = string.Format("SELECT fdwname FROM pg_foreign_data_wrapper;");

            IDataProvider provider = new PostgreSqlDataProvider(database.ConnectionString);

            using (IDataReader reader = provider.ExecuteReader(queryText))
            {
                while (reader.Read())
                    fdws.Add(new ForeignDataWrapper(reader["fdwname"].ToString(), database));
            }
            return fdws;

        }

        /// <see cref="DbStudio.Data.Common.IMetadataProvider.GetExtensions(IDatabase)"/>
        public List<IExtension> GetExtensions(IDatabase database)
        {
            List<IExtension> extensions = new List<IExtension>();
            // Sorting on installed_version is null puts installed extensions first, since false
            // sorts before true, then orders by name within each group.
            string queryText = string.Format("SELECT name, default_version, installed_version, comment FROM pg_available_extensions order by installed_version is null, name;");
            IDataProvider provider = new PostgreSqlDataProvider(database.ConnectionString);

            using (IDataReader reader = provider.ExecuteReader(queryText))
            {
                // installed_version is NULL for extensions that are not installed and reaches
                // Extension as an empty string; the same applies to a NULL comment.
                while (reader.Read())
                    extensions.Add(new Extension(reader["name"].ToString(), reader["default_version"].ToString(), 
                        reader["installed_version"].ToString(), reader["comment"].ToString(), database));
            }
            return extensions;
        }

        /// <see cref="DbStudio.Data.Common.IMetadataProvider.GetLanguages(IDatabase)"/>
        public List<ILanguage> GetLanguages(IDatabase database)
        {
            List<ILanguage> languages = new List<ILanguage>();
            // Lists every language in the database, including built-in ones such as internal, c
            // and sql.
            string queryText = string.Format("SELECT lanname FROM pg_language order by lanname;");
            IDataProvider provider = new PostgreSqlDataProvider(database.ConnectionString);

            using (IDataReader reader = provider.ExecuteReader(queryText))
            {
                while (reader.Read())
                    languages.Add(new Language(reader["lanname"].ToString(), database));
            }
            return languages;
        }

        /// <see cref="DbStudio.Data.Common.IMetadataProvider.GetDataTypes(IDatabase)"/>
        public List<string> GetDataTypes(IDatabase database)
        {
            List<string> dataTypes = new List<string>();
            // Keeps types not tied to a relation, plus stand-alone composite types (relkind c), so
            // table and view row types are dropped. It also drops array types, whose element
            // type's typarray points back at them. Only types in pg_catalog and information_schema
            // are listed, so user-defined types are not.
            string queryText = string.Format(@"SELECT     t.typname as type 
                                            FROM        pg_type t
                                            LEFT JOIN   pg_catalog.pg_namespace n ON n.oid = t.typnamespace
                                            WHERE(t.typrelid = 0 OR(SELECT c.relkind = 'c' FROM pg_catalog.pg_class c WHERE c.oid = t.typrelid))
                                            AND     NOT EXISTS(SELECT 1 FROM pg_catalog.pg_type el WHERE el.oid = t.typelem AND el.typarray = t.oid)
                                            AND     n.nspname IN ('pg_catalog', 'information_schema'); ");

            IDataProvider provider = new PostgreSqlDataProvider(database.ConnectionString);

            using (IDataReader reader = provider.ExecuteReader(queryText))
            {
                // These are internal type names such as int4 or varchar, not SQL spellings such as
                // integer.
                while (reader.Read())
                    dataTypes.Add(reader["type"].ToString());
            }
            return dataTypes;
        }




        /// <see cref="DbStudio.Data.Common.IMetadataProvider.GetKeywords(IDatabase)"/>
        public List<string> GetKeywords(IDatabase database)
        {
            List<string> keywords = new List<string>();
            // The server's own keyword list, as the language provider reads it.
            string queryText = "select word from pg_get_keywords() order by word;";

            IDataProvider provider = new PostgreSqlDataProvider(database.ConnectionString);

            using (IDataReader reader = provider.ExecuteReader(queryText))
            {
                while (reader.Read())
                    keywords.Add(reader["word"].ToString());
            }
            return keywords;
        }



        /// <see cref="DbStudio.Data.Common.IMetadataProvider.GetTables(ISchema)"/>
        public List<Table> GetTables(ISchema schema)
        {
            List<Table> tables = new List<Table>();
            // Only ordinary tables are read here. The unquoted Tables is folded to lower case by
            // the server, so this reads information_schema.tables.
            string queryText = string.Format("SELECT table_name, table_schema FROM information_schema.Tables WHERE table_schema = '{0}' AND table_type = 'BASE TABLE' ORDER BY table_name;", EscapeLiteral(schema.Name));

            IDataProvider provider = new PostgreSqlDataProvider(schema.ConnectionString);

            using (IDataReader reader = provider.ExecuteReader(queryText))
            {
                while (reader.Read())
                {
                    // Set table with schema.
                    tables.Add(new Table(reader["table_name"].ToString(), schema));
                }
            }
            return tables;
        }

        /// <see cref="DbStudio.Data.Common.IMetadataProvider.GetViews(ISchema)"/>
        public List<View> GetViews(ISchema schema)
        {
            List<View> views = new List<View>();
            // Same source as GetTables but with table_type VIEW; table_schema is selected, but
            // only table_name is read.
            string queryText = string.Format("SELECT table_name, table_schema FROM information_schema.Tables WHERE table_schema = '{0}' AND table_type = 'VIEW' ORDER BY table_name;", EscapeLiteral(schema.Name));

            IDataProvider provider = new PostgreSqlDataProvider(schema.ConnectionString);
            using (IDataReader reader = provider.ExecuteReader(queryText))
            {
                while (reader.Read())
                    views.Add(new View(reader["table_name"].ToString(), schema));
            }
            return views;
        }

        /// <see cref="DbStudio.Data.Common.IMetadataProvider.GetFunctions(ISchema)"/>
        public List<Function> GetFunctions(ISchema schema)
        {
            List<Function> functions = new List<Function>();
            // Overloads come back as separate rows with the same name but different oid, arguments
            // and return type. oid is an unsigned 32-bit value, so it is converted with
            // Convert.ToUInt32. Every pg_proc entry in the schema is included, aggregates among
            // them.
            string queryText = string.Format(@"select f.oid, f.proname function_name,  
                                            pg_catalog.pg_get_function_result(f.oid) as return_type,
                                            pg_catalog.pg_get_function_arguments(f.oid) as arguments
                                            from pg_proc f inner join pg_namespace n on f.pronamespace = n.oid
                                            where n.nspname = '{0}'
                                            order by f.proname;", EscapeLiteral(schema.Name));
            IDataProvider provider = new PostgreSqlDataProvider(schema.ConnectionString);

            using (IDataReader reader = provider.ExecuteReader(queryText))
            {
                while (reader.Read())
                    functions.Add(new Function(Convert.ToUInt32(reader["oid"]), reader["function_name"].ToString(), reader["return_type"].ToString(), reader["arguments"].ToString(), schema));
            }
            return functions;
        }


        /// <see cref="DbStudio.Data.Common.IMetadataProvider.GetBuiltInFunctions()"/>
        public List<Function> GetBuiltInFunctions()
        {
            // Built-in functions are in pg_catalog. The schema is built on the default database
            // with no server object, and GetFunctions then uses that schema's connection string.
            ISchema schema  = new Schema("pg_catalog", new Database(PostgreSqlStaticProvider.DEFAULT_DATABASE, null));
            return GetFunctions(schema);
        }


        /// <see cref="DbStudio.Data.Common.IMetadataProvider.GetProcedures(ISchema)"/>
        public List<Procedure> GetProcedures(ISchema schema)
        {
            // Returns null rather than a list, so callers must check for null before using the
            // result.
            return null;
        }

        /// <see cref="DbStudio.Data.Common.IMetadataProvider.GetForeignTables(ISchema)"/>
        public List<ForeignTable> GetForeignTables(ISchema schema)
        {
            List<ForeignTable> tables = new List<ForeignTable>();
            // Foreign tables are picked from information_schema.tables by table_type FOREIGN and
            // ordered by name.
            string queryText = string.Format("SELECT table_name, table_schema FROM information_schema.tables WHERE table_schema = '{0}' AND table_type = 'FOREIGN' ORDER BY table_name;", EscapeLiteral(schema.Name));

            IDataProvider provider = new PostgreSqlDataProvider(schema.ConnectionString);
            using (IDataReader reader = provider.ExecuteReader(queryText))
            {
                while (reader.Read())
                {
                    // Set table with schema.
                    tables.Add(new ForeignTable(reader["table_name"].ToString(), schema));
                }
            }
            return tables;
        }


        /// <see cref="DbStudio.Data.Common.IMetadataProvider.GetServerVersion(IServer)"/>
        public string GetServerVersion(IServer server)
        {
            // version() returns a single text value holding the server name, version and build
            // details, read as a string.
            string queryText = string.Format("SELECT version();");
            IDataProvider provider = new PostgreSqlDataProvider(server.ConnectionString);
            return provider.ExecuteScalar<string>(queryText);
        }

        #endregion



    }
}
