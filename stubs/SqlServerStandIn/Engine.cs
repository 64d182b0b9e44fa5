// Plain stand-in for Microsoft SQL Server (which cannot run here): runs the parsed statements
// against the catalog (user tables and views, the sys.* and INFORMATION_SCHEMA views DbStudio
// reads, sp_help, sp_helptext) and writes COLMETADATA/ROW/DONE, INFO and ERROR tokens.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    /// <summary>
    /// Columns and rows: a table, a view, a system view or a result.
    /// </summary>
    internal class Relation
    {
        public List<Column> Columns = new List<Column>();
        public List<object[]> Rows = new List<object[]>();
    }

    /// <summary>
    /// What the column names of a SELECT are bound in: its sources with their aliases.
    /// </summary>
    internal class Scope
    {
        public List<string> Aliases = new List<string>();
        public List<Relation> Sources = new List<Relation>();
    }

    internal class Engine
    {
        private const string CollationName = "SQL_Latin1_General_CP1_CI_AS";

        private readonly Catalog _catalog;

        /// <summary>
        /// The current database (USE changes it).
        /// </summary>
        public string DatabaseName;

        /// <summary>
        /// The database named at login, to which a reset connection returns.
        /// </summary>
        public string LoginDatabaseName;

        public Engine(Catalog catalog)
        {
            _catalog = catalog;
        }

        private Database CurrentDatabase
        {
            get { return _catalog.FindDatabase(DatabaseName); }
        }

        /// <summary>
        /// A batch: all statements are parsed first (a syntax error runs none), then run in order.
        /// </summary>
        public void Run(string sql, ReplyWriter reply)
        {
            List<Statement> statements;
            try
            {
                statements = Lexer.SplitStatements(Lexer.Tokenize(sql)).Select((tokens, n) => new Parser(tokens).Statement(n == 0)).ToList();
            }
            catch (SqlError error)
            {
                WriteError(reply, error);
                return;
            }
            foreach (Statement statement in statements)
            {
                try
                {
                    Execute(statement, reply);
                }
                catch (SqlError error)
                {
                    WriteError(reply, error);
                    if (error.AbortsBatch)
                        return;
                }
            }
        }

        private void WriteError(ReplyWriter reply, SqlError error)
        {
            reply.WriteMessage(ReplyWriter.ErrorToken, error.Number, error.Severity, error.Message, _catalog.ServerName);
            reply.WriteDone(ReplyWriter.DoneError, -1);
        }

        private void Execute(Statement statement, ReplyWriter reply)
        {
            Scope scope = new Scope();
            switch (statement.Verb)
            {
                case "SELECT":
                    WriteResult(reply, Select(statement.Select, CurrentDatabase));
                    break;
                case "PRINT":
                    reply.WriteMessage(ReplyWriter.InfoToken, 0, 0, ToText(Evaluate(statement.Argument, scope, null)) ?? "", _catalog.ServerName);
                    break;
                case "SET":
                    // SET options are only acknowledged with a DONE and otherwise ignored, whereas
                    // SQL Server applies them to the session.
                    reply.WriteDone(0, -1);
                    break;
                case "EXEC":
                    ExecuteProcedure(statement.Name, statement.Arguments.Select(argument => ToText(Evaluate(argument, scope, null))).ToList(), reply);
                    break;
                case "USE":
                    Database database = _catalog.FindDatabase(statement.Name[0]);
                    if (database == null)
                        throw new SqlError(911, 16, $"Database '{statement.Name[0]}' does not exist. Make sure that the name is entered correctly.", true);
                    reply.WriteEnvChange(ReplyWriter.DatabaseChange, database.Name, DatabaseName);
                    DatabaseName = database.Name;
                    reply.WriteMessage(ReplyWriter.InfoToken, 5701, 0, $"Changed database context to '{database.Name}'.", _catalog.ServerName);
                    reply.WriteDone(0, -1);
                    break;
                default:
                    // INSERT, UPDATE, DELETE, CREATE and any other verb end the batch with this
                    // error, where SQL Server would run them.
                    throw new SqlError(50000, 16, $"The SQL Server stand-in does not run {statement.Verb} statements: its catalog is read-only.", true);
            }
        }

        // ---- SELECT ----

        private Relation Select(SelectStatement select, Database database)
        {
            Scope scope = new Scope();
            foreach (TableSource source in select.From)
            {
                scope.Aliases.Add(source.Alias ?? source.Name.Last());
                scope.Sources.Add(Resolve(source.Name, database));
            }

            // A joined row holds one row of each source.
            List<object[][]> joined = new List<object[][]> { new object[scope.Sources.Count][] };
            for (int k = 0; k < scope.Sources.Count; k++)
            {
                int index = k;
                Condition on = select.From[k].JoinCondition;
                joined = joined.SelectMany(partial => scope.Sources[index].Rows.Select(row =>
                {
                    object[][] extended = (object[][])partial.Clone();
                    extended[index] = row;
                    return extended;
                })).Where(extended => on == null || Matches(on, scope, extended)).ToList();
            }
            if (select.Where != null)
                joined = joined.Where(row => Matches(select.Where, scope, row)).ToList();

            List<Expression> items = new List<Expression>();
            List<string> names = new List<string>();
            foreach (SelectItem item in select.Items)
            {
                if (item.Star == null)
                {
                    items.Add(item.Expression);
                    names.Add(item.Alias);
                    continue;
                }
                List<int> starred = Enumerable.Range(0, scope.Sources.Count).Where(k => item.Star == "" || Same(item.Star, scope.Aliases[k])).ToList();
                if (starred.Count == 0 && item.Star == "")
                    throw new SqlError(263, 16, "Must specify table to select from.", true);
                if (starred.Count == 0)
                    throw new SqlError(4104, 16, $"The multi-part identifier \"{item.Star}\" could not be bound.", true);
                foreach (int k in starred)
                {
                    for (int j = 0; j < scope.Sources[k].Columns.Count; j++)
                    {
                        items.Add(new ColumnReference { Parts = new List<string> { scope.Sources[k].Columns[j].Name }, SourceIndex = k, ColumnIndex = j });
                        names.Add(null);
                    }
                }
            }

            Relation result = new Relation();
            for (int i = 0; i < items.Count; i++)
                result.Columns.Add(ColumnOf(items[i], scope).WithName(names[i]));
            if (items.Any(IsCount))
            {
                ColumnReference notCounted = items.OfType<ColumnReference>().FirstOrDefault();
                if (notCounted != null)
                    throw new SqlError(8120, 16, $"Column '{string.Join(".", notCounted.Parts)}' is invalid in the select list because it is not contained in "
                        + "either an aggregate function or the GROUP BY clause.", true);
                result.Rows.Add(items.Select(item => IsCount(item) ? Count((FunctionCall)item, scope, joined) : Evaluate(item, scope, null)).ToArray());
            }
            else
            {
                if (select.OrderBy.Count > 0)
                {
                    List<Expression> keys = select.OrderBy.Select(order => OrderKey(order.Expression, select, items)).ToList();
                    Comparison<object[][]> compare = (a, b) =>
                    {
                        for (int i = 0; i < keys.Count; i++)
                        {
                            int order = Compare(Evaluate(keys[i], scope, a), Evaluate(keys[i], scope, b), true).Value;
                            if (order != 0)
                                return select.OrderBy[i].Descending ? -order : order;
                        }
                        return 0;
                    };
                    joined = joined.OrderBy(row => row, Comparer<object[][]>.Create(compare)).ToList();
                }
                result.Rows = joined.Select(row => items.Select(item => Evaluate(item, scope, row)).ToArray()).ToList();
            }
            if (select.Top >= 0)
                result.Rows = result.Rows.Take((int)Math.Min(select.Top, int.MaxValue)).ToList();
            return result;
        }

        /// <summary>
        /// COUNT(*) counts the rows, COUNT(expression) the rows where it is not NULL.
        /// </summary>
        private object Count(FunctionCall count, Scope scope, List<object[][]> rows)
        {
            if (count.HasStar)
                return rows.Count;
            return rows.Count(row => Evaluate(count.Arguments[0], scope, row) != null);
        }

        /// <summary>
        /// ORDER BY may name a select-list alias or give a position.
        /// </summary>
        private static Expression OrderKey(Expression key, SelectStatement select, List<Expression> items)
        {
            if (key is Literal literal && literal.Value is long position && position >= 1 && position <= items.Count)
                return items[(int)position - 1];
            if (key is ColumnReference column && column.Parts.Count == 1)
            {
                SelectItem aliased = select.Items.FirstOrDefault(item => item.Alias != null && Same(item.Alias, column.Parts[0]));
                if (aliased != null)
                    return aliased.Expression;
            }
            return key;
        }

        private static bool IsCount(Expression expression)
        {
            return expression is FunctionCall call && (call.Name == "COUNT" || call.Name == "COUNT_BIG");
        }

        private Relation Resolve(List<string> name, Database database)
        {
            SqlError invalid = new SqlError(208, 16, $"Invalid object name '{string.Join(".", name)}'.", true);
            if (name.Count > 3)
                throw invalid;
            if (name.Count == 3)
                database = _catalog.FindDatabase(name[0]) ?? throw invalid;
            string schema = SchemaOf(name);
            Relation systemView = SystemView(database, schema, name.Last());
            if (systemView != null)
                return systemView;
            CatalogObject found = Find(database, schema, name.Last(), ObjectKind.Table, ObjectKind.View) ?? throw invalid;
            if (found.Kind == ObjectKind.View)
                return ViewRelation(found, database);
            return new Relation { Columns = found.Columns, Rows = found.Rows };
        }

        /// <summary>
        /// The schema part of a name; dbo when it has none (or an empty one, as in db..name).
        /// </summary>
        private static string SchemaOf(List<string> name)
        {
            return name.Count > 1 && name[name.Count - 2] != "" ? name[name.Count - 2] : "dbo";
        }

        private static CatalogObject Find(Database database, string schema, string name, params ObjectKind[] kinds)
        {
            return database.Objects.FirstOrDefault(item => kinds.Contains(item.Kind) && Same(item.Schema, schema) && Same(item.Name, name));
        }

        /// <summary>
        /// A view's columns and rows come from running the SELECT of its definition.
        /// </summary>
        private Relation ViewRelation(CatalogObject view, Database database)
        {
            Match match = Regex.Match(view.Definition, @"^\s*CREATE\s+VIEW\s+\S+\s+AS\s+(.*?);?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            List<List<Token>> statements = match.Success ? Lexer.SplitStatements(Lexer.Tokenize(match.Groups[1].Value)) : null;
            if (statements?.Count != 1)
                throw new SqlError(4413, 16, $"Could not use view or function '{view.Schema}.{view.Name}' because of binding errors.", true);
            return Select(new Parser(statements[0]).Select(), database);
        }

        /// <summary>
        /// A result from "name,id:i,flag:b" (nvarchar unless :i int or :b bit) and rows; ints in
        /// the rows become longs, as the catalog's integers are.
        /// </summary>
        private static Relation Result(string columns, IEnumerable<object[]> rows)
        {
            Relation result = new Relation();
            foreach (string[] parts in columns.Split(',').Select(column => column.Split(':')))
            {
                string type = parts.Length == 1 ? "nvarchar" : parts[1] == "i" ? "int" : "bit";
                result.Columns.Add(new Column { Name = parts[0], Type = type });
            }
            result.Rows = rows.Select(row => row.Select(value => value is int number ? (long)number : value).ToArray()).ToList();
            return result;
        }

        /// <summary>
        /// The system views DbStudio reads (SqlServerMetadataProvider), with the columns it names;
        /// sys.types has all its columns, since it is read with SELECT *.
        /// </summary>
        private Relation SystemView(Database database, string schema, string name)
        {
            List<CatalogObject> tables = Objects(database, ObjectKind.Table);
            switch ((schema + "." + name).ToLowerInvariant())
            {
                case "dbo.sysdatabases":
                    return Result("name", _catalog.Databases.Select(item => new object[] { item.Name }));
                case "sys.schemas":
                    return Result("name,schema_id:i", database.Schemas.Select(item => new object[] { item, database.SchemaId(item) }));
                case "sys.tables":
                    return Result("name,object_id:i,schema_id:i", tables.Select(table => new object[] { table.Name, table.Id, database.SchemaId(table.Schema) }));
                case "sys.indexes":
                    return Result("object_id:i,name", tables.SelectMany(table => IndexNames(table).Select(index => new object[] { table.Id, index })));
                case "sys.triggers":
                    return Result("name,parent_id:i", tables.SelectMany(table => table.Triggers.Select(trigger => new object[] { trigger, table.Id })));
                case "sys.types":
                    return Result("name,system_type_id:i,user_type_id:i,schema_id:i,max_length:i,precision:i,scale:i,collation_name,is_nullable:b,is_user_defined:b",
                        _catalog.Types.Select(type => new object[]
                        {
                            type.Name, type.SystemTypeId, type.UserTypeId, 4, type.MaxLength, type.Precision, type.Scale,
                            IsText(type.Name) ? CollationName : null, true, false
                        }));
                case "information_schema.tables":
                    return Result("TABLE_SCHEMA,TABLE_NAME,TABLE_TYPE", Objects(database, ObjectKind.Table, ObjectKind.View)
                        .Select(item => new object[] { item.Schema, item.Name, item.Kind == ObjectKind.Table ? "BASE TABLE" : "VIEW" }));
                case "information_schema.routines":
                    return Result("SPECIFIC_CATALOG,SPECIFIC_SCHEMA,ROUTINE_NAME,ROUTINE_TYPE", Objects(database, ObjectKind.Procedure, ObjectKind.Function)
                        .Select(item => new object[] { database.Name, item.Schema, item.Name, item.Kind == ObjectKind.Procedure ? "PROCEDURE" : "FUNCTION" }));
                default:
                    return null;
            }
        }

        private static List<CatalogObject> Objects(Database database, params ObjectKind[] kinds)
        {
            return database.Objects.Where(item => kinds.Contains(item.Kind)).ToList();
        }

        /// <summary>
        /// The rows of sys.indexes for a table: a table without a clustered index (the primary
        /// key's) is a heap, listed first as an index with no name.
        /// </summary>
        private static IEnumerable<string> IndexNames(CatalogObject table)
        {
            if (table.Columns.Any(column => column.IsPrimaryKey))
                return table.Indexes;
            return new string[] { null }.Concat(table.Indexes);
        }

        private static bool IsText(string type)
        {
            return type.EndsWith("char") || type.EndsWith("text") || type == "sysname";
        }

        // ---- expressions ----

        private void Bind(ColumnReference reference, Scope scope)
        {
            if (reference.SourceIndex >= 0)
                return;
            string column = reference.Parts.Last();
            string qualifier = reference.Parts.Count > 1 ? reference.Parts[reference.Parts.Count - 2] : null;
            List<(int source, int column)> hits = new List<(int, int)>();
            for (int k = 0; k < scope.Sources.Count; k++)
            {
                if (qualifier != null && !Same(qualifier, scope.Aliases[k]))
                    continue;
                for (int j = 0; j < scope.Sources[k].Columns.Count; j++)
                {
                    if (Same(scope.Sources[k].Columns[j].Name, column))
                        hits.Add((k, j));
                }
            }
            if (hits.Count == 0 && qualifier != null && !scope.Aliases.Any(alias => Same(qualifier, alias)))
                throw new SqlError(4104, 16, $"The multi-part identifier \"{string.Join(".", reference.Parts)}\" could not be bound.", true);
            if (hits.Count == 0)
                throw new SqlError(207, 16, $"Invalid column name '{column}'.", true);
            if (hits.Count > 1)
                throw new SqlError(209, 16, $"Ambiguous column name '{column}'.", true);
            reference.SourceIndex = hits[0].source;
            reference.ColumnIndex = hits[0].column;
        }

        /// <summary>
        /// The result column an expression gives: a source's column, or an unnamed int, bigint
        /// (COUNT_BIG) or nvarchar.
        /// </summary>
        private Column ColumnOf(Expression expression, Scope scope)
        {
            if (expression is ColumnReference reference)
            {
                Bind(reference, scope);
                return scope.Sources[reference.SourceIndex].Columns[reference.ColumnIndex];
            }
            string function = (expression as FunctionCall)?.Name;
            object value = (expression as Literal)?.Value;
            if (function == "COUNT_BIG")
                return new Column { Name = "", Type = "bigint" };
            if (expression is Literal && (value == null || value is long) || function == "COUNT" || function == "HAS_DBACCESS")
                return new Column { Name = "", Type = "int" };
            return new Column { Name = "", Type = "nvarchar" };
        }

        private object Evaluate(Expression expression, Scope scope, object[][] row)
        {
            if (expression is Literal literal)
                return literal.Value;
            if (expression is ColumnReference reference)
            {
                Bind(reference, scope);
                return row?[reference.SourceIndex]?[reference.ColumnIndex];
            }
            FunctionCall call = (FunctionCall)expression;
            string argument = call.Arguments.Count > 0 ? ToText(Evaluate(call.Arguments[0], scope, row)) : null;
            switch (call.Name)
            {
                case "SERVERPROPERTY":
                    // Only the productversion property is answered; every other SERVERPROPERTY
                    // name gives NULL, though SQL Server returns values for properties such as
                    // Edition.
                    return Same(argument, "productversion") ? _catalog.Version : null;
                case "HAS_DBACCESS":
                    // The result is 1 for an existing database and NULL otherwise, never 0; SQL
                    // Server returns 0 when the database exists but the login lacks access to it.
                    return _catalog.FindDatabase(argument ?? "") != null ? 1L : (object)null;
            }
            if (IsCount(call))
                throw new SqlError(147, 15, "An aggregate may not appear in the WHERE clause.", true);
            // COUNT and COUNT_BIG are the only aggregates, so SUM, MIN, MAX, AVG and every other
            // built-in function end here with error 195, where SQL Server would evaluate them.
            throw new SqlError(195, 15, $"'{call.Name.ToLowerInvariant()}' is not a recognized built-in function name.", true);
        }

        private bool Matches(Condition condition, Scope scope, object[][] row)
        {
            return condition.Any(all => all.All(predicate => Matches(predicate, scope, row)));
        }

        private bool Matches(Predicate predicate, Scope scope, object[][] row)
        {
            object left = Evaluate(predicate.Left, scope, row);
            if (predicate.Operator == "NULL")
                return (left == null) != predicate.IsNegated;
            if (predicate.Operator == "IN")
                return left != null && predicate.List.Any(item => Compare(left, Evaluate(item, scope, row)) == 0) != predicate.IsNegated;
            object right = Evaluate(predicate.Right, scope, row);
            if (predicate.Operator == "LIKE")
                return left != null && right != null && Like(ToText(right)).IsMatch(ToText(left)) != predicate.IsNegated;
            int? order = Compare(left, right);
            if (order == null)
                return false;
            switch (predicate.Operator)
            {
                case "=":
                    return order == 0;
                case "<":
                    return order < 0;
                case ">":
                    return order > 0;
                case "<=":
                    return order <= 0;
                case ">=":
                    return order >= 0;
                default:
                    return order != 0;
            }
        }

        /// <summary>
        /// LIKE as a regular expression: % any text, _ one character, [set] a character set.
        /// </summary>
        private static Regex Like(string pattern)
        {
            StringBuilder regex = new StringBuilder("^");
            for (int i = 0; i < pattern.Length; i++)
            {
                int close = pattern[i] == '[' ? pattern.IndexOf(']', i + 1) : -1;
                if (pattern[i] == '%')
                {
                    regex.Append(".*");
                }
                else if (pattern[i] == '_')
                {
                    regex.Append('.');
                }
                else if (close > i)
                {
                    string set = pattern.Substring(i + 1, close - i - 1);
                    regex.Append(set.StartsWith("^") ? "[^" + Regex.Escape(set.Substring(1)) : "[" + Regex.Escape(set));
                    regex.Append(']');
                    i = close;
                }
                else
                {
                    regex.Append(Regex.Escape(pattern[i].ToString()));
                }
            }
            regex.Append('$');
            return new Regex(regex.ToString(), RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.CultureInvariant);
        }

        /// <summary>
        /// Text compares case-insensitively with trailing blanks ignored (the CI_AS collation);
        /// numbers as numbers; NULL is unknown (and first when sorting).
        /// </summary>
        private static int? Compare(object a, object b, bool sorting = false)
        {
            if (a == null || b == null)
            {
                if (!sorting)
                    return null;
                return (a == null ? 0 : 1) - (b == null ? 0 : 1);
            }
            if (a is string x && b is string y)
                return string.Compare(x.TrimEnd(), y.TrimEnd(), CultureInfo.InvariantCulture, CompareOptions.IgnoreCase);
            decimal? m = ToDecimal(a);
            decimal? n = ToDecimal(b);
            if (m != null && n != null)
                return m.Value.CompareTo(n.Value);
            throw new SqlError(245, 16, $"Conversion failed when converting the nvarchar value '{(a is string ? a : b)}' to data type int.", true);
        }

        private static decimal? ToDecimal(object value)
        {
            if (value is bool flag)
                return flag ? 1m : 0m;
            if (!(value is string text))
                return Convert.ToDecimal(value);
            if (decimal.TryParse(text.Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out decimal number))
                return number;
            return null;
        }

        private static string ToText(object value)
        {
            if (value == null)
                return null;
            if (value is bool flag)
                return flag ? "1" : "0";
            if (value is IFormattable formattable)
                return formattable.ToString(null, CultureInfo.InvariantCulture);
            return value.ToString();
        }

        private static bool Same(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        // ---- procedures ----

        /// <summary>
        /// sp_help and sp_helptext; the catalog's own procedures are known but not run.
        /// </summary>
        private void ExecuteProcedure(List<string> name, List<string> arguments, ReplyWriter reply)
        {
            string argument = arguments.FirstOrDefault() ?? "";
            string procedure = name.Last().ToLowerInvariant();
            if (procedure == "sp_help")
            {
                Help(argument, reply);
                return;
            }
            if (procedure == "sp_helptext")
            {
                HelpText(argument, reply);
                return;
            }
            CatalogObject found = Find(CurrentDatabase, SchemaOf(name), name.Last(), ObjectKind.Procedure);
            if (found != null)
                throw new SqlError(50000, 16, $"The SQL Server stand-in does not run procedure bodies ('{found.Schema}.{found.Name}').");
            // Besides sp_help and sp_helptext, system procedures such as sp_who or sp_columns are
            // not known here and also end with error 2812, unlike on SQL Server.
            throw new SqlError(2812, 16, $"Could not find stored procedure '{string.Join(".", name)}'.");
        }

        /// <summary>
        /// The object of the kinds that a string such as '[TestDb].[dbo].[Customers]' names in the
        /// current database.
        /// </summary>
        private CatalogObject Lookup(string text, params ObjectKind[] kinds)
        {
            Database database = CurrentDatabase;
            List<string> name = null;
            try
            {
                Parser parser = new Parser(Lexer.Tokenize(text));
                name = parser.MultiPartName();
                parser.ExpectEnd();
            }
            catch (SqlError)
            {
            }
            CatalogObject found = null;
            if (name != null && name.Count <= 3 && (name.Count < 3 || Same(name[0], database.Name)))
                found = Find(database, SchemaOf(name), name.Last(), kinds);
            if (found == null)
                throw new SqlError(15009, 16, $"The object '{text}' does not exist in database '{database.Name}' or is invalid for this operation.");
            return found;
        }

        /// <summary>
        /// sp_help on a table or view (SqlServerMetadataProvider.GetColumns): the object, then its
        /// columns; the result sets after these are read by no one and not sent.
        /// </summary>
        private void Help(string text, ReplyWriter reply)
        {
            CatalogObject found = Lookup(text, ObjectKind.Table, ObjectKind.View);
            string type = found.Kind == ObjectKind.Table ? "user table" : "view";
            WriteResult(reply, Result("Name,Owner,Type,Created_datetime", new[] { new object[] { found.Name, found.Schema, type, _catalog.Created } }));
            List<Column> columns = found.Kind == ObjectKind.Table ? found.Columns : ViewRelation(found, CurrentDatabase).Columns;
            List<object[]> rows = new List<object[]>();
            foreach (Column column in columns)
            {
                bool isText = IsText(column.Type);
                int precision = _catalog.Precision(column);
                string shownPrecision = precision > 0 ? precision.ToString().PadRight(5) : "     ";
                string shownScale = precision > 0 ? _catalog.Scale(column).ToString().PadRight(5) : "     ";
                rows.Add(new object[]
                {
                    column.Name, column.Type, "no", _catalog.StorageLength(column), shownPrecision, shownScale,
                    column.IsNullable ? "yes" : "no", isText ? "no" : "(n/a)", isText ? "no" : "(n/a)", isText ? CollationName : null
                });
            }
            WriteResult(reply, Result("Column_name,Type,Computed,Length:i,Prec,Scale,Nullable,TrimTrailingBlanks,FixedLenNullInSource,Collation", rows));
        }

        /// <summary>
        /// sp_helptext on a view, procedure or function (the CREATE scripts): the definition in
        /// rows of at most 255 characters, line ends kept.
        /// </summary>
        private void HelpText(string text, ReplyWriter reply)
        {
            CatalogObject found = Lookup(text, ObjectKind.View, ObjectKind.Procedure, ObjectKind.Function);
            IEnumerable<Match> lines = Regex.Matches(found.Definition, @"[^\n]{1,255}\n?|\n").Cast<Match>();
            WriteResult(reply, Result("Text", lines.Select(line => new object[] { line.Value })));
        }

        // ---- result tokens ----

        /// <summary>
        /// The byte size of an integer type, -1 for bit, 0 for any other type.
        /// </summary>
        private static int IntegerSize(string type)
        {
            switch (type)
            {
                case "int":
                    return 4;
                case "bigint":
                    return 8;
                case "smallint":
                    return 2;
                case "tinyint":
                    return 1;
                case "bit":
                    return -1;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// COLMETADATA, ROWs and DONE with the count. Integers and bit go as INTN/BITN, or when NOT
        /// NULL as the fixed INT1/2/4/8 and BIT types (as SQL Server sends them, and as the client
        /// then expects); everything else as NVARCHAR(4000).
        /// </summary>
        private static void WriteResult(ReplyWriter reply, Relation result)
        {
            int count = result.Columns.Count;
            bool[] isFixed = new bool[count];
            reply.WriteByte(0x81);
            reply.WriteUInt16(count);
            for (int i = 0; i < count; i++)
            {
                Column column = result.Columns[i];
                int size = IntegerSize(column.Type);
                isFixed[i] = size != 0 && !column.IsNullable && result.Rows.All(row => row[i] != null);
                int flags = !isFixed[i] && (column.IsNullable || size != 0) ? 0x01 : 0;
                if (column.IsIdentity)
                    flags |= 0x10;
                reply.WriteInt32(0);
                reply.WriteUInt16(flags);
                if (size == 0)
                {
                    reply.WriteByte(0xE7);
                    reply.WriteUInt16(8000);
                    reply.WriteBytes(Session.Collation);
                }
                else if (isFixed[i])
                {
                    reply.WriteByte(size < 0 ? 0x32 : size == 1 ? 0x30 : size == 2 ? 0x34 : size == 4 ? 0x38 : 0x7F);
                }
                else
                {
                    reply.WriteByte(size < 0 ? 0x68 : 0x26);
                    reply.WriteByte(Math.Abs(size));
                }
                reply.WriteByteLengthString(column.Name.Length > 128 ? column.Name.Substring(0, 128) : column.Name);
            }
            foreach (object[] row in result.Rows)
            {
                reply.WriteByte(0xD1);
                for (int i = 0; i < count; i++)
                    WriteValue(reply, row[i], IntegerSize(result.Columns[i].Type), isFixed[i]);
            }
            reply.WriteDone(0, result.Rows.Count);
        }

        private static void WriteValue(ReplyWriter reply, object value, int size, bool isFixed)
        {
            if (size == 0)
            {
                string text = ToText(value);
                if (text == null)
                {
                    reply.WriteUInt16(0xFFFF);
                    return;
                }
                // Text longer than 4000 characters is cut to fit the NVARCHAR(4000) column, so a
                // varchar(max) or nvarchar(max) value arrives shortened, where SQL Server would
                // send it whole.
                if (text.Length > 4000)
                    text = text.Substring(0, 4000);
                reply.WriteUInt16(text.Length * 2);
                reply.WriteUnicode(text);
            }
            else if (value == null)
            {
                reply.WriteByte(0);
            }
            else
            {
                if (!isFixed)
                    reply.WriteByte(Math.Abs(size));
                long number = size < 0 ? (ToDecimal(value) != 0 ? 1 : 0) : Convert.ToInt64(value);
                for (int j = 0; j < Math.Abs(size); j++)
                    reply.WriteByte((int)(number >> 8 * j));
            }
        }
    }
}
